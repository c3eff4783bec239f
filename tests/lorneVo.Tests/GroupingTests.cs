/*
 * Tests BodyGrouper.Group, which splits selected objects into rigid bodies by BodyMode. ByTopGroup
 * pulls in unselected group members and reports which of them are hidden or locked. Separate and
 * AllAsOne keep the selection as picked. ByProximity joins objects whose gap is within the given
 * tolerance, including through chains.
 */
using galvaVex.Physics.Analysis;
using Rhino;
using Rhino.DocObjects;
using Xunit;

namespace lorneVo.Tests
{
    /// <summary>Body grouping: which objects move together as one rigid body.</summary>
    public class GroupingTests
    {
        [Fact]
        public void ByTopGroup_PullsInWholeGroups_NamesWhatItAdded_AndLeavesUngroupedObjectsAlone()
        {
            using RhinoDoc v_doc = Kit.Doc();
            RhinoObject v_a = Kit.Box(v_doc, 0, 0, 0, 1, 1, 1), v_b = Kit.Box(v_doc, 2, 0, 0, 3, 1, 1), v_c = Kit.Box(v_doc, 4, 0, 0, 5, 1, 1);
            RhinoObject v_loose = Kit.Box(v_doc, 9, 0, 0, 10, 1, 1);
            // a, b and c form one group, but only a is selected below.
            int n_group = v_doc.Groups.Add(new[] { v_a.Id, v_b.Id, v_c.Id });
            // c is hidden to show that a hidden member is still pulled in and reported.
            v_doc.Objects.Hide(v_c, true);

            // a is passed twice. The duplicate adds no body, since the result holds two.
            GroupingResult v_result = BodyGrouper.Group(v_doc, new[] { v_a, v_loose, v_a }, BodyMode.ByTopGroup, 0.01);

            Assert.Equal(2, v_result.Bodies.Count);
            // Grouped bodies carry their top group index. Ungrouped ones carry -1.
            BodyGroup v_body = v_result.Bodies.Single(b => b.TopGroupIndex == n_group);
            // Both sides are sorted, so member order does not matter.
            Assert.Equal(new[] { v_a.Id, v_b.Id, v_c.Id }.OrderBy(g => g), v_body.Objects.Select(o => o.Id).OrderBy(g => g));
            Assert.Equal(new[] { v_loose.Id }, v_result.Bodies.Single(b => b.TopGroupIndex == -1).Objects.Select(o => o.Id));
            // b and c are the two members added beyond the selection.
            Assert.Equal(2, v_result.AutoIncludedIds.Count);
            Assert.Equal(new[] { v_c.Id }, v_result.HiddenOrLockedIds);
            Assert.Equal(new[] { "2 unselected group member(s) were included to keep each group one rigid body.",
                                 "1 of them are hidden or locked — their mass is counted." }, v_result.Warnings);

            // Other modes keep the selection as picked and warn once per partly picked group.
            GroupingResult v_separate = BodyGrouper.Group(v_doc, new[] { v_a, v_b, v_loose }, BodyMode.Separate, 0.01);
            // Separate gives one body per picked object: a, b and loose make 3.
            Assert.Equal(3, v_separate.Bodies.Count);
            // a and b come from the group but c is not picked, so one group is partial.
            Assert.Equal("1 group(s) are only partly selected. The rigid body may be incomplete.", v_separate.Warnings.Single());
            Assert.Single(BodyGrouper.Group(v_doc, new[] { v_a, v_loose }, BodyMode.AllAsOne, 0.01).Bodies);
        }

        [Fact]
        public void ByProximity_JoinsObjectsWithinTheGap_ThroughChains()
        {
            using RhinoDoc v_doc = Kit.Doc();
            // a touches b, b is 0.005 from c, d stands 1 away from c.
            RhinoObject v_a = Kit.Box(v_doc, 0, 0, 0, 1, 1, 1), v_b = Kit.Box(v_doc, 1, 0, 0, 2, 1, 1);
            // c starts at x=2.005 and b ends at x=2, a gap of 0.005 under the 0.01 tolerance. d is
            // 1 away from c.
            RhinoObject v_c = Kit.Box(v_doc, 2.005, 0, 0, 3, 1, 1), v_d = Kit.Box(v_doc, 4, 0, 0, 5, 1, 1);

            // The input order is a, c, d, b. The bodies are still expected as the chained three
            // first, then d alone.
            GroupingResult v_result = BodyGrouper.Group(v_doc, new[] { v_a, v_c, v_d, v_b }, BodyMode.ByProximity, 0.01);

            Assert.Equal(new[] { 3, 1 }, v_result.Bodies.Select(b => b.Objects.Count));
            Assert.Equal(new[] { v_d }, v_result.Bodies[1].Objects);
            // A tighter gap leaves c apart.
            Assert.Equal(new[] { 2, 1, 1 }, BodyGrouper.Group(v_doc, new[] { v_a, v_b, v_c, v_d }, BodyMode.ByProximity, 0.001).Bodies.Select(b => b.Objects.Count));
        }
    }
}
