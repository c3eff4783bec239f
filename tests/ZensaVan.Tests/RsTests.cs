using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using ZensaVan.RhinoScript;

namespace ZensaVan.Tests
{
    public class RsTests
    {
        [Fact]
        public void Lookups_GeometryObjectsAndIds()
        {
            RhinoDoc.Create(null);
            Guid v_id = RS.AddPoint(new Point3d(1, 2, 3));
            Guid v_missing = Guid.NewGuid();

            Assert.IsType<Rhino.Geometry.Point>(RS.Geometry(v_id));
            Assert.Equal(v_id, RS.RhinoObject(v_id).Id);
            // Geometries keeps one slot per id, so the missing id gives null in its place rather
            // than shortening the list.
            Assert.Equal(new[] { true, false }, RS.Geometries(new[] { v_id, v_missing }).Select(g => g != null));
            Assert.Null(RS.Geometry((RhinoObject)null));

            // Text ids: 30 characters or fewer are refused before parsing; what does not parse is refused too.
            Assert.Equal(v_id, RS.Guid(v_id.ToString()));
            // Both the hyphenated 36-character form and the 32-digit "N" form are accepted.
            Assert.Equal(v_id, RS.Guid(v_id.ToString("N")));
            // "0123" has only 4 characters, so it is refused by length, while 36 x's pass the
            // length test but fail to parse.
            Assert.Null(RS.Guid("0123"));
            Assert.Null(RS.Guid(new string('x', 36)));
            Assert.Equal(new[] { v_id }, RS.Guids(new[] { v_id.ToString(), "bad" }));
            // Guids drops a string that does not parse, whereas GuidAll keeps a null in its place:
            // the same two strings give one id against two slots.
            Assert.Equal(new Guid?[] { v_id, null }, RS.GuidAll(new[] { v_id.ToString(), "bad" }));
            // Guids also accepts Rhino objects and returns their ids.
            Assert.Equal(new[] { v_id }, RS.Guids(new[] { RS.RhinoObject(v_id) }));
        }

        [Fact]
        public void BoundingBox_InWorldPlaneAndView()
        {
            var v_doc = RhinoDoc.Create(null);
            var a_ids = new[] { RS.AddPoint(Point3d.Origin), RS.AddObject(new LineCurve(new Point3d(1, 0, 0), new Point3d(1, 2, 3))) };

            var v_world = RS.BoundingBox(a_ids, (Plane?)null);
            // The box comes back as its 8 corners. With the point at the origin and the line
            // reaching 1,2,3, corner 0 is the minimum and corner 6 the maximum.
            Assert.Equal(8, v_world.Count);
            Assert.Equal(Point3d.Origin, v_world[0]);
            Assert.Equal(new Point3d(1, 2, 3), v_world[6]);

            // A plane whose x axis is world y: corners in its coordinates, or mapped back to world.
            var v_plane = new Plane(new Point3d(0, 0, 1), Vector3d.YAxis, -Vector3d.XAxis);
            var v_local = RS.BoundingBox(a_ids, v_plane, false);
            // In plane coordinates, x is world y, y is minus world x, and z is world z minus 1. So
            // the origin maps to 0,0,-1, the point 1,0,0 to 0,-1,-1, and 1,2,3 to 2,-1,2. That
            // gives a minimum of 0,-1,-1 and a maximum of 2,0,2.
            Assert.Equal(new Point3d(0, -1, -1), v_local[0]);
            Assert.Equal(new Point3d(2, 0, 2), v_local[6]);
            var v_back = RS.BoundingBox(a_ids, v_plane, true);
            // Mapped back, the corners equal the world box only as a set, after rounding to 9
            // places; their order differs, hence the sorting on both sides.
            Assert.Equal(v_world.OrderBy(p => p.X).ThenBy(p => p.Y).ThenBy(p => p.Z),
                         v_back.Select(p => new Point3d(Math.Round(p.X, 9), Math.Round(p.Y, 9), Math.Round(p.Z, 9))).OrderBy(p => p.X).ThenBy(p => p.Y).ThenBy(p => p.Z));

            // By view: the Top view's construction plane is world XY; the Front view's by its viewport id.
            Assert.Equal(v_world, RS.BoundingBox(a_ids, "Top"));
            var v_front = v_doc.Views.GetStandardRhinoViews().First(v => v.MainViewport.Name == "Front").MainViewport;
            // The Front plane takes world x, z and minus y as its x, y and z. The line's end 1,2,3
            // becomes 1,3,-2, so the box's maximum corner is 1,3,0.
            Assert.Equal(new Point3d(1, 3, 0), RS.BoundingBox(a_ids, v_front.Id, false)[6]);
            // An unknown view name gives null, whereas an id that names no object makes the box
            // throw.
            Assert.Null(RS.BoundingBox(a_ids, "NoSuchView"));
            Assert.Throws<InvalidOperationException>(() => RS.BoundingBox(new[] { Guid.NewGuid() }, (Plane?)null));
        }

        [Fact]
        public void AddText_PlacesTextWithHeightStyleAndJustification()
        {
            RhinoDoc.Create(null);

            // Style 0x1 makes the text bold, and BottomRight justification reads back as right
            // horizontal and bottom vertical alignment.
            Guid v_id = RS.AddText("Hi", new Point3d(1, 2, 0), 2.5, "Arial", 0x1, TextJustification.BottomRight);

            var v_text = Assert.IsType<TextEntity>(RS.Geometry(v_id));
            Assert.Equal("Hi", v_text.PlainText);
            Assert.Equal(new Point3d(1, 2, 0), v_text.Plane.Origin);
            Assert.Equal(2.5, v_text.TextHeight);
            Assert.True(v_text.IsAllBold());
            Assert.Equal(TextHorizontalAlignment.Right, v_text.TextHorizontalAlignment);
            Assert.Equal(TextVerticalAlignment.Bottom, v_text.TextVerticalAlignment);

            // Without a font name bold and italic are looked up on the current style's font.
            v_text = (TextEntity)RS.Geometry(RS.AddText("Plain", Plane.WorldXY, 1, null, 0x1));
            // With no font name, style 0x1 gives bold without italic, and 0x2 gives italic.
            Assert.Equal((true, false), (v_text.IsAllBold(), v_text.IsAllItalic()));
            Assert.True(((TextEntity)RS.Geometry(RS.AddText("Plain", Plane.WorldXY, 1, null, 0x2))).IsAllItalic());
        }

        [Fact]
        public void TextObjectAccessors_ReturnTheOldValueAndSetTheNew()
        {
            RhinoDoc.Create(null);
            Guid v_id = RS.AddText("Hi", new Point3d(1, 2, 0), 2, "Arial");
            Guid v_pt = RS.AddPoint(Point3d.Origin);

            // Each setter returns the value held before the change: "Hi" while setting "Bye", and
            // height 2 while setting 4.
            Assert.Equal("Hi", RS.TextObjectText(v_id, "Bye"));
            Assert.Equal("Bye", RS.TextObjectText(v_id));
            Assert.Equal(2, RS.TextObjectHeight(v_id, 4));
            Assert.Equal(4, RS.TextObjectHeight(v_id));
            Assert.Equal(new Point3d(1, 2, 0), RS.TextObjectPoint(v_id, new Point3d(5, 5, 0)));
            // TextObjectPoint moves the origin of the text's plane, which is read back through
            // TextObjectPlane.
            Assert.Equal(new Point3d(5, 5, 0), RS.TextObjectPlane(v_id).Origin);
            Assert.Equal("Arial", RS.TextObjectFont(v_id, "Courier New"));
            Assert.Equal("Courier New", RS.TextObjectFont(v_id));
            // Setting bold true with italic null returns the old (bold, italic) pair, false and
            // false; the next read shows bold set.
            Assert.Equal(((bool?)false, (bool?)false), RS.TextObjectStyle(v_id, true, null).Value);
            Assert.Equal(true, RS.TextObjectStyle(v_id).Value.bBold);

            // A point is no text: the default comes back, or an error where a value is needed.
            Assert.Null(RS.TextObjectText(v_pt, "x"));
            Assert.Throws<InvalidOperationException>(() => RS.TextObjectHeight(v_pt));
        }

        [Fact]
        public void TextDots_AddAndChange()
        {
            RhinoDoc.Create(null);
            Guid v_dot = RS.AddTextDot("A", Point3d.Origin);

            // TextDotPoint given a string sets the dot's text and returns the old one, "A"; given
            // a point, it moves the dot and returns the old point.
            Assert.Equal("A", RS.TextDotPoint(v_dot, "B"));
            // A new dot's font height is 14, and that is what comes back while setting 20.
            Assert.Equal(14, RS.TextDotHeight(v_dot, 20));
            Assert.Equal(Point3d.Origin, RS.TextDotPoint(v_dot, new Point3d(1, 1, 1)));
            Assert.Equal("Arial", RS.TextDotFont(v_dot, "Courier New"));
            var v_geometry = (TextDot)RS.Geometry(v_dot);
            // All four changes are read back together from the dot's own geometry.
            Assert.Equal(("B", 20, new Point3d(1, 1, 1), "Courier New"), (v_geometry.Text, v_geometry.FontHeight, v_geometry.Point, v_geometry.FontFace));

            // On a point, which is no dot, the setter gives null.
            Assert.Null(RS.TextDotPoint(RS.AddPoint(Point3d.Origin), "x"));
        }

        [Fact]
        public void ObjectQueries_TypesPointsAreasAndComparison()
        {
            RhinoDoc.Create(null);
            Guid v_pt = RS.AddPoint(new Point3d(1, 1, 1));
            Guid v_dot = RS.AddTextDot("D", Point3d.Origin);
            Guid v_text = RS.AddText("T", Point3d.Origin);
            Guid v_square = RS.AddObject(new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(2, 0, 0), new Point3d(2, 2, 0), new Point3d(0, 2, 0), new Point3d(0, 0, 0) }));

            Assert.True(RS.IsPoint(v_pt) && RS.IsTextDot(v_dot) && RS.IsText(v_text));
            Assert.False(RS.IsPoint(v_dot) || RS.IsTextDot(v_pt) || RS.IsText(v_pt) || RS.IsClippingPlane(RS.RhinoObject(v_pt)));
            // IsPoint on an id that names no object throws NullReferenceException rather than
            // returning false, while IsText on null geometry is simply false.
            Assert.Throws<NullReferenceException>(() => RS.IsPoint(Guid.NewGuid()));
            Assert.False(RS.IsText((GeometryBase)null));

            // The closed 2 by 2 square has area 4, compared to 6 places; a point has no area and
            // gives null.
            Assert.Equal(4.0, RS.Area(v_square).Value, 6);
            Assert.Null(RS.Area(v_pt));

            // PointCoordinates returns the old location, 1,1,1, while moving the point to 7,7,7.
            Assert.Equal(new Point3d(1, 1, 1), RS.PointCoordinates(v_pt, new Point3d(7, 7, 7)));
            Assert.Equal(new Point3d(7, 7, 7), RS.PointCoordinates(v_pt));
            Assert.Null(RS.PointCoordinates(v_dot));

            Guid v_same = RS.AddPoint(new Point3d(7, 7, 7));
            // The first point now sits at 7,7,7, so a new point there compares equal; a dot or an
            // unknown id does not.
            Assert.True(RS.CompareGeometry(v_pt, v_same));
            Assert.False(RS.CompareGeometry(v_pt, v_dot));
            Assert.False(RS.CompareGeometry(v_pt, Guid.NewGuid()));
        }

        [Fact]
        public void AddingObjects_PointsCopiesClippingPlanesPicturesAndExplodedText()
        {
            var v_doc = RhinoDoc.Create(null);
            RS.AddPoints(new[] { Point3d.Origin, new Point3d(1, 0, 0) });
            // ToList takes the document's two points before any copy is added, so AddObject adds
            // one copy of each and the count goes from 2 to 4.
            RS.AddObject(v_doc.Objects.ToList());
            Assert.Equal(4, v_doc.Objects.Count);

            Guid v_clip = RS.AddClippingPlane(Plane.WorldXY, 5, 5, "Top");
            Assert.True(RS.IsClippingPlane(RS.RhinoObject(v_clip)));
            // A null collection of view ids is refused with ArgumentException, and a zero width
            // with InvalidOperationException.
            Assert.Throws<ArgumentException>(() => RS.AddClippingPlane(Plane.WorldXY, 5, 5, (IEnumerable<Guid>)null));
            Assert.Throws<InvalidOperationException>(() => RS.AddClippingPlane(Plane.WorldXY, 0, 5, "Top"));

            Assert.Throws<ArgumentException>(() => RS.AddPictureFrame(Plane.WorldXY, "/no/such/picture.png"));
            // GetTempFileName creates an empty file, and the frame accepts it where a path to
            // nothing was refused.
            string s_file = Path.GetTempFileName();
            try
            {
                var v_frame = RS.Geometry(RS.AddPictureFrame(Plane.WorldXY, s_file, 4, 3));
                // With width 4 and height 3 on world XY, the frame's box reaches 4,3,0.
                Assert.Equal(new Point3d(4, 3, 0), v_frame.GetBoundingBox(true).Max);
            }
            finally
            {
                File.Delete(s_file);
            }

            Guid v_text = RS.AddText("T", Point3d.Origin);
            Assert.Null(RS.ExplodeText(v_clip));
            Assert.NotNull(RS.ExplodeText(v_text, true));
            // Exploding a clipping plane gives null. Exploding text with the second argument true
            // gives a result and removes the text, so its id then finds no object.
            Assert.Null(RS.RhinoObject(v_text));
        }

        [Fact]
        public void GetObject_AndGetObjects_PickPreselectedObjectsThroughTheirFilters()
        {
            var v_doc = RhinoDoc.Create(null);
            Guid v_pt = RS.AddPoint(Point3d.Origin);
            Guid v_dot = RS.AddTextDot("D", Point3d.Origin);
            Guid v_line = RS.AddObject(new LineCurve(Point3d.Origin, new Point3d(1, 0, 0)));
            v_doc.Objects.Select(new[] { v_pt, v_dot, v_line });

            // The custom filter receives the object and its geometry as its first two arguments;
            // here it lets only the dot through.
            var v_one = RS.GetObject("Pick", bPreselect: true, bSelect: true, fnCustomFilter: (o, g, c) => g is TextDot);
            Assert.Equal(v_dot, v_one.Value.objguid);
            Assert.Equal(v_dot, v_one.Value.objref.ObjectId);
            // A filter that throws lets the object through.
            Assert.Equal(v_pt, RS.GetObject("Pick", bPreselect: true, bSelect: true, fnCustomFilter: (o, g, c) => throw new Exception()).Value.objguid);

            // Allowed ids are checked before the caller's filter; the type filter applies too.
            Assert.Equal(new[] { v_line }, RS.GetObjects(bPreselect: true, ienumAllowedObjects: new[] { v_pt, v_line }, fnCustomFilter: (o, g, c) => g is Curve));
            Assert.Equal(new[] { v_pt }, RS.GetObjects(eFilter: ObjectType.Point, bPreselect: true));
            // Asking for at least 4 objects with only 3 preselected gives null, and all three stay
            // selected after these preselecting gets.
            Assert.Null(RS.GetObjects(bPreselect: true, nMinimumCount: 4));
            Assert.Equal(3, v_doc.Objects.GetSelectedObjects(false, false).Count());

            // Without preselection the selection is cleared first and nothing is picked.
            Assert.Null(RS.GetObject("Pick"));
            Assert.Null(RS.GetObjects());
        }
    }
}
