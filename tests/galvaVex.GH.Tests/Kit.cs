using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

// The stand-ins keep one Rhino document and one command line for the whole process.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace galvaVex.GH.Tests
{
    /// <summary>Shared steps of the tests: geometry from numbers, a component's messages, a fresh folder.</summary>
    internal static class Kit
    {
        /// <summary>Points from flat x, y, z triples.</summary>
        public static List<Point3d> Pts(params double[] a_xyz)
            => Enumerable.Range(0, a_xyz.Length / 3).Select(i => new Point3d(a_xyz[3 * i], a_xyz[3 * i + 1], a_xyz[3 * i + 2])).ToList();

        public static PolylineCurve Poly(params double[] a_xyz) => new PolylineCurve(Pts(a_xyz));

        /// <summary>A clamped uniform surface of the given degrees over a grid of nu x nv points, z = f(x, y).</summary>
        public static NurbsSurface Grid(int nu, int nv, int du, int dv, Func<double, double, double> f)
        {
            NurbsSurface v_srf = NurbsSurface.Create(3, false, du + 1, dv + 1, nu, nv);
            for (int i = 0; i < nu; i++)
                for (int j = 0; j < nv; j++)
                    v_srf.Points.SetControlPoint(i, j, new ControlPoint(new Point3d(i, j, f(i, j))));
            return v_srf;
        }

        /// <summary>A box mesh of six quads from the corner (x, y, z) with the given edge length.</summary>
        public static Mesh Cube(double x, double y, double z, double d_size)
            => Mesh.CreateFromBox(new Box(new BoundingBox(new Point3d(x, y, z), new Point3d(x + d_size, y + d_size, z + d_size))), 1, 1, 1);

        public static List<Point3d> Net(NurbsSurface v_srf)
        {
            var v_pts = new List<Point3d>();
            for (int i = 0; i < v_srf.Points.CountU; i++)
                for (int j = 0; j < v_srf.Points.CountV; j++)
                    v_pts.Add(v_srf.Points.GetControlPoint(i, j).Location);
            return v_pts;
        }

        public static List<Point3d> Cps(NurbsCurve v_crv) => Enumerable.Range(0, v_crv.Points.Count).Select(i => v_crv.Points[i].Location).ToList();

        /// <summary>Every runtime message of the component, "Level: text".</summary>
        public static List<string> Messages(GH_ActiveObject v_obj)
            => new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark, GH_RuntimeMessageLevel.Blank }
                .SelectMany(l => v_obj.RuntimeMessages(l).Select(m => l + ": " + m)).ToList();

        /// <summary>A folder of its own beside the test assembly, not created yet.</summary>
        public static string Folder() => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scratch", Guid.NewGuid().ToString("N"));

        public static void Near(Point3d a, Point3d b, double d_tol = 1e-6)
            => Xunit.Assert.True(a.DistanceTo(b) <= d_tol, $"expected {b}, got {a}");
    }
}
