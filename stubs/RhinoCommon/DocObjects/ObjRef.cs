// Stand-in for RhinoCommon's Rhino.DocObjects.ObjRef: only the members this project calls.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    /// <summary>A reference to a document object, or to a part of it (a face, an edge), and where it was picked.</summary>
    public class ObjRef : IDisposable
    {
        readonly RhinoDoc m_doc;
        readonly RhinoObject m_object;     // the object when made from one (grips are not in the table)
        readonly Point3d m_selectionPoint = Point3d.Unset;

        public ObjRef(RhinoDoc doc, Guid id)
        {
            m_doc = doc;
            ObjectId = id;
            GeometryComponentIndex = ComponentIndex.Unset;
        }

        public ObjRef(RhinoObject rhinoObject)
        {
            m_object = rhinoObject;
            m_doc = rhinoObject?.Document;
            ObjectId = rhinoObject?.Id ?? Guid.Empty;
            GeometryComponentIndex = ComponentIndex.Unset;
        }

        public Guid ObjectId { get; }
        public ComponentIndex GeometryComponentIndex { get; }
        public uint SelectionViewDetailSerialNumber() => 0;
        public Point3d SelectionPoint() => m_selectionPoint;

        public RhinoObject Object()
        {
            if (m_object != null && (m_object is GripObject || m_doc == null)) return m_object;
            return m_doc?.Objects.FindId(ObjectId) ?? (m_object != null && !m_object.IsDeleted ? m_object : null);
        }

        /// <summary>The picked part when there is one (a Brep face or edge), otherwise the whole geometry.</summary>
        public GeometryBase Geometry()
        {
            GeometryBase g = Object()?.Geometry;
            if (g is Brep brep)
            {
                int i = GeometryComponentIndex.Index;
                switch (GeometryComponentIndex.ComponentIndexType)
                {
                    case ComponentIndexType.BrepFace: return i >= 0 && i < brep.Faces.Count ? brep.Faces[i] : null;
                    case ComponentIndexType.BrepEdge: return i >= 0 && i < brep.Edges.Count ? brep.Edges[i] : null;
                }
            }
            return g;
        }

        public Curve Curve() => Geometry() as Curve;
        public BrepEdge Edge() => Geometry() as BrepEdge;
        public Point Point() => Geometry() as Point;
        public Mesh Mesh() => Object()?.Geometry as Mesh;

        /// <summary>The Brep: a Brep object's own, or an extrusion's or surface's as a Brep.</summary>
        public Brep Brep()
        {
            GeometryBase g = Object()?.Geometry;
            switch (g)
            {
                case Brep b: return b;
                case Extrusion e: return e.ToBrep();
                case Surface s: return s.ToBrep();
                default: return null;
            }
        }

        /// <summary>The face picked, or the only face of a single-face Brep.</summary>
        public BrepFace Face()
        {
            if (Geometry() is BrepFace f) return f;
            var brep = Brep();
            return brep != null && brep.Faces.Count == 1 ? brep.Faces[0] : null;
        }

        /// <summary>The surface: a surface object's own, or the face picked / the only face.</summary>
        public Surface Surface()
        {
            if (Object()?.Geometry is Surface s) return s;
            return Face();
        }

        public void Dispose() { }
    }
}
