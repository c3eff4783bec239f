// Stand-in for RhinoCommon's Rhino.Geometry.GeometryBase: only the members this project calls.
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public abstract class GeometryBase : Rhino.Runtime.CommonObject
    {
        Dictionary<string, string> m_userStrings = new Dictionary<string, string>();

        public virtual ObjectType ObjectType => ObjectType.None;

        /// <summary>A copy of the geometry; classes with inner arrays override this with a deep copy.</summary>
        public virtual GeometryBase Duplicate()
        {
            var g = (GeometryBase)MemberwiseClone();
            g.m_userStrings = new Dictionary<string, string>(m_userStrings);
            return g;
        }

        /// <summary>Gives a fresh copy the user strings of this one.</summary>
        protected T CopyBaseTo<T>(T copy) where T : GeometryBase
        {
            copy.m_userStrings = new Dictionary<string, string>(m_userStrings);
            return copy;
        }

        /// <summary>
        /// A type that does not override this returns false and stays unchanged; the library
        /// transforms the geometry.
        /// </summary>
        public virtual bool Transform(Transform xform) => false;
        public bool Translate(Vector3d translationVector) => Transform(Rhino.Geometry.Transform.Translation(translationVector));
        public bool Rotate(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter) => Transform(Rhino.Geometry.Transform.Rotation(angleRadians, rotationAxis, rotationCenter));

        /// <summary>Points whose hull bounds the geometry (control points, samples...).</summary>
        internal virtual IEnumerable<Point3d> HullPoints() { yield break; }

        /// <summary>
        /// accurate is ignored and the box only bounds HullPoints, which can be looser than the
        /// shape; the library gives a tight box when accurate is true.
        /// </summary>
        public virtual BoundingBox GetBoundingBox(bool accurate) => GeometryKit.Box(HullPoints());
        public BoundingBox GetBoundingBox(Transform xform) => GeometryKit.BoxIn(HullPoints(), xform);
        public BoundingBox GetBoundingBox(Plane plane) => GeometryKit.BoxInPlane(HullPoints(), plane);
        public BoundingBox GetBoundingBox(Plane plane, out Box worldBox)
        {
            var bb = GetBoundingBox(plane);
            worldBox = bb.IsValid ? new Box(plane, bb) : Box.Unset;
            return bb;
        }

        public bool SetUserString(string key, string value)
        {
            if (key == null) return false;
            if (value == null) m_userStrings.Remove(key); else m_userStrings[key] = value;
            return true;
        }
        public string GetUserString(string key) => key != null && m_userStrings.TryGetValue(key, out var v) ? v : null;

        /// <summary>Same type and the same defining points (control points, vertices...).</summary>
        public static bool GeometryEquals(GeometryBase first, GeometryBase second)
        {
            if (ReferenceEquals(first, second)) return true;
            if (first == null || second == null || first.GetType() != second.GetType()) return false;
            var a = new List<Point3d>(first.HullPoints());
            var b = new List<Point3d>(second.HullPoints());
            if (a.Count != b.Count) return false;
            for (int i = 0; i < a.Count; i++) if (!a[i].Equals(b[i])) return false;
            return true;
        }
    }
}
