// Stand-in for RhinoCommon's Rhino.Geometry.MeshingParameters: only the members this project calls.
using System.Globalization;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>The settings a mesher would read. Nothing here meshes; the values are only kept.</summary>
    public class MeshingParameters
    {
        public MeshingParameters() { }

        public MeshingParameters(double density) { Density = density; }

        public static MeshingParameters Default => new MeshingParameters();
        public static MeshingParameters FastRenderMesh => new MeshingParameters { RelativeTolerance = 0.65, GridAngle = 0.34906585039886590, SimplePlanes = true };
        public static MeshingParameters QualityRenderMesh => new MeshingParameters { RelativeTolerance = 0.2, GridAngle = 0.34906585039886590, RefineGrid = true };
        public static MeshingParameters DefaultAnalysisMesh => new MeshingParameters { RelativeTolerance = 0.0, GridAngle = 0.34906585039886590, RefineGrid = true, GridMinCount = 16 };
        public static MeshingParameters Minimal => new MeshingParameters { RelativeTolerance = 0.0, GridAngle = 0.0, SimplePlanes = true, JaggedSeams = true };

        public double Density { get; set; } = 0.5;
        public double Tolerance { get; set; }
        public double RelativeTolerance { get; set; }
        public double MinimumTolerance { get; set; }
        public double GridAngle { get; set; } = 0.34906585039886590;
        public double GridAspectRatio { get; set; } = 6.0;
        public double GridAmplification { get; set; } = 1.0;
        public int GridMinCount { get; set; }
        public int GridMaxCount { get; set; }
        public double MinimumEdgeLength { get; set; } = 0.0001;
        public double MaximumEdgeLength { get; set; }
        public double RefineAngle { get; set; }
        public bool RefineGrid { get; set; } = true;
        public bool JaggedSeams { get; set; }
        public bool SimplePlanes { get; set; }
        public bool ComputeCurvature { get; set; }
        public bool ClosedObjectPostProcess { get; set; }
        public int SubDDisplayDensity { get; set; } = 4;

        /// <summary>Every value in one string, so two sets of settings compare by their text.</summary>
        public string ToEncodedString() => string.Join(";", new object[] {
            Density, Tolerance, RelativeTolerance, MinimumTolerance, GridAngle, GridAspectRatio, GridAmplification,
            GridMinCount, GridMaxCount, MinimumEdgeLength, MaximumEdgeLength, RefineAngle, RefineGrid, JaggedSeams,
            SimplePlanes, ComputeCurvature, ClosedObjectPostProcess, SubDDisplayDensity }
            .Select(o => System.Convert.ToString(o, CultureInfo.InvariantCulture)));

        public SubDDisplayParameters SubDDisplayParameters() => new SubDDisplayParameters { AbsoluteDisplayDensity = (uint)System.Math.Max(0, SubDDisplayDensity) };
    }
}
