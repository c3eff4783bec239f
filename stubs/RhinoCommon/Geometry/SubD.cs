// Stand-in for RhinoCommon's Rhino.Geometry.SubD, its vertices and options: only the members this project calls.
using System.Collections.Generic;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    /// <summary>A subdivision surface kept as its control net points only; evaluating the limit surface
    /// or converting it needs the kernel and answers plainly.</summary>
    public class SubD : GeometryBase
    {
        internal readonly List<SubDVertex> m_vertices = new List<SubDVertex>();

        public SubD() { }

        public override Rhino.DocObjects.ObjectType ObjectType => Rhino.DocObjects.ObjectType.SubD;

        public SubDVertexList Vertices => new SubDVertexList(this);

        /// <summary>Whether the SubD is a closed solid needs its faces, which the stand-in does not hold.</summary>
        public bool IsSolid => false;

        /// <summary>Converting to a brep needs the kernel: null.</summary>
        public Brep ToBrep(SubDToBrepOptions options) => null;

        public void ClearEvaluationCache() { }
        public uint UpdateAllTagsAndSectorCoefficients() => 0;

        internal SubDVertex AddVertex(Point3d point)
        {
            SubDVertex v = new SubDVertex(this) { ControlNetPoint = point };
            m_vertices.Add(v);
            return v;
        }

        public override GeometryBase Duplicate()
        {
            SubD copy = new SubD();
            foreach (SubDVertex v in m_vertices) copy.AddVertex(v.ControlNetPoint);
            return CopyBaseTo(copy);
        }

        public override bool Transform(Transform xform)
        {
            foreach (SubDVertex v in m_vertices) { Point3d p = v.ControlNetPoint; p.Transform(xform); v.ControlNetPoint = p; }
            return true;
        }

        internal override IEnumerable<Point3d> HullPoints()
        {
            foreach (SubDVertex v in m_vertices) yield return v.ControlNetPoint;
        }
    }

    public class SubDVertex
    {
        private readonly SubD m_owner;
        internal SubDVertex(SubD owner) { m_owner = owner; }

        public Point3d ControlNetPoint { get; set; }

        public SubDVertex Next
        {
            get
            {
                int i = m_owner.m_vertices.IndexOf(this);
                return i >= 0 && i + 1 < m_owner.m_vertices.Count ? m_owner.m_vertices[i + 1] : null;
            }
        }

    }

    public class SubDToBrepOptions
    {
        public static SubDToBrepOptions DefaultPacked => new SubDToBrepOptions();
    }

    public class SubDDisplayParameters
    {
        /// <summary>The display density a SubD would be meshed at: Rhino's default of 4.</summary>
        public uint DisplayDensity(SubD subd) => 4;
    }
}

namespace Rhino.Geometry.Collections
{
    public class SubDVertexList
    {
        private readonly SubD m_subd;
        internal SubDVertexList(SubD subd) { m_subd = subd; }
        public SubDVertex First => m_subd.m_vertices.Count > 0 ? m_subd.m_vertices[0] : null;
    }
}
