using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using ZensaVan.Localization;
using ZensaVan.RhinoCommonLib;

namespace ZensaVan.Tests
{
    public class RclInputTests
    {
        /// <summary>A new document holding a selected point and a selected line.</summary>
        private static (RhinoDoc doc, Guid pt, Guid line) SelectedPointAndLine()
        {
            // The point and the line are both selected, so the preselecting gets have something to
            // take, and the line gives each point filter an object it must not match.
            var v_doc = RhinoDoc.Create(null);
            Guid v_pt = v_doc.Objects.AddPoint(new Point3d(1, 2, 3));
            Guid v_line = v_doc.Objects.AddLine(Point3d.Origin, new Point3d(4, 0, 0));
            v_doc.Objects.Select(new[] { v_pt, v_line });
            return (v_doc, v_pt, v_line);
        }

        [Fact]
        public void Input_GetObjects_TakesThePreselectedObjectsOfTheFilter()
        {
            var (v_doc, v_pt, v_line) = SelectedPointAndLine();

            var v_points = RCL.Input_GetObjects<PointObject>("Pick", ObjectType.Point, b_preSelect: true);
            Assert.Equal(v_pt, Assert.Single(v_points).Id);
            // Preselected objects keep their selection.
            Assert.Equal(2, RCL.GetSelectedObjectsCnt());

            // Objects that are no T stay in the list as null.
            var v_all = RCL.Input_GetObjects<PointObject>(b_preSelect: true);
            Assert.Equal(2, v_all.Count);
            Assert.Equal(1, v_all.Count(o => o is null));

            // Input_GetOjects takes every preselected object and returns them in the order point,
            // then line.
            var v_any = RCL.Input_GetOjects("Pick");
            Assert.Equal(new[] { v_pt, v_line }, v_any.Select(o => o.Id));
        }

        [Fact]
        public void Input_GetObjects_WithoutPreselection_NothingPickedIsCancelled()
        {
            SelectedPointAndLine();

            // The selection is cleared before the prompt, so nothing is picked: the get is cancelled.
            Assert.Null(RCL.Input_GetObjects<RhinoObject>());
            // The selection stays cleared after the cancelled get, so the second call also finds
            // nothing and gives null.
            Assert.Equal(0, RCL.GetSelectedObjectsCnt());
            Assert.Null(RCL.Input_GetOjects("Pick"));
        }

        [Fact]
        public void Input_GetPoints_ReadsTypedPointsUntilCancelOrTheLimit()
        {
            RhinoDoc.Create(null);

            Kit.Type("1,2,3", "4,5,6", "7,8,9", "Cancel");
            // Three typed points are read and the fourth answer, Cancel, ends the get; the points
            // gathered so far are returned instead of null.
            Assert.Equal(new[] { new Point3d(1, 2, 3), new Point3d(4, 5, 6), new Point3d(7, 8, 9) }, RCL.Input_GetPoints());

            Kit.Type("1,2,3", "4,5,6", "7,8,9");
            // With a limit of 2, the get stops after the second point, and the third typed point
            // is not taken.
            Assert.Equal(2, RCL.Input_GetPoints(n_maxPoints: 2).Count);

            // In plane: the point lands on the active view's construction plane.
            Kit.Type("1,2,3");
            // Typed 1,2,3 comes back as 1,2,0: the active construction plane here is world XY, so
            // z drops to 0.
            Assert.Equal(new Point3d(1, 2, 0), Assert.Single(RCL.Input_GetPoints(b_inPlane: true, n_maxPoints: 1)));

            Kit.Type("Cancel");
            // Cancel as the very first answer gives null, unlike a Cancel after some points were
            // read.
            Assert.Null(RCL.Input_GetPoints());
        }

        [Fact]
        public void Input_GetLine_ReadsTwoPoints_OrOneAfterAGivenStart()
        {
            RhinoDoc.Create(null);

            Kit.Type("0,0,0", "3,4,0");
            Line? v_line = RCL.Input_GetLine();
            // From 0,0,0 to 3,4,0 the length is 5 (a 3-4-5 triangle), compared to 12 decimal
            // places.
            Assert.Equal(5.0, v_line.Value.Length, 12);

            Kit.Type("1,1,5");
            // When a start point is passed, one typed point is enough: 1,1,5 becomes the end, and
            // the given start is kept as the line's From.
            v_line = RCL.Input_GetLine(1, new Point3d(1, 1, 1));
            Assert.Equal(new Point3d(1, 1, 1), v_line.Value.From);
            Assert.Equal(new Point3d(1, 1, 5), v_line.Value.To);

            Kit.Type("0,0,0", "Cancel");
            // A Cancel after the first point makes the whole line null.
            Assert.Null(RCL.Input_GetLine());
        }

        [Fact]
        public void Input_GetString_TextDefaultOptionAndCancel()
        {
            var v_options = new List<string> { "Red", "Blue" };

            Kit.Type("hello");
            Assert.Equal("hello", RCL.Input_GetString("Name"));
            Kit.Type("");
            // An empty answer takes the default when one is given, and gives null when none is.
            Assert.Equal("dflt", RCL.Input_GetString("Name", "dflt"));
            Kit.Type("");
            Assert.Null(RCL.Input_GetString("Name"));
            Kit.Type("blue");
            // The typed "blue" matches the option "Blue" without regard to case, and the option's
            // own spelling is returned.
            Assert.Equal("Blue", RCL.Input_GetString("Colour", null, v_options));
            Kit.Type("Cancel");
            // Cancel gives null even when a default and options are on offer.
            Assert.Null(RCL.Input_GetString("Name", "dflt", v_options));
        }

        [Fact]
        public void CheckGalvaVex_RefusesTheEvaluationVersion_AndLogsInTheCurrentLanguage()
        {
            // In this host the plain check is false, just like the logging check below.
            Assert.False(RCL.CheckGalvaVex());
            try
            {
                foreach (var (s_tag, s_text) in new[]
                {
                    (Lang.en_US, "galvaVex does not work in the evaluation version."),
                    (Lang.ko_KR, "galvaVex은 평가판에서 동작하지 않습니다."),
                })
                {
                    Kit.InLanguage(s_tag, () =>
                    {
                        // Forgetting the cached culture inside InLanguage makes RCL look up its
                        // message in the language just set; otherwise whichever lookup came first
                        // would fix the language.
                        Kit.ForgetRclCulture();
                        string s_out = Kit.Output(() => Assert.False(RCL.CheckGalvaVexAndLog()));
                        // Trim drops surrounding whitespace, such as the line break after the
                        // message.
                        Assert.Equal(s_text, s_out.Trim());
                    });
                }
            }
            finally
            {
                // Forgets the culture again, so RCL's next lookup in a later test reads en-US
                // rather than the Korean cached here.
                Kit.ForgetRclCulture();
            }
        }
    }
}
