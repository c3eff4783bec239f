using galvaVex.Physics.Analysis;
using galvaVex.Physics.Model;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace lorneVo.Tests
{
    /// <summary>The balance analyzer's verdicts and the external-force evaluator.</summary>
    public class BalanceTests
    {
        [Fact]
        public void Analyzer_ACubeIsStableButSlidesFirst_ATallOneIsMarginal_AnOverhangTips()
        {
            using RhinoDoc v_doc = Kit.Doc();
            // A 10 mm cube of density 1: 1 g, tips at 45 degrees, needs its full weight pushed at mid-height.
            BodyResult v_cube = Kit.Analyze(v_doc, BodyMode.AllAsOne, Kit.Box(v_doc, 0, 0, 0, 10, 10, 10)).Bodies.Single();
            StabilityResult v_stable = v_cube.Stability;
            Assert.Equal(StabilityVerdict.Stable, v_stable.Verdict);
            Assert.Equal((45.0, 5.0, 5.0), (Math.Round(v_stable.TippingAngleDegrees, 9), Math.Round(v_stable.Margin, 9), Math.Round(v_stable.CenterHeight, 9)));
            Assert.Equal(0.001 * 9.80665, v_stable.WeightNewton, 12);
            Assert.Equal(1.0, v_stable.SeismicCoefficient, 9);
            // Friction 0.4 gives way before the weight-sized tipping push.
            Assert.True(v_stable.SlidesBeforeTipping);
            Assert.Equal(v_stable.WeightNewton, v_stable.CriticalEdge.TippingForceNewton, 12);
            Assert.StartsWith("Slides before tipping", v_stable.Warnings.Single());
            Assert.Equal(4, v_stable.Edges.Count);

            // 2 x 2 x 40: about 2.9 degrees to tip, under the 5 degree marginal angle.
            StabilityResult v_tall = Kit.Analyze(v_doc, BodyMode.AllAsOne, Kit.Box(v_doc, 50, 0, 0, 52, 2, 40)).Bodies.Single().Stability;
            Assert.Equal(StabilityVerdict.Marginal, v_tall.Verdict);
            Assert.False(v_tall.SlidesBeforeTipping);

            // A post with an arm held off the ground: the centre of mass is past the post's footprint.
            AnalysisResult v_result = Kit.Analyze(v_doc, BodyMode.AllAsOne,
                Kit.Box(v_doc, 100, 0, 0, 102, 2, 10), Kit.Box(v_doc, 102, 0, 8, 130, 2, 10));
            StabilityResult v_arm = v_result.Bodies.Single().Stability;
            Assert.Equal(StabilityVerdict.Unstable, v_arm.Verdict);
            Assert.True(v_arm.Margin < 0);
            Assert.Equal(2, v_result.Bodies[0].Body.Parts.Count);
        }

        [Fact]
        public void Analyzer_OnAnEdgeIsUnstable_OnAnotherBodyIsSupported_AndAnInvalidObjectStopsIt()
        {
            using RhinoDoc v_doc = Kit.Doc();
            RhinoObject v_tilted = Kit.Box(v_doc, new BoundingBox(0, 0, 0, 10, 4, 3), Transform.Rotation(Math.PI / 6, Vector3d.XAxis, Point3d.Origin));
            StabilityResult v_edge = Kit.Analyze(v_doc, BodyMode.AllAsOne, v_tilted).Bodies.Single().Stability;
            Assert.Equal((StabilityVerdict.Unstable, HullKind.Segment), (v_edge.Verdict, v_edge.HullKind));
            Assert.Contains("Line contact — free to tip about that line.", v_edge.Warnings);

            // A block on a block, as separate bodies: the lower stands, the upper is carried.
            AnalysisResult v_stack = Kit.Analyze(v_doc, BodyMode.Separate,
                Kit.Box(v_doc, 50, 0, 0, 60, 10, 10), Kit.Box(v_doc, 52, 2, 10, 58, 8, 14));
            Assert.Equal(new[] { StabilityVerdict.Stable, StabilityVerdict.Supported }, v_stack.Bodies.Select(b => b.Stability.Verdict));
            Assert.Equal(0.0, v_stack.GroundPlane.OriginZ);

            RhinoObject v_sheet = Kit.Sheet(v_doc);
            AnalysisResult v_bad = Kit.Analyze(v_doc, BodyMode.Separate, Kit.Box(v_doc, 50, 0, 0, 60, 10, 10), v_sheet);
            Assert.True(v_bad.IsEmpty);
            Assert.Equal(new[] { v_sheet.Id }, v_bad.InvalidObjectIds);
        }

        [Fact]
        public void Analyzer_AGroupMemberPulledInBelowTheSelection_GivesTheBodyItsOwnLowestPoint()
        {
            using RhinoDoc v_doc = Kit.Doc();
            // Only the upper block is picked; its group brings in the block it stands on.
            RhinoObject v_upper = Kit.Box(v_doc, 0, 0, 10, 10, 10, 20), v_lower = Kit.Box(v_doc, 0, 0, 0, 10, 10, 10);
            v_doc.Groups.Add(new[] { v_upper.Id, v_lower.Id });
            AnalysisResult v_result = BalanceAnalyzer.Run(v_doc, new[] { v_upper }, new AnalysisOptions { Bodies = BodyMode.ByTopGroup, Ground = GroundMode.WorldXY });
            Assert.Equal(0.0, v_result.Bodies.Single().Contact.LowestHeight, 6);
        }

        /// <summary>A 10 mm cube of density 1000 (1 kg, about 9.8 N) with its ground contact and stability.</summary>
        private static (galvaVex.Physics.Model.RigidBody, ContactResult, StabilityResult, StabilityOptions) Cube(RhinoDoc p_doc, double f_friction)
        {
            RhinoObject v_box = Kit.Box(p_doc, 0, 0, 0, 10, 10, 10, Kit.Text("Density", "1000"));
            var v_body = Kit.Body(p_doc, v_box);
            ContactResult v_contact = GroundPlaneResolver.Resolve(p_doc, new[] { v_box }, ContactOptions.FromDocument(p_doc));
            var v_options = new StabilityOptions { FrictionCoefficient = f_friction };
            return (v_body, v_contact, StabilityEvaluator.Evaluate(v_body, v_contact, v_options, 0.001), v_options);
        }

        [Fact]
        public void ExternalForce_FactorsForTippingSlidingAndLifting_TheSmallestFailsFirst()
        {
            using RhinoDoc v_doc = Kit.Doc();
            var (v_body, v_contact, v_stability, v_options) = Cube(v_doc, 0.5);
            double f_weight = 9.80665;

            // 1 N pushed sideways at the top: tips at W*5/(1*10), slides at 0.5 W / 1.
            ExternalForceResult v_top = ExternalForceEvaluator.Evaluate(v_body, v_contact, v_stability, v_options,
                new[] { Kit.Push(new Point3d(0, 5, 10), Vector3d.XAxis, 1) });
            Assert.Equal(f_weight / 2, v_top.TippingFactor, 6);
            Assert.Equal(f_weight / 2, v_top.SlidingFactor, 6);
            // On a tie tipping wins; the tipping edge is the far bottom edge at x = 10.
            Assert.Equal(ForceFailureMode.Tip, v_top.FirstMode);
            Assert.Equal(10.0, v_top.TippingEdge.Start.X);
            // Weight and push meet the ground where their moments cancel: 5 + 10/W along X.
            Assert.Equal(5 + 10 / f_weight, v_top.ResultantPoint.X, 6);
            Assert.True(v_top.ResultantInsideHull);

            // Low down it slides first; pulled straight up it lifts at its own weight.
            ExternalForceResult v_low = ExternalForceEvaluator.Evaluate(v_body, v_contact, v_stability, v_options,
                new[] { Kit.Push(new Point3d(0, 5, 1), Vector3d.XAxis, 20) });
            Assert.Equal((ForceFailureMode.Slide, true), (v_low.FirstMode, v_low.FailsUnderLoad));
            ExternalForceResult v_up = ExternalForceEvaluator.Evaluate(v_body, v_contact, v_stability, v_options,
                new[] { Kit.Push(new Point3d(5, 5, 10), Vector3d.ZAxis, 2) });
            Assert.Equal(f_weight / 2, v_up.LiftingFactor, 6);

            // Pressing straight down fails nothing; inactive loads are not loads.
            ExternalForceResult v_down = ExternalForceEvaluator.Evaluate(v_body, v_contact, v_stability, v_options,
                new[] { Kit.Push(new Point3d(5, 5, 10), -Vector3d.ZAxis, 5), Kit.Push(Point3d.Unset, Vector3d.XAxis, 5) });
            Assert.Equal((ForceFailureMode.None, 5.0), (v_down.FirstMode, v_down.TotalNewton));
            Assert.True(double.IsPositiveInfinity(v_down.SafetyFactor));
        }

        [Fact]
        public void ExternalForce_WithoutFriction_AnySidewaysPushSlides()
        {
            using RhinoDoc v_doc = Kit.Doc();
            var (v_body, v_contact, v_stability, v_options) = Cube(v_doc, 0);
            ExternalForceResult v_result = ExternalForceEvaluator.Evaluate(v_body, v_contact, v_stability, v_options,
                new[] { Kit.Push(new Point3d(0, 5, 1), Vector3d.XAxis, 0.01) });
            Assert.Equal((ForceFailureMode.Slide, 0.0), (v_result.FirstMode, v_result.SafetyFactor));
            Assert.StartsWith("Friction is 0", v_result.Warnings.Single());
        }
    }
}
