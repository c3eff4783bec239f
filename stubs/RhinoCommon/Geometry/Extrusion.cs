// Stand-in for RhinoCommon's Rhino.Geometry.Extrusion: only the members this project calls.
// A closed or open profile moved along a straight path; the wall is evaluated exactly and ToBrep gives the wall and caps.
using System.Collections.Generic;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class Extrusion : Surface
    {
        Curve m_profile;          // in the profile plane's coordinates (x, y, 0)
        Point3d m_start, m_end;
        Vector3d m_up;
        bool m_capped;

        Extrusion(Extrusion other)
        {
            m_profile = other.m_profile?.DuplicateCurve(); m_start = other.m_start; m_end = other.m_end; m_up = other.m_up; m_capped = other.m_capped;
        }

        public override Rhino.DocObjects.ObjectType ObjectType => Rhino.DocObjects.ObjectType.Extrusion;
        public Point3d PathStart => m_start;
        public Point3d PathEnd => m_end;
        public override bool IsValid => m_profile != null && m_start.DistanceTo(m_end) > 0;
        public override bool IsSolid => m_capped && m_profile != null && m_profile.IsClosed;
        public override GeometryBase Duplicate() => CopyBaseTo(new Extrusion(this));

        public Plane GetProfilePlane(double s)
        {
            var z = K.Unit(K.Sub(m_end, m_start));
            var y = K.SubV(m_up, K.Scale(z, K.Dot(m_up, z)));
            if (K.Len(y) < 1e-12) y = K.AnyPerp(z);
            y = K.Unit(y);
            var x = K.Cross(y, z);
            return new Plane(K.Lerp(m_start, m_end, s), x, y);
        }
        internal Curve Profile3d(int profileIndex, double s)
        {
            if (m_profile == null || profileIndex != 0) return null;
            var c = m_profile.DuplicateCurve();
            c.Transform(Rhino.Geometry.Transform.PlaneToPlane(Plane.WorldXY, GetProfilePlane(s)));
            return c;
        }
        /// <summary>No render mesh is cached on a stand-in extrusion.</summary>
        public Mesh GetMesh(MeshType meshType) => null;

        public bool SetPathAndUp(Point3d a, Point3d b, Vector3d up)
        {
            if (a.DistanceTo(b) <= 0 || up.IsZero) return false;
            m_start = a; m_end = b; m_up = up;
            return true;
        }

        Surface Wall()
        {
            var p = Profile3d(0, 0.0);
            return p == null ? null : CreateExtrusion(p, K.Sub(m_end, m_start));
        }
        public override NurbsSurface ToNurbsSurface() => Wall() as NurbsSurface;
        public override Interval Domain(int direction) => Wall()?.Domain(direction) ?? new Interval(0, 0);
        internal override Vector3d[,] Derivs(double u, double v, int count) => Wall()?.Derivs(u, v, count) ?? new Vector3d[count + 1, count + 1];
        internal override IEnumerable<Point3d> HullPoints() => Wall()?.HullPoints() ?? new Point3d[0];
        public override bool IsClosed(int direction) => direction == 0 && m_profile != null && m_profile.IsClosed;

        public override bool Transform(Transform xform)
        {
            var plane = GetProfilePlane(0.0);
            var prof = Profile3d(0, 0.0);
            m_start = K.Xf(xform, m_start); m_end = K.Xf(xform, m_end);
            m_up = K.XfV(xform, plane.YAxis);
            if (prof != null)
            {
                prof.Transform(xform);
                prof.Transform(Rhino.Geometry.Transform.PlaneToPlane(GetProfilePlane(0.0), Plane.WorldXY));
                m_profile = prof;
            }
            return true;
        }

        public override Brep ToBrep()
        {
            var prof = Profile3d(0, 0.0);
            if (prof == null) return null;
            var dir = K.Sub(m_end, m_start);
            if (m_capped)
            {
                var caps = Brep.CreatePlanarBreps(prof, RhinoMath.ZeroTolerance);
                if (caps != null && caps.Length == 1) return Brep.ExtrudeFace(caps[0].m_faces[0], dir, true);
            }
            return Brep.CreateFromSurface(CreateExtrusion(prof, dir));
        }
    }
}
