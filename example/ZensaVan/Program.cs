// Example of the ZensaVan library: a stand-in Rhino document with points, lines and text dots, some grouped and
// selected, and a few of the library's calls on it. Everything printed is computed from that document.
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Geometry;
using ZensaVan.Localization;
using ZensaVan.RhinoCommonLib;
using ZensaVan.RhinoScript;

Console.OutputEncoding = System.Text.Encoding.UTF8;
string F(Point3d p) => $"({p.X:0.##}, {p.Y:0.##}, {p.Z:0.##})";

var doc = RhinoDoc.Create(null);
Guid p1 = doc.Objects.AddPoint(new Point3d(0, 0, 0));
Guid p2 = doc.Objects.AddPoint(new Point3d(4, 1, 0));
Guid l1 = doc.Objects.AddLine(new Point3d(1, 0, 0), new Point3d(1, 3, 2));
Guid l2 = doc.Objects.AddLine(new Point3d(-2, -1, 0), new Point3d(0, -1, 0));
Guid d1 = RS.AddTextDot("A", new Point3d(2, 2, 0));
Guid d2 = RS.AddTextDot("B", new Point3d(5, 5, 1));
doc.Groups.Add("Frame", new[] { p1, l1, d1 });
doc.Objects.Select(new[] { p1, l2, d2 });

// The selection, split as the align commands split it: ungrouped objects alone, a group with all its members.
var selected = RCL.GetSelectedObjects();
Console.WriteLine($"{doc.Objects.Count} objects, {RCL.GetSelectedObjectsCnt()} selected");
foreach (var part in RCL.ListOfGroupObjects(selected))
{
    string s_group = RCL.TopGroupName(part[0]);
    Console.WriteLine($"  {string.Join(" + ", part.Select(o => o.ObjectType))}{(s_group == "" ? "" : " in group " + s_group)}");
}

// Bounding box of every object in a plane turned 45 degrees about Z, in that plane's coordinates.
var plane = new Plane(Point3d.Origin, new Vector3d(1, 1, 0), new Vector3d(-1, 1, 0));
var box = RCL.BoundingBox(doc.Objects.ToList(), plane);
Console.WriteLine($"Box in the 45-degree plane: min {F(box.Min)}, max {F(box.Max)}");

// Moving the group, then a script-style box of its members in world coordinates.
RCL.MoveObjects(RCL.GroupObjects("Frame"), new Vector3d(10, 0, 0));
var corners = RS.BoundingBox(new[] { p1, l1, d1 }, (Plane?)null);
Console.WriteLine($"Group Frame moved by (10, 0, 0): world box {F(corners[0])} to {F(corners[6])}");

// Script-style queries.
var dots = doc.Objects.Where(o => RS.IsTextDot(o)).Select(o => $"{((TextDot)o.Geometry).Text} at {F(((TextDot)o.Geometry).Point)}");
Console.WriteLine($"Text dots: {string.Join(", ", dots)}");
Console.WriteLine($"Point 1 now at {F(RS.PointCoordinates(p1).Value)}, {RCL.Distance(RS.PointCoordinates(p1).Value, RS.PointCoordinates(p2).Value):0.###} from point 2");

// A localized text in two languages: Rhino's language id picks the culture of a new Localizer.
foreach (string s_tag in new[] { Lang.en_US, Lang.ko_KR })
{
    Localizer.SetCurrentLanguage(s_tag);
    var texts = Localizer.Create();
    texts.RegSTR("Summary", (Lang.en_US, "{0} objects, {1} of them selected"), (Lang.ko_KR, "개체 {0}개 중 {1}개 선택됨"));
    Console.WriteLine($"[{Localizer.GetCurrentLanguageTag()}, id {AppearanceSettings.LanguageIdentifier}] {texts.STR("Summary", doc.Objects.Count, RCL.GetSelectedObjectsCnt())}");
}
Localizer.SetCurrentLanguage(Lang.en_US);
