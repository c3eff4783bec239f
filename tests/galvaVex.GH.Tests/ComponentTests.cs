/*
 * Drives each component through its protected Solve, using a small nested subclass per component.
 * The shared Solve helper resets the component and sets the inputs by position, then each test
 * reads the outputs by index and the runtime messages. The messages come back through Kit.Messages
 * as "Level: text", so the exact wording and the level are both checked. Calls on one instance
 * follow each other, so every call must start from a clean state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using galvaVex.GH.Components.Curves;
using galvaVex.GH.Components.Meshes;
using galvaVex.GH.Components.Surfaces;
using galvaVex.GH.Components.Utils;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.FileIO;
using Rhino.Geometry;
using Xunit;

namespace galvaVex.GH.Tests
{
    /// <summary>
    /// One test a component, behind the licence check: a subclass calls the component's Solve with the
    /// stand-in's data access, after the inputs are set as a host sets them.
    /// </summary>
    public class ComponentTests
    {
        /// <summary>
        /// Each subclass does only one thing: it makes the protected Solve callable through Run.
        /// </summary>
        private sealed class Flip : FlipCurveComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class Split : SplitPolylineByAngleComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class SymCrv : SymmetricCrvComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class DegCrv : ChangeDegreePtsCrvComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class Blend : ArcBlendComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class Pipe : MeshPipeComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class Extrude : ExtrudeMeshComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class Render : RenderMeshesComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class DegSrf : ChangeDegreePtsSrfComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class SymSrf : SymmetricSrfComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class Mapper : BezierMapperComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class Callouts : CalloutsComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class Export : ExportComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class Text : MultilineTextObjectComponent { public void Run() => Solve(new GH_StructureIterator(this)); }
        private sealed class Capture : ViewCaptureComponent { public void Run() => Solve(new GH_StructureIterator(this)); }

        /// <summary>Clears the last solve's outputs and messages, sets the inputs in order and solves.</summary>
        private static void Solve(GH_Component v_c, System.Action run, params object[] a_inputs)
        {
            // Messages and output data are cleared first, so the checks see only this run. Inputs
            // are cleared so a value from the previous call cannot leak into a call that passes
            // fewer inputs.
            v_c.ClearRuntimeMessages();
            foreach (IGH_Param v_p in v_c.Params.Output) v_p.ClearData();
            v_c.ClearInputs();
            for (int i = 0; i < a_inputs.Length; i++)
            {
                // Lists are checked before null so they go in as list data. A null skips its
                // position and leaves that input empty, which lets later positions be set on their
                // own.
                if (a_inputs[i] is System.Collections.IList v_list) v_c.SetInputList(i, v_list);
                else if (a_inputs[i] != null) v_c.SetInput(i, a_inputs[i]);
            }

            run();
        }

        [Fact]
        public void FlipCurve_RunsTowardTheChosenSideOfTheAxis_LeavesTheInput_PassesAnUnknownAxis()
        {
            var c = new Flip();
            var v_line = new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0));

            // Along the X axis with false, the result starts at (10,0,0). The next check shows the
            // input line itself still starts at the origin.
            Solve(c, c.Run, v_line, 0, false);
            var v_out = (Curve)c.GetOutputValues(0).Single();
            Kit.Near(v_out.PointAtStart, new Point3d(10, 0, 0));
            Kit.Near(v_line.PointAtStart, new Point3d(0, 0, 0));

            Solve(c, c.Run, v_line, 0, true);
            Kit.Near(((Curve)c.GetOutputValues(0).Single()).PointAtStart, new Point3d(0, 0, 0));

            // Axis 3 is outside 0 to 2. The component warns, yet still puts out one curve.
            Solve(c, c.Run, v_line, 3, true);
            Assert.Equal(new[] { "Warning: i must be 0 (X), 1 (Y) or 2 (Z)." }, Kit.Messages(c));
            Assert.Single(c.GetOutputValues(0));
        }

        [Fact]
        public void SplitPolylineByAngle_CutsAtSharpTurns_ClosedOnesAtCornersOnly_RejectsCurves()
        {
            var c = new Split();
            // The path turns 90° at (10,0) and (10,10) and runs straight through (20,10). With a
            // 45° limit it splits only at the two corners, giving pieces of 2, 2 and 3 points.
            Solve(c, c.Run, Kit.Poly(0, 0, 0, 10, 0, 0, 10, 10, 0, 20, 10, 0, 30, 10, 0), 45.0);
            Assert.Equal(new[] { 2, 2, 3 }, c.GetOutputValues(0).Cast<PolylineCurve>().Select(p => p.PointCount));
            Assert.Equal(Kit.Pts(10, 0, 0, 10, 10, 0), c.GetOutputValues(1).Cast<Point3d>());

            // A closed square whose seam lies mid-edge is reseamed at a corner: four sides, not five pieces.
            Solve(c, c.Run, Kit.Poly(5, 0, 0, 10, 0, 0, 10, 10, 0, 0, 10, 0, 0, 0, 0, 5, 0, 0), 45.0);
            Assert.Equal(4, c.GetOutputValues(0).Count);
            // The seam moves from (5,0) to the corner at (10,0), so the first side starts there.
            Kit.Near(((Curve)c.GetOutputValues(0)[0]).PointAtStart, new Point3d(10, 0, 0));

            // A smooth cubic is not a polyline, so it is rejected with a warning.
            Solve(c, c.Run, NurbsCurve.Create(false, 3, Kit.Pts(0, 0, 0, 1, 2, 0, 3, 2, 0, 4, 0, 0)));
            Assert.Equal(new[] { "Warning: Input curve is not a polyline." }, Kit.Messages(c));
        }

        [Fact]
        public void SymmetricCurve_MirrorsTheKeptHalfAcrossThePlane_RejectsAnInvalidPlane()
        {
            var c = new SymCrv();
            // Against the YZ plane with false, the +X points (2,4) and (6,1) are kept and
            // mirrored. This gives four control points running from x = 6 to -6, and the -X points
            // are dropped.
            Solve(c, c.Run, new List<Curve> { Kit.Poly(-5, 0, 0, -1, 3, 0, 2, 4, 0, 6, 1, 0) }, Plane.WorldYZ, false);
            var v_out = (NurbsCurve)c.GetOutputValues(0).Single();
            Assert.Equal(Kit.Pts(6, 1, 0, 2, 4, 0, -2, 4, 0, -6, 1, 0), Kit.Cps(v_out));

            // An unset plane is refused, and the output stays empty instead of holding a copy of
            // the input.
            Solve(c, c.Run, new List<Curve> { Kit.Poly(-5, 0, 0, 6, 1, 0) }, Plane.Unset, false);
            Assert.Equal(new[] { "Warning: Mirror plane is not valid." }, Kit.Messages(c));
            Assert.Empty(c.GetOutput(0));
        }

        [Fact]
        public void ChangeDegreeByPoints_KeepsTheControlPoints_LowersAnUnreachableDegree_RejectsZero()
        {
            var c = new DegCrv();
            var v_poly = Kit.Poly(0, 0, 0, 1, 1, 0, 2, 0, 0, 3, 1, 0, 4, 0, 0);
            // Five control points allow degree 3, and the points come through unchanged.
            Solve(c, c.Run, v_poly, false, 3);
            var v_out = (NurbsCurve)c.GetOutputValues(0).Single();
            Assert.Equal(3, v_out.Degree);
            Assert.Equal(Kit.Cps(v_poly.ToNurbsCurve()), Kit.Cps(v_out));

            // Degree 6 needs seven points, so five points cap it at 4, and the component reports
            // this at the Blank level, not as a warning.
            Solve(c, c.Run, v_poly, false, 6);
            Assert.Equal(4, ((NurbsCurve)c.GetOutputValues(0).Single()).Degree);
            Assert.Equal(new[] { "Blank: Degree 6 needs more control points; rebuilt at degree 4." }, Kit.Messages(c));

            Solve(c, c.Run, v_poly, false, 0);
            Assert.Equal(new[] { "Warning: Degree must be 1 or more." }, Kit.Messages(c));
        }

        [Fact]
        public void ArcBlend_JoinsEndToStart_PointsAtTheBulge_WarnsWhenNoArcFits()
        {
            var c = new Blend();
            var v_a = new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
            var v_b = new LineCurve(new Point3d(20, 10, 0), new Point3d(20, 20, 0));
            // The arc runs from the end of a (10,0) to the start of b (20,10). The third point is
            // 0.25 along that chord: (10,0) + 0.25·(10,10) = (12.5,2.5).
            Solve(c, c.Run, v_a, v_b, 0.25);
            var v_arc = (Curve)c.GetOutputValues(0).Single();
            Kit.Near(v_arc.PointAtStart, new Point3d(10, 0, 0));
            Kit.Near(v_arc.PointAtEnd, new Point3d(20, 10, 0));
            Assert.Equal(Kit.Pts(10, 0, 0, 20, 10, 0, 12.5, 2.5, 0), c.GetOutputValues(2).Cast<Point3d>());
            Assert.Empty(Kit.Messages(c));

            // crv1 starting where crv0 ends leaves no room for an arc; the line and points still come out.
            Solve(c, c.Run, v_a, new LineCurve(new Point3d(10, 0, 0), new Point3d(10, 5, 0)));
            Assert.Equal(new[] { "Warning: Could not build a blend arc from these tangents." }, Kit.Messages(c));
            // Even without an arc, the start, end and chord points are all still output.
            Assert.Equal(3, c.GetOutputValues(2).Count);
        }

        [Fact]
        public void MeshPipe_RejectsARadiusBelowZero_WarnsWhenThePipeIsNotBuilt()
        {
            var c = new Pipe();
            var v_line = new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
            // The check rejects radius -1, so no pipe is attempted.
            Solve(c, c.Run, v_line, -1.0);
            Assert.Equal(new[] { "Warning: Radius must be greater than zero." }, Kit.Messages(c));

            // Mesh.CreateFromCurvePipe is kernel work the stand-in answers with null.
            Solve(c, c.Run, v_line, 1.0, 2, 0, 2);
            Assert.Equal(new[] { "Warning: Could not build a pipe around this curve." }, Kit.Messages(c));
            // After the failure, output 0 holds nothing.
            Assert.Empty(c.GetOutput(0));
        }

        [Fact]
        public void ExtrudeMesh_ClosesTheBaseIntoASolid_RejectsAZeroDirection()
        {
            var c = new Extrude();
            var v_base = new Mesh();
            foreach (Point3d v_p in Kit.Pts(0, 0, 0, 10, 0, 0, 10, 10, 0, 0, 10, 0)) v_base.Vertices.Add(v_p);
            v_base.Faces.AddFace(0, 1, 2, 3);

            // The single quad is extruded by 5 along Z. Its base, top and four sides give 6 faces
            // on 8 vertices, and a positive SolidOrientation means the normals point outward.
            Solve(c, c.Run, v_base, new Vector3d(0, 0, 5));
            var v_out = (Mesh)c.GetOutputValues(0).Single();
            Assert.Empty(Kit.Messages(c));
            Assert.True(v_out.IsClosed);
            Assert.Equal(6, v_out.Faces.Count);
            Assert.Equal(8, v_out.Vertices.Count);
            Assert.True(v_out.SolidOrientation() > 0);
            // The base mesh still has one face, so the component did not change its input.
            Assert.Equal(1, v_base.Faces.Count);

            Solve(c, c.Run, v_base, Vector3d.Zero);
            Assert.Equal(new[] { "Warning: Direction is a zero vector." }, Kit.Messages(c));
        }

        [Fact]
        public void RenderMeshes_UsesTheReferencedObjectsMesh_PassesAMesh_WarnsForACurve()
        {
            var c = new Render();
            RhinoDoc v_doc = RhinoDoc.Create(null);
            var v_mesh = Kit.Cube(0, 0, 0, 1);
            var v_id = v_doc.Objects.Add(v_mesh);
            var v_line = new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0));

            // Geometry referenced from the document gives the mesh the document keeps for that object.
            Solve(c, c.Run, new GH_Curve(v_line) { ReferenceID = v_id });
            Assert.Equal(6, ((Mesh)c.GetOutputValues(0).Single()).Faces.Count);

            Solve(c, c.Run, v_mesh);
            Assert.Equal(6, ((Mesh)c.GetOutputValues(0).Single()).Faces.Count);

            // A line that is not referenced has no render mesh, so the component warns.
            Solve(c, c.Run, v_line);
            Assert.Equal(new[] { "Warning: No render mesh could be produced for this object." }, Kit.Messages(c));
        }

        [Fact]
        public void ChangeSurfaceDegree_SetsBothDegrees_KeepsTheControlNet_RejectsZero()
        {
            var c = new DegSrf();
            NurbsSurface v_srf = Kit.Grid(4, 5, 3, 3, (x, y) => x * y);
            Solve(c, c.Run, v_srf, 2, 1);
            var v_out = (NurbsSurface)c.GetOutputValues(0).Single();
            // Both directions take the requested degrees, 2 and 1, while the control net stays as
            // it was.
            Assert.Equal(new[] { 2, 1 }, new[] { v_out.Degree(0), v_out.Degree(1) });
            Assert.Equal(Kit.Net(v_srf), Kit.Net(v_out));

            Solve(c, c.Run, v_srf, 0, 3);
            Assert.Equal(new[] { "Warning: du and dv must be 1 or more." }, Kit.Messages(c));
        }

        [Fact]
        public void SymmetricSurface_MirrorsTheNetAcrossThePlane()
        {
            var c = new SymSrf();
            NurbsSurface v_srf = Kit.Grid(5, 3, 2, 2, (x, y) => x + y * y);
            // The plane through x = 2 with normal X maps x to 4 − x. The mirrored net reverses the
            // first index, so point (i,j) matches point (4 − i,j) across five columns.
            Solve(c, c.Run, v_srf, new Plane(new Point3d(2, 0, 0), Vector3d.XAxis), false);
            var v_out = (NurbsSurface)c.GetOutputValues(0).Single();
            Assert.Empty(Kit.Messages(c));
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 3; j++)
                {
                    Point3d p = v_out.Points.GetControlPoint(i, j).Location;
                    Point3d q = v_out.Points.GetControlPoint(4 - i, j).Location;
                    Kit.Near(new Point3d(4 - p.X, p.Y, p.Z), q);
                }
        }

        [Fact]
        public void BezierMapper_MapsEveryValue_ClampsOutOfRangeWithANote()
        {
            var c = new Mapper();
            // The default graph is symmetric about (0.5,0.5), so 0.5 maps to 0.5. The value 1.5 is
            // clamped to 1 and gives 1, and the results are rounded to 9 places to absorb solver
            // error.
            Solve(c, c.Run, new List<double> { 0, 0.5, 1, 1.5 });
            var v_ys = c.GetOutputValues(0).Cast<double>().ToList();
            Assert.Equal(new[] { 0.0, 0.5, 1.0, 1.0 }, v_ys.Select(y => System.Math.Round(y, 9)));
            // LastInputs keeps the raw 1.5, not the clamped value.
            Assert.Equal(new[] { 0, 0.5, 1, 1.5 }, c.LastInputs);
            Assert.Equal(new[] { "Blank: Some x values fall outside 0~1; those results are clamped to the ends of the graph." }, Kit.Messages(c));
        }

        [Fact]
        public void Callouts_NumbersEveryPart()
        {
            var c = new Callouts();
            RhinoDoc.Create(null);
            var v_meshes = new List<Mesh>
            {
                Kit.Cube(0, 0, 0, 2),
                Kit.Cube(50, 0, 0, 2),
            };
            Solve(c, c.Run, v_meshes);
            // Two separate cubes give two parts, numbered 1 and 2 in both the number output and
            // the text output.
            Assert.Equal(new[] { 1, 2 }, c.GetOutputValues(1).Cast<int>());
            Assert.Equal(new[] { "1", "2" }, c.GetOutputValues(0).Cast<TextEntity>().Select(t => t.PlainText));
            Assert.Equal(2, c.GetOutput(2).Count);
            Assert.Equal(2, c.GetOutput(3).Count);
            Assert.Single(c.GetOutput(6));
        }

        /// <summary>A write-options type the Export component has never heard of: its name gives the format.</summary>
        public class FileObjWriteOptions { }

        [Fact]
        public void Export_WritesOnlyWhenSaved_FormatFromTheOptionsTypeName_ReportsWhatIsMissing()
        {
            var c = new Export();
            string s_folder = Kit.Folder();
            var v_objs = new List<object> { new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)), new Point3d(1, 2, 3) };

            // With the first input false, nothing is written and output 0 stays empty.
            Solve(c, c.Run, false, v_objs, s_folder, "part", new FileWriteOptions());
            Assert.Empty(c.GetOutput(0));

            // Plain FileWriteOptions gives the .3dm extension, and the status line counts both
            // objects.
            Solve(c, c.Run, true, v_objs, s_folder, "part", new FileWriteOptions());
            Assert.Equal("2 objects saved to " + Path.Combine(s_folder, "part.3dm"), c.GetOutputValues(0).Single());
            Assert.True(File.Exists(Path.Combine(s_folder, "part.3dm")));

            // Only the type's name differs from FileWriteOptions, and it yields .obj, so the name
            // alone decides the extension.
            Solve(c, c.Run, true, v_objs, s_folder, "part", new FileObjWriteOptions());
            Assert.True(File.Exists(Path.Combine(s_folder, "part.obj")));

            // A type whose name carries no format gives the "Extension error." status.
            Solve(c, c.Run, true, v_objs, s_folder, "part", new System.Text.StringBuilder());
            Assert.Equal("Extension error.", c.GetOutputValues(0).Single());
            Solve(c, c.Run, true, v_objs, s_folder, "", new FileWriteOptions());
            Assert.Equal("No file name given.", c.GetOutputValues(0).Single());
            Solve(c, c.Run, true, new List<object>(), s_folder, "part", new FileWriteOptions());
            Assert.Equal("No objects to save.", c.GetOutputValues(0).Single());
        }

        [Fact]
        public void MultilineText_KeepsABranchPerLine_WarnsWhenNoGlyphIsDrawn()
        {
            var c = new Text();
            // TextEntity.CreateCurves and Curve.CreateTextOutlines are kernel work the stand-in answers empty.
            Solve(c, c.Run, "A\r\n\nB");
            Assert.Equal(3, c.Params.Output[0].VolatileData.PathCount);
            Assert.Equal(3, c.Params.Output[1].VolatileData.PathCount);
            Assert.Equal(new[] { "Warning: Nothing was drawn. Check the font name." }, Kit.Messages(c));

            // Nine nulls leave inputs 1 to 9 empty, so only the text and input 10 are set, and the
            // message changes to ask for a single-stroke font.
            Solve(c, c.Run, "A", null, null, null, null, null, null, null, null, null, true);
            Assert.Equal(new[] { "Warning: Nothing was drawn. A single stroke font such as SLF-RHN Architect has to be installed." }, Kit.Messages(c));
        }

        [Fact]
        public void ViewCapture_CapturesOnlyWhenAsked_ReportsTheRunnersAnswer()
        {
            var c = new Capture();
            RhinoDoc.Create(null);
            string s_folder = Kit.Folder();

            // With capture turned off, nothing is produced.
            Solve(c, c.Run, false, "", s_folder, "shot.png");
            Assert.Empty(c.GetOutput(0));

            // ViewCapture.CaptureToBitmap is rendering the stand-in answers with null.
            Solve(c, c.Run, true, "", s_folder, "shot.png");
            // A failed capture is reported twice: as the text output and as a warning.
            Assert.Equal("Capture failed.", c.GetOutputValues(0).Single());
            Assert.Equal(new[] { "Warning: Capture failed." }, Kit.Messages(c));
        }
    }
}
