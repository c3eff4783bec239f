/*
 * Measures the combined bounding box of the picked objects and annotates its X, Y and Z extents.
 * The box is aligned either to world XY or to the active view's construction plane. RunCommand
 * loads the previous option values from galvaVex.ini, lets Pick update them while objects are
 * selected, clamps and saves them, then has Corners build the eight box corners in world
 * coordinates. Those corners drive everything after: DrawBox outlines the box, and the extents
 * become text dots (AddDots), aligned linear dimensions (AddDimensions) or values shown in a
 * BoxSizeDialog. Box lines and dots share one new group, while dimensions get a group of their
 * own.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex.Utilities;

using ZensaVan.Localization;
using ZensaVan.Utilities;

namespace galvaVex.AnnotationCommands
{
    public class DimBoundingBoxCommand : Command
    {
        private const string SECTION      = "dimbox";
        private const string KEY_DIGITS   = "ndigit";
        private const string KEY_TYPE     = "type";
        private const string KEY_DRAW_BOX = "drawbox";
        private const string KEY_CPLANE   = "cplane";

        /// <summary>
        /// Option names shown in the Type list and written to the ini file; their order must match
        /// TYPE_DOT, TYPE_DIMENSION and TYPE_VALUES, because the chosen list index is used directly
        /// as the type.
        /// </summary>
        private static readonly string[] TYPES = { "Dot", "Dimension", "Values" };
        private const int TYPE_DOT       = 0;
        private const int TYPE_DIMENSION = 1;
        private const int TYPE_VALUES    = 2;

        void RegisterLocalization()
        {
            L.RegSTR("Select objects",          ("en-US", "Select objects to check size"), ("ko-KR", "크기를 확인할 개체를 선택하세요"), ("ja-JP", "サイズを確認するオブジェクトを選択"), ("zh-CN", "选取要检查尺寸的物件"), ("zh-TW", "選取要檢查尺寸的物件"), ("fr-FR", "Sélectionnez les objets dont vérifier la taille"), ("de-DE", "Objekte zur Größenprüfung wählen"), ("it-IT", "Selezionare gli oggetti di cui verificare le dimensioni"), ("es-ES", "Seleccione los objetos para comprobar el tamaño"), ("cs-CZ", "Vyberte objekty ke kontrole velikosti"), ("pl-PL", "Wybierz obiekty do sprawdzenia rozmiaru"), ("pt-PT", "Selecione os objetos para verificar o tamanho"), ("pt-BR", "Selecione os objetos para verificar o tamanho"), ("ru-RU", "Выберите объекты для проверки размера"));
        }
        /// <summary>
        /// Field initializers run before the constructor body, so L already exists when the
        /// constructor calls RegisterLocalization.
        /// </summary>
        readonly Localizer L = Localizer.Create();


        public DimBoundingBoxCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static DimBoundingBoxCommand Instance { get; private set; }

        public override string EnglishName => "DimBoundingBox";

        static string IniPath => Path.Combine(
            UTL.GalvaVexDirectory(), "galvaVex.ini");


        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Utilities.LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            string ini = IniPath;
            // Defaults apply when the ini holds no value: 2 digits, the Dot type, box drawing on
            // and CPlane orientation (b_world false).
            int n_digits = UTL.GetSetting(ini, SECTION, KEY_DIGITS, 2);
            // The type is stored by name, so IndexOfType maps it back to an index.
            int n_type = IndexOfType(UTL.GetSetting(ini, SECTION, KEY_TYPE, TYPES[0]));
            bool b_drawBox = UTL.GetSetting(ini, SECTION, KEY_DRAW_BOX, true);
            bool b_world = UTL.GetSetting(ini, SECTION, KEY_CPLANE, false);

            var v_objects = new List<RhinoObject>();
            // Pick writes the user's option changes back through the ref arguments and fills
            // v_objects; on cancel the command returns here before anything is saved.
            var rc = Pick(ref n_type, ref n_digits, ref b_drawBox, ref b_world, v_objects);
            if (rc != Result.Success) return rc;
            if (v_objects.Count == 0) return Result.Nothing;
            // Math.Round accepts at most 15 fractional digits.
            n_digits = Math.Min(n_digits, 15);

            // Settings are saved only after a successful pick, so the next run starts with the
            // options just used.
            UTL.SaveSetting(ini, SECTION, KEY_DIGITS, n_digits);
            UTL.SaveSetting(ini, SECTION, KEY_TYPE, TYPES[n_type]);
            UTL.SaveSetting(ini, SECTION, KEY_DRAW_BOX, b_drawBox);
            UTL.SaveSetting(ini, SECTION, KEY_CPLANE, b_world);

            Plane plane = Plane.WorldXY;
            // CPlane orientation needs an active view; without one the box stays aligned to world
            // XY.
            if (!b_world && doc.Views.ActiveView != null)
                plane = doc.Views.ActiveView.ActiveViewport.ConstructionPlane();

            var v_corners = Corners(v_objects, plane);
            // Null means no selected object produced a valid box, and the command fails before
            // redraw is switched off.
            if (v_corners == null) return Result.Failure;

            doc.Objects.UnselectAll();
            // Redraw is suspended while objects are added and switched back on in both the Values
            // branch and the common exit below.
            doc.Views.RedrawEnabled = false;
            int n_group = doc.Groups.Add();

            // GetCorners lists the bottom face as 0-3 and the top face as 4-7, with 4 above 0, so
            // a zero distance between 0 and 4 means the box has no height, as for a planar curve
            // lying in the plane.
            bool b_flat = v_corners[0].DistanceTo(v_corners[4]) <= RhinoMath.ZeroTolerance;
            if (b_drawBox) DrawBox(doc, v_corners, b_flat, n_group);

            // Extents follow the corner order: 0 to 1 is the plane X edge, 1 to 2 the Y edge and 2
            // to 6 the vertical edge; with 2 digits an X length of 12.3456 becomes 12.35.
            double f_x = Math.Round(v_corners[1].DistanceTo(v_corners[0]), n_digits);
            double f_y = Math.Round(v_corners[2].DistanceTo(v_corners[1]), n_digits);
            double f_z = Math.Round(v_corners[6].DistanceTo(v_corners[2]), n_digits);

            switch (n_type)
            {
                // Values mode adds no annotations besides the optional box; redraw is restored
                // first so the box is visible while the dialog is open, and the method returns
                // here.
                case TYPE_VALUES:
                    doc.Views.RedrawEnabled = true;
                    doc.Views.Redraw();
                    (new BoxSizeDialog(f_x, f_y, f_z)).Ask(doc);
                    return Result.Success;
                case TYPE_DOT:
                    AddDots(doc, v_corners, b_flat, n_group, f_x, f_y, f_z);
                    break;
                // Dimension mode is reached through default, so any index other than Dot and
                // Values adds dimensions.
                default:
                    AddDimensions(doc, v_corners, plane);
                    break;
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            return Result.Success;
        }

        /// <summary>
        /// Runs object selection with Type, DrawBox, nDigits and Orient options on the command
        /// line, and copies the final toggle and digit values into the ref arguments only when
        /// objects were picked.
        /// </summary>
        Result Pick(ref int n_type, ref int n_digits, ref bool b_drawBox, ref bool b_world, List<RhinoObject> v_objects)
        {
            var getter = new GetObject();
            getter.SetCommandPrompt(L.STR("Select objects"));
            getter.SubObjectSelect=false;

            var optBox = new OptionToggle(b_drawBox, "No", "Yes");
            var optOrient = new OptionToggle(b_world, "CPlane", "World");
            // The lower limit of 0 keeps the digit count from going negative; the upper end is
            // clamped to 15 in RunCommand.
            var optDigits = new OptionInteger(n_digits, true, 0);
            // A list option has no backing object like the toggles, so its returned option index
            // is kept to recognise when Type was clicked.
            int n_opType = getter.AddOptionList("Type", TYPES, n_type);
            getter.AddOptionToggle("DrawBox", ref optBox);
            getter.AddOptionInteger("nDigits", ref optDigits);
            getter.AddOptionToggle("Orient", ref optOrient);

            GetResult rc;
            while (true) {
                // GetMultiple(1, 0) requires at least one object with no upper limit; choosing an
                // option returns Option, and the loop prompts again with the updated values.
                rc = getter.GetMultiple(1, 0);
                // Escape or any other non-success command result returns here, leaving the ref
                // values unchanged.
                if (getter.CommandResult() != Result.Success) return getter.CommandResult();
                if (rc != GetResult.Option) break;

                if (getter.OptionIndex() == n_opType)
                    n_type = getter.Option().CurrentListOptionIndex;
            }
            // Any remaining result other than objects is treated as cancel.
            if (rc != GetResult.Object) return Result.Cancel;

            foreach (var obj in getter.Objects())
            {
                var rhinoObject = obj.Object();
                if (rhinoObject != null) v_objects.Add(rhinoObject);
            }

            n_digits = optDigits.CurrentValue;
            b_drawBox = optBox.CurrentValue;
            b_world = optOrient.CurrentValue;

            return Result.Success;
        }

        /// <summary>
        /// Unions the plane-aligned boxes of all objects with geometry, then maps the eight corners
        /// from plane coordinates into world coordinates with the WorldXY-to-plane transform;
        /// returns null when the union stays empty.
        /// </summary>
        static Point3d[] Corners(List<RhinoObject> v_objects, Plane plane)
        {
            var bbox = BoundingBox.Empty;
            foreach (var RhinoObject in v_objects)
                if (RhinoObject.Geometry != null) 
                    bbox.Union(RhinoObject.Geometry.GetBoundingBox(plane));
            // BoundingBox.Empty is invalid, so this catches a selection in which no object
            // contributed a usable box.
            if (!bbox.IsValid) return null;

            // Transform to WCS
            var transform = Transform.PlaneToPlane(Plane.WorldXY, plane);
            var corners = bbox.GetCorners();
            for (int i = 0; i < corners.Length; i++)
            {
                corners[i] = transform * corners[i];
            }
            return corners;
        }

        /// <summary>
        /// Adds the bottom rectangle as a closed polyline and, unless the box is flat, the top
        /// rectangle and the four vertical edges 0-4 through 3-7, then puts every line that was
        /// added into the given group.
        /// </summary>
        static void DrawBox(RhinoDoc doc, Point3d[] v_corners, bool b_flat, int n_group)
        {
            var boxObjects = new List<Guid>();

            // Outline and connecting lines
            var id = doc.Objects.AddPolyline(new[] {
                v_corners[0], v_corners[1], v_corners[2], v_corners[3], v_corners[0] });
            // Guid.Empty means the document did not add the curve, so it is left out of the group.
            if (id != Guid.Empty) boxObjects.Add(id);
            if (!b_flat)
            {
                id = doc.Objects.AddPolyline(new[] {
                   v_corners[4], v_corners[5], v_corners[6], v_corners[7], v_corners[4] });
                if (id != Guid.Empty) boxObjects.Add(id);

                for (int i = 0; i < 4; i++)
                {
                    id = doc.Objects.AddLine(v_corners[i], v_corners[i + 4]);
                    if (id != Guid.Empty) boxObjects.Add(id);
                }
            }

            // Group
            foreach (var o in boxObjects)
                doc.Groups.AddToGroup(n_group, o);
        }

        /// <summary>
        /// Places a text dot at the midpoint of the X edge (0-1), the Y edge (1-2) and, for a box
        /// with height, the vertical edge (2-6), each labelled with its rounded extent, e.g.
        /// "X=12.35".
        /// </summary>
        static void AddDots(RhinoDoc doc, Point3d[] v_corners, 
            bool b_flat, int n_group, 
            double f_x, double f_y, double f_z)
        {
            Add(doc, n_group, "X=" + Text(f_x), (v_corners[0] + v_corners[1]) / 2);
            Add(doc, n_group, "Y=" + Text(f_y), (v_corners[2] + v_corners[1]) / 2);
            if (!b_flat)
                Add(doc, n_group, "Z=" + Text(f_z), (v_corners[2] + v_corners[6]) / 2);
        }

        /// <summary>
        /// Adds one text dot and groups it only if the document accepted it.
        /// </summary>
        static void Add(RhinoDoc doc, int n_group, string s_text, Point3d at)
        {
            var id = doc.Objects.AddTextDot(s_text, at);
            if (id != Guid.Empty) doc.Groups.AddToGroup(n_group, id);
        }

        /// <summary>
        /// Adds aligned linear dimensions for the Y, X and vertical edges, with text pushed off the
        /// box by a fifth of the summed bottom-edge lengths; for sides of 10 and 20 the offset is
        /// 6.
        /// </summary>
        static void AddDimensions(RhinoDoc doc, Point3d[] v_corners, Plane plane)
        {
            double d = (v_corners[1].DistanceTo(v_corners[0]) + v_corners[3].DistanceTo(v_corners[0])) / 5;

            // Use plane's x- and y-axis for side-offsets
            var o = plane.XAxis; o.Unitize(); o *= d;
            // The Y-edge and vertical-edge labels shift along plane +X, and the X-edge label along
            // plane -Y, which moves each away from the box's interior.
            var ni = plane.YAxis; ni.Unitize(); ni *= -d;

            // These dimensions get a group separate from the one RunCommand created for the box.
            int n_group = doc.Groups.Add();
            Add(doc, n_group,
                v_corners[1], v_corners[2], v_corners[0], (v_corners[1] + v_corners[2]) / 2 + o);
            Add(doc, n_group,
                v_corners[0], v_corners[1], v_corners[3], (v_corners[0] + v_corners[1]) / 2 + ni);
            // For a flat box corners 2 and 6 coincide, and the zero-length check in Add skips this
            // dimension.
            Add(doc, n_group, 
                v_corners[2], v_corners[6], v_corners[3], (v_corners[2] + v_corners[6]) / 2 + o);
        }

        /// <summary>
        /// Builds a plane with its origin at from, X axis toward to and Y toward side, converts the
        /// three points to 2D parameters on it, and adds an aligned LinearDimension from from to
        /// to, grouped if the document accepts it.
        /// </summary>
        static void Add(RhinoDoc doc, int n_group, Point3d from, Point3d to, Point3d side, Point3d at)
        {
            if (from.DistanceTo(to) <= RhinoMath.ZeroTolerance) return;

            var plane = new Plane(from, to - from, side - from);
            // A side point in line with from and to gives no Y direction and an invalid plane, so
            // nothing is added.
            if (!plane.IsValid) return;

            double f_alignX, f_alignY; plane.ClosestParameter(from, out f_alignX, out f_alignY);
            double f_measureX, f_measureY; plane.ClosestParameter(to, out f_measureX, out f_measureY);
            double f_textX, f_textY; plane.ClosestParameter(at, out f_textX, out f_textY);
            var dim = new LinearDimension(
                plane,
                new Point2d(f_alignX, f_alignY),
                new Point2d(f_measureX, f_measureY),
                new Point2d(f_textX, f_textY))
                {
                    Aligned = true
                };

            var id = doc.Objects.AddLinearDimension(dim);
            if (id != Guid.Empty) doc.Groups.AddToGroup(n_group, id);
        }

        /// <summary>
        /// Case-insensitive lookup of a stored type name: "values" returns 2, and any unknown text
        /// returns the Dot index.
        /// </summary>
        static int IndexOfType(string s_type)
        {
            for (int i = 0; i < TYPES.Length; i++)
                if (string.Equals(TYPES[i], s_type, StringComparison.OrdinalIgnoreCase)) return i;
            return TYPE_DOT;
        }

        /// <summary>
        /// Uses current-culture formatting, so 12.5 reads as "12,5" under a comma-decimal locale
        /// such as de-DE.
        /// </summary>
        static string Text(double f_value)
        {
            return f_value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
