/*
 * Runs the resting-pose, tipping and multi-body solvers on boxes made in a fresh document, with
 * world XY as the ground. Each test turns objects into bodies through Kit or the analyzer, solves,
 * and checks where the centre of mass ends up once moved by the returned transform. Loads are
 * ExternalLoad pushes from Kit.Push. For the multi-body solver they come as one list per body,
 * matched by index, and the solver returns one trajectory per body in the same order. Mass comes
 * from Density user text, or from the default 1 g/cc when there is none.
 */
using galvaVex.Physics.Analysis;
using galvaVex.Physics.Model;
using galvaVex.Physics.Solvers;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace lorneVo.Tests
{
    /// <summary>The resting-pose and tipping solvers, and the multi-body solver on real Jitter2 steps.</summary>
    public class SolverTests
    {
        /// <summary>
        /// A 10 x 4 x 3 slab whose bottom edge lies along the X axis at the origin.
        /// </summary>
        private static readonly BoundingBox s_slab = new BoundingBox(0, 0, 0, 10, 4, 3);
        /// <summary>
        /// Rotating the slab +30 degrees about X at the origin keeps its bottom edge on the ground
        /// and lifts the +Y side. Its centre (5, 2, 1.5) moves to y ≈ 2·cos30 − 1.5·sin30 ≈ 0.98,
        /// which is still over the +Y side.
        /// </summary>
        private static Transform Tilt => Transform.Rotation(Math.PI / 6, Vector3d.XAxis, Point3d.Origin);

        [Fact]
        public void RestingPose_LeavesAStableBody_AndTipsAnEdgeStanderBackOntoItsFace()
        {
            using RhinoDoc v_doc = Kit.Doc();
            RhinoObject v_cube = Kit.Box(v_doc, 0, 0, 0, 10, 10, 10);
            // An upright cube on its face needs no move: the solver reports it already stable with
            // the identity transform.
            RestingPoseResult v_still = RestingPoseSolver.Solve(Kit.Body(v_doc, v_cube), new[] { v_cube }, ContactOptions.FromDocument(v_doc), Plane.WorldXY);
            Assert.True(v_still.Converged && v_still.AlreadyStable);
            Assert.Equal(Transform.Identity, v_still.Transform);

            // Standing on its bottom edge, turned 30 degrees, the centre of mass is over the +Y side:
            // it falls back 30 degrees onto its 10 x 4 face, centre 1.5 above the ground.
            RhinoObject v_tilted = Kit.Box(v_doc, s_slab, Tilt);
            var v_body = Kit.Body(v_doc, v_tilted);
            RestingPoseResult v_pose = RestingPoseSolver.Solve(v_body, new[] { v_tilted }, ContactOptions.FromDocument(v_doc), Plane.WorldXY);
            Assert.True(v_pose.Converged);
            Assert.False(v_pose.AlreadyStable);
            // A single iteration means the fall back onto the face is one rotation about the
            // ground edge.
            Assert.Equal(1, v_pose.Iterations);
            Assert.Equal(30.0, v_pose.TotalRotationDegrees, 6);
            Assert.Equal(1.5, Kit.Moved(v_body.CenterOfMass, v_pose.Transform).Z, 6);
        }

        [Fact]
        public void RestingPose_ALoadTipsTheBody_AndIsDroppedAfterTheFirstTipUnlessSustained()
        {
            using RhinoDoc v_doc = Kit.Doc();
            // Density 1000 on a 1 cc cube gives 1 kg, which weighs about 9.8 N.
            RhinoObject v_cube = Kit.Box(v_doc, 0, 0, 0, 10, 10, 10, Kit.Text("Density", "1000"));
            var v_body = Kit.Body(v_doc, v_cube);
            // 1 kg; twice the 4.9 N tipping push at the top edge, along +X.
            var v_loads = new[] { Kit.Push(new Point3d(0, 5, 10), Vector3d.XAxis, 10) };

            // Tipping over the edge at x = 10 needs 9.8 N × 5 mm of lever = F × 10 mm of height,
            // so F = 4.9 N; the 10 N push exceeds it.
            RestingPoseResult v_live = RestingPoseSolver.Solve(v_body, new[] { v_cube }, ContactOptions.FromDocument(v_doc), Plane.WorldXY, v_loads);
            Assert.True(v_live.Converged && v_live.ReleasedAfterFirstTip);
            // One 90 degree roll about the x = 10 edge moves the centre from (5, 5, 5) to (15, 5,
            // 5).
            Assert.Equal((1, 90.0), (v_live.Iterations, Math.Round(v_live.TotalRotationDegrees, 6)));
            Point3d v_centre = Kit.Moved(v_body.CenterOfMass, v_live.Transform);
            Assert.Equal(15.0, v_centre.X, 6);
            Assert.Equal(5.0, v_centre.Z, 6);

            // Kept on, the push turns with the body and tips it once more, until it acts at the ground.
            RestingPoseResult v_sustained = RestingPoseSolver.Solve(v_body, new[] { v_cube }, ContactOptions.FromDocument(v_doc), Plane.WorldXY, v_loads, true);
            Assert.True(v_sustained.Converged);
            Assert.False(v_sustained.ReleasedAfterFirstTip);
            Assert.Equal(2, v_sustained.Iterations);
            // With the load kept on, a second 90 degree roll about the next edge, x = 20, carries
            // the centre from x = 15 to 25.
            Assert.Equal(25.0, Kit.Moved(v_body.CenterOfMass, v_sustained.Transform).X, 6);
        }

        [Fact]
        public void Tipping_AStableBodyDoesNotStart_APushedTallOneOverturns()
        {
            using RhinoDoc v_doc = Kit.Doc();
            RhinoObject v_cube = Kit.Box(v_doc, 0, 0, 0, 10, 10, 10);
            // A cube at rest with no loads yields DidNotStart together with a warning instead of a
            // trajectory.
            TippingTrajectory v_rest = TippingSolver.Solve(Kit.Body(v_doc, v_cube), new[] { v_cube }, ContactOptions.FromDocument(v_doc), Plane.WorldXY, TippingOptions.FromDocument(v_doc));
            Assert.Equal(TippingOutcome.DidNotStart, v_rest.Outcome);
            Assert.Contains("Statically stable and nothing pushes it — add a load or tilt it first.", v_rest.Warnings);

            // 10 x 10 x 60 mm of 6 g: a 0.05 N push at the top is ten times what tips it.
            RhinoObject v_post = Kit.Box(v_doc, 0, 0, 0, 10, 10, 60);
            // The post is 6 cc, so 6 g weighing about 0.059 N. Tipping about its x = 10 edge takes
            // 0.059 × 5 / 60 ≈ 0.0049 N at the top.
            var v_body = Kit.Body(v_doc, v_post);
            TippingTrajectory v_fall = TippingSolver.Solve(v_body, new[] { v_post }, ContactOptions.FromDocument(v_doc), Plane.WorldXY,
                TippingOptions.FromDocument(v_doc), new[] { Kit.Push(new Point3d(0, 5, 60), Vector3d.XAxis, 0.05) });
            Assert.Equal(TippingOutcome.Overturned, v_fall.Outcome);
            Assert.True(v_fall.Moved && v_fall.Impacts > 0);
            Point3d v_end = Kit.Moved(v_body.CenterOfMass, v_fall.FinalTransform);
            // Lying on a 10 mm side, the fallen post has its centre 5 above the ground. A roll
            // about x = 10 would put the centre near x = 40, and the bound is looser than that.
            Assert.Equal(5.0, v_end.Z, 3);
            Assert.True(v_end.X > 30);
        }

        /// <summary>Bodies as the analyzer gives them, one per object.</summary>
        private static AnalysisResult Scene(RhinoDoc p_doc, params RhinoObject[] a_objects) => Kit.Analyze(p_doc, BodyMode.Separate, a_objects);

        [Fact]
        public void MultiBody_ABoxOnTheGroundStays_ATallOnePushedPastItsEdgeFalls()
        {
            using RhinoDoc v_doc = Kit.Doc();
            // A 20 mm cube and a 10 x 10 x 100 post 90 mm away. The post is 10 g, so tipping it at
            // its 100 mm top takes 0.098 N × 5 / 100 ≈ 0.0049 N.
            AnalysisResult v_scene = Scene(v_doc, Kit.Box(v_doc, 0, 0, 0, 20, 20, 20), Kit.Box(v_doc, 100, 0, 0, 110, 10, 100));
            // The push acts at the top of the post only, 0.05 N against the 0.0049 N that tips it.
            var v_loads = new List<List<ExternalLoad>> { new List<ExternalLoad>(), new List<ExternalLoad> { Kit.Push(new Point3d(100, 5, 100), Vector3d.XAxis, 0.05) } };

            List<TippingTrajectory> v_runs = MultiBodySolver.Solve(v_doc, v_scene.Bodies, v_scene.GroundPlane, MultiBodyOptions.FromDocument(v_doc), v_loads);

            Assert.Equal(2, v_runs.Count);
            Point3d v_box = Kit.Moved(v_scene.Bodies[0].Body.CenterOfMass, v_runs[0].FinalTransform);
            // The cube's centre must stay within 0.5 mm of where it started.
            Assert.True(v_box.DistanceTo(new Point3d(10, 10, 10)) < 0.5, v_box.ToString());
            Assert.Equal(TippingOutcome.DidNotStart, v_runs[0].Outcome);
            // The run ends once the scene rests, long before the 20 s limit.
            Assert.True(v_runs[1].Duration < 5, v_runs[1].Duration.ToString());
            Point3d v_post = Kit.Moved(v_scene.Bodies[1].Body.CenterOfMass, v_runs[1].FinalTransform);
            // An upright post has its centre at z = 50 and a fallen one at z = 5, so z < 10
            // separates the two.
            Assert.True(v_post.Z < 10, v_post.ToString());
            Assert.Equal(TippingOutcome.Overturned, v_runs[1].Outcome);
            Assert.True(v_runs[1].Frames.Count > 2);
        }

        [Fact]
        public void MultiBody_ABodyWithoutAMeshKeepsItsSlot_AndABoxDroppedOntoTheGroundDidNotStart()
        {
            using RhinoDoc v_doc = Kit.Doc();
            // The scene of the test above, lying 5 above the ground: it is lowered onto it first.
            AnalysisResult v_scene = Scene(v_doc, Kit.Box(v_doc, 0, 0, 5, 20, 20, 25), Kit.Box(v_doc, 100, 0, 5, 110, 10, 105));
            // The first entry carries only a Body and no mesh. Bodies[0] is repeated at index 1,
            // so the trajectory list must keep all three slots aligned with the input.
            var v_bodies = new List<BodyResult> { new BodyResult { Body = v_scene.Bodies[0].Body }, v_scene.Bodies[0], v_scene.Bodies[1] };
            // The push goes only to index 2, the post, now 5 higher at z = 105.
            var v_loads = new List<List<ExternalLoad>> { new List<ExternalLoad>(), new List<ExternalLoad>(), new List<ExternalLoad> { Kit.Push(new Point3d(100, 5, 105), Vector3d.XAxis, 0.05) } };

            List<TippingTrajectory> v_runs = MultiBodySolver.Solve(v_doc, v_bodies, Plane.WorldXY, MultiBodyOptions.FromDocument(v_doc), v_loads);

            Assert.Equal(3, v_runs.Count);
            Assert.Empty(v_runs[0].Frames);
            // PreDropDistance records the 5 mm the scene was lowered before the run.
            Assert.Equal(5.0, v_runs[1].PreDropDistance, 3);
            Assert.Equal(TippingOutcome.DidNotStart, v_runs[1].Outcome);
            Assert.Equal(TippingOutcome.Overturned, v_runs[2].Outcome);
        }

        [Fact]
        public void ALoadLiftingMoreThanTheWeight_LiftsOrSlides_InTheRestingPoseAndTippingSolvers()
        {
            using RhinoDoc v_doc = Kit.Doc();
            RhinoObject v_cube = Kit.Box(v_doc, 0, 0, 0, 10, 10, 10, Kit.Text("Density", "1000"));
            var v_body = Kit.Body(v_doc, v_cube);
            // 1 kg weighs 9.8 N; 20 N pulls straight up through the centre.
            var v_loads = new[] { Kit.Push(new Point3d(5, 5, 10), Vector3d.ZAxis, 20) };
            // A 20 N pull up against 9.8 N of weight leaves a net lift, so the body cannot stay in
            // contact and rotate about an edge.
            string s_lifts = "The load lifts or slides the body — a quasi-static rotation model cannot follow that. Reduce the force or check the critical values.";

            RestingPoseResult v_pose = RestingPoseSolver.Solve(v_body, new[] { v_cube }, ContactOptions.FromDocument(v_doc), Plane.WorldXY, v_loads);
            Assert.False(v_pose.Converged);
            Assert.Contains(s_lifts, v_pose.Warnings);

            TippingTrajectory v_tip = TippingSolver.Solve(v_body, new[] { v_cube }, ContactOptions.FromDocument(v_doc), Plane.WorldXY, TippingOptions.FromDocument(v_doc), v_loads);
            Assert.Equal(TippingOutcome.Aborted, v_tip.Outcome);
            Assert.Contains(s_lifts, v_tip.Warnings);
        }

        [Fact]
        public void MultiBody_IsNeededOnlyForBodiesThatCanMeet_AndCountsOverlaps()
        {
            using RhinoDoc v_doc = Kit.Doc();
            // Two boxes with a 90 mm gap count as unable to meet, while a 15 mm gap counts as
            // reachable.
            Assert.False(MultiBodySolver.MightInteract(Scene(v_doc, Kit.Box(v_doc, 0, 0, 0, 10, 10, 10), Kit.Box(v_doc, 100, 0, 0, 110, 10, 10)).Bodies));
            // Within its own span of another body, it might fall on it.
            Assert.True(MultiBodySolver.MightInteract(Scene(v_doc, Kit.Box(v_doc, 0, 0, 0, 10, 10, 10), Kit.Box(v_doc, 25, 0, 0, 35, 10, 10)).Bodies));
            var v_fixed = Scene(v_doc, Kit.Box(v_doc, 0, 0, 0, 10, 10, 10), Kit.Box(v_doc, 100, 0, 0, 110, 10, 10)).Bodies;
            // Marking one body fixed is enough to make MightInteract true, even for boxes 90 mm
            // apart.
            v_fixed[1].IsFixed = true;
            Assert.True(MultiBodySolver.MightInteract(v_fixed));

            // The boxes span x 0–10, 5–15 and 10–20, so the middle one overlaps both others. The
            // count of 3 means bodies are counted, not the 2 overlapping pairs. Without the middle
            // box the outer two only touch at x = 10, which within the 0.001 tolerance is not an
            // overlap.
            var v_stack = Scene(v_doc, Kit.Box(v_doc, 0, 0, 0, 10, 10, 10), Kit.Box(v_doc, 5, 0, 0, 15, 10, 10), Kit.Box(v_doc, 10, 0, 0, 20, 10, 10)).Bodies;
            Assert.Equal(3, MultiBodySolver.OverlappingBodies(v_stack, 0.001));
            Assert.Equal(0, MultiBodySolver.OverlappingBodies(v_stack.Where((b, i) => i != 1).ToList(), 0.001));
        }
    }
}
