/*
 * Holds the settings MassResolver reads: geometric tolerance, length scale to millimetres,
 * accuracy mode, SubD meshing level, the polyhedral shortcut switch and per-object density
 * overrides keyed by object id.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
namespace galvaVex.Physics.Analysis
{
    public class MassOptions
    {
        public const int MAX_BLOCK_DEPTH = 16;
        /// <summary>
        /// Takes tolerance and unit scale from the document, for example UnitScale 10 for a
        /// centimetre model; the other fields keep their defaults.
        /// </summary>
        public static MassOptions FromDocument(RhinoDoc p_doc)
        {
            return new MassOptions
            {
                Tolerance = p_doc.ModelAbsoluteTolerance,
                UnitScale = RhinoMath.UnitScale(p_doc.ModelUnitSystem, UnitSystem.Millimeters)
            };
        }
        public double Tolerance = 0.01;
        public double UnitScale = 1.0;
        public AccuracyMode Accuracy;
        public int SubDMeshLevel = 3;
        public bool UsePolyhedralShortcut = true;
        public Dictionary<Guid, double> DensityOverrides;
    }
}
