// Stand-in for RhinoCommon's Rhino.Geometry.SpaceMorph: only the members this project calls.
// Morphs move control points (NURBS curves and surfaces, Brep faces as NURBS, polylines, points, meshes);
// straight lines, arcs and poly curves are not deformable here and answer false.
using System;
using System.Linq;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public abstract class SpaceMorph
    {
        public double Tolerance { get; set; }

        public abstract Point3d MorphPoint(Point3d point);

        public bool Morph(ref Plane plane)
        {
            var o = MorphPoint(plane.Origin);
            double h = Math.Max(Tolerance, 1e-3);
            var x = K.Sub(MorphPoint(K.Add(plane.Origin, K.Scale(plane.XAxis, h))), o);
            var y = K.Sub(MorphPoint(K.Add(plane.Origin, K.Scale(plane.YAxis, h))), o);
            if (!o.IsValid || x.IsZero || y.IsZero) return false;
            plane = new Plane(o, x, y);
            return plane.IsValid;
        }

        public bool Morph(GeometryBase geometry)
        {
            switch (geometry)
            {
                // Tolerance plays no part here: each control point is moved as it is, its weight
                // is kept and no knots are added. RhinoCommon's morph may refine a curve or
                // surface to stay within Tolerance when PreserveStructure is false.
                case NurbsCurve n:
                    for (int i = 0; i < n.m_cv.Length; i++) n.SetCv(i, MorphPoint(n.Cv(i)), n.m_cv[i][3]);
                    return true;
                case PolylineCurve pl:
                    for (int i = 0; i < pl.m_pts.Count; i++) pl.m_pts[i] = MorphPoint(pl.m_pts[i]);
                    return true;
                case NurbsSurface s:
                    for (int i = 0; i < s.CountU; i++) for (int j = 0; j < s.CountV; j++) s.SetCv(i, j, MorphPoint(s.Cv(i, j)), s.m_cv[i, j][3]);
                    return true;
                case Brep b:
                    foreach (var f in b.m_faces)
                    {
                        var ns = f.m_inner.ToNurbsSurface();
                        if (ns == null || !Morph(ns)) return false;
                        f.m_inner = ns;
                        f.m_trimmed = false;
                    }
                    foreach (var t in b.m_trims)
                    {
                        var nc = t.m_curve3d?.ToNurbsCurve();
                        if (nc != null && Morph(nc)) t.m_curve3d = nc;
                    }
                    b.Finish();
                    return true;
                case Point p:
                    p.Location = MorphPoint(p.Location);
                    return true;
                case Mesh m:
                    var v = m.Vertices;
                    for (int i = 0; i < v.Count; i++) v.SetVertex(i, MorphPoint(new Point3d(v[i])));
                    return true;
            }
            return false;
        }
    }
}
