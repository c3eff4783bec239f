/*
 * Lays each selected surface, polysurface or extrusion flat on the world XY plane and lines the
 * results up in a row to the right of the whole selection. RunCommand collects the picks, reads
 * the Copy, Dot, Space and Align values from an ini section, lets AskOptions edit them, saves them
 * and then calls Lay with redraw turned off. For each object, Lay finds a planar resting face
 * through Resting and Frame and maps that face's frame onto WorldXY. Upright then turns the
 * largest face's longest edge onto the Y axis, and Slide moves the result into place and advances
 * the shared next point. Objects with no usable planar face are counted by kind and reported at
 * the end, and copies can be numbered with paired text dots through Label.
 */
using Eto.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using System.IO;
using galvaVex.Utilities;

namespace galvaVex.TransformCommands
{
    /// <summary>
    /// The constructor stores the created command in Instance and registers every prompt string
    /// before any run.
    /// </summary>
    public class OrientByFlatFaceToXYCommand : Command
    {
        #region Localization
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Ini section that holds this command's four saved options: copy, dot, space and align.
        /// </summary>
        private const string SECTION = "orientflattoxy";

        /// <summary>
        /// The stored and passed align index selects from this array, and Row maps 0, 1 and 2 to
        /// top, middle and bottom, so the order here must match Row's branches.
        /// </summary>
        private static readonly string[] ALIGNMENTS = { "Top", "Middle", "Bottom" };
        /// <summary>
        /// Each key registered here is the one later passed to L.STR in prompts and in Tell, so
        /// renaming a key means changing both places.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select objects", new[]
            {
                ("en-US", "Select objects to orient to XY plane"),
                ("ko-KR", "XY 평면에 정렬할 개체들을 선택하세요"),
                ("ja-JP", "XY平面に合わせるオブジェクトを選択"),
                ("zh-CN", "选择要对齐到 XY 平面的物件"),
                ("zh-TW", "選取要對齊到 XY 平面的物件"),
                ("fr-FR", "Sélectionnez les objets à orienter sur le plan XY"),
                ("de-DE", "Objekte zum Ausrichten an der XY-Ebene wählen"),
                ("it-IT", "Selezionare gli oggetti da orientare sul piano XY"),
                ("es-ES", "Seleccione los objetos que desea orientar al plano XY"),
                ("cs-CZ", "Vyberte objekty k orientaci do roviny XY"),
                ("pl-PL", "Wybierz obiekty do zorientowania na płaszczyźnie XY"),
                ("pt-PT", "Selecione os objetos a orientar no plano XY"),
                ("pt-BR", "Selecione os objetos a orientar no plano XY"),
                ("ru-RU", "Выберите объекты для ориентации на плоскость XY")
            });

            L.RegSTR("Options", new[]
            {
                ("en-US", "Options"),
                ("ko-KR", "옵션 선택"),         // “옵션 선택: 복사, 점, …” – 입력창 프롬프트
                ("ja-JP", "オプション"),
                ("zh-CN", "选项"),
                ("zh-TW", "選項"),
                ("fr-FR", "Options"),
                ("de-DE", "Optionen"),
                ("it-IT", "Opzioni"),
                ("es-ES", "Opciones"),
                ("cs-CZ", "Možnosti"),
                ("pl-PL", "Opcje"),
                ("pt-PT", "Opções"),
                ("pt-BR", "Opções"),
                ("ru-RU", "Параметры")
            });

            // The three skip messages take the count as {0}; Lay decides which count grows from
            // the object's geometry type.
            L.RegSTR("Skipped surfaces {0}", new[]
            {
                ("en-US", "{0} Surface(s) which is not planar skipped."),
                ("ko-KR", "{0}개의 평면이 아닌 서피스는 제외되었습니다."),
                ("ja-JP", "平面でないサーフェス {0} 個をスキップしました。"),
                ("zh-CN", "已跳过 {0} 个非平面曲面。"),
                ("zh-TW", "已略過 {0} 個非平面曲面。"),
                ("fr-FR", "{0} surface(s) non planaire(s) ignorée(s)."),
                ("de-DE", "{0} nicht ebene Fläche(n) übersprungen."),
                ("it-IT", "{0} superfici non planari ignorate."),
                ("es-ES", "Se omitieron {0} superficie(s) no plana(s)."),
                ("cs-CZ", "Přeskočeno ploch, které nejsou rovinné: {0}."),
                ("pl-PL", "Pominięto powierzchnie nieplanarne: {0}."),
                ("pt-PT", "{0} superfície(s) não plana(s) ignorada(s)."),
                ("pt-BR", "{0} superfície(s) não plana(s) ignorada(s)."),
                ("ru-RU", "Пропущено непланарных поверхностей: {0}.")
            });

            L.RegSTR("Skipped polysurfaces {0}", new[]
            {
                ("en-US", "{0} Polysurface(s) without planar face skipped."),
                ("ko-KR", "{0}개의 평면 없는 폴리서피스는 제외되었습니다."),
                ("ja-JP", "平面のないポリサーフェス {0} 個をスキップしました。"),
                ("zh-CN", "已跳过 {0} 个没有平面的多重曲面。"),
                ("zh-TW", "已略過 {0} 個沒有平面的多重曲面。"),
                ("fr-FR", "{0} polysurface(s) sans face plane ignorée(s)."),
                ("de-DE", "{0} Polyfläche(n) ohne ebene Fläche übersprungen."),
                ("it-IT", "{0} polisuperfici senza facce planari ignorate."),
                ("es-ES", "Se omitieron {0} polisuperficie(s) sin cara plana."),
                ("cs-CZ", "Přeskočeno sdružených ploch bez rovinné stěny: {0}."),
                ("pl-PL", "Pominięto polipowierzchnie bez ściany planarnej: {0}."),
                ("pt-PT", "{0} polissuperfície(s) sem face plana ignorada(s)."),
                ("pt-BR", "{0} polissuperfície(s) sem face plana ignorada(s)."),
                ("ru-RU", "Пропущено полиповерхностей без плоской грани: {0}.")
            });

            L.RegSTR("Skipped extrusions {0}", new[]
            {
                ("en-US", "{0} Extrusion(s) without planar face skipped."),
                ("ko-KR", "{0}개의 평면 없는 익스트루젼은 제외되었습니다."),
                ("ja-JP", "平面のない押し出し {0} 個をスキップしました。"),
                ("zh-CN", "已跳过 {0} 个没有平面的挤出物件。"),
                ("zh-TW", "已略過 {0} 個沒有平面的擠出物件。"),
                ("fr-FR", "{0} extrusion(s) sans face plane ignorée(s)."),
                ("de-DE", "{0} Extrusion(en) ohne ebene Fläche übersprungen."),
                ("it-IT", "{0} estrusioni senza facce planari ignorate."),
                ("es-ES", "Se omitieron {0} extrusión(es) sin cara plana."),
                ("cs-CZ", "Přeskočeno extruzí bez rovinné stěny: {0}."),
                ("pl-PL", "Pominięto wyciągnięcia bez ściany planarnej: {0}."),
                ("pt-PT", "{0} extrusão(ões) sem face plana ignorada(s)."),
                ("pt-BR", "{0} extrusão(ões) sem face plana ignorada(s)."),
                ("ru-RU", "Пропущено выдавливаний без плоской грани: {0}.")
            });

            // {0} is the 1-based position of the object being handled and {1} is the number of
            // objects picked.
            L.RegSTR("Orienting {0} {1}", new[]
            {
                ("en-US", "Orienting... {0}/{1}"),
                ("ko-KR", "정렬 중... {0}/{1}"),
                ("ja-JP", "位置合わせ中... {0}/{1}"),
                ("zh-CN", "正在定位... {0}/{1}"),
                ("zh-TW", "正在定位... {0}/{1}"),
                ("fr-FR", "Orientation... {0}/{1}"),
                ("de-DE", "Ausrichten... {0}/{1}"),
                ("it-IT", "Orientamento... {0}/{1}"),
                ("es-ES", "Orientando... {0}/{1}"),
                ("cs-CZ", "Orientace... {0}/{1}"),
                ("pl-PL", "Orientowanie... {0}/{1}"),
                ("pt-PT", "Orientação... {0}/{1}"),
                ("pt-BR", "Orientação... {0}/{1}"),
                ("ru-RU", "Ориентация... {0}/{1}")
            });
        }
        #endregion

        public static OrientByFlatFaceToXYCommand Instance { get; private set; }
        public override string EnglishName => "OrientByFlatFaceToXY";

        /// <summary>
        /// The settings file sits in the directory returned by UTL.GalvaVexDirectory.
        /// </summary>
        private static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        public OrientByFlatFaceToXYCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The command ends with Cancel before any prompt when the license check returns false.
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select objects"));
            // Only Brep, surface and extrusion objects can be picked, which are the types AsBrep
            // can turn into a Brep.
            go.GeometryFilter = ObjectType.Brep | ObjectType.Surface | ObjectType.Extrusion;
            // The user must pick at least one object, and there is no upper limit.
            go.GetMultiple(1, 0);

            if (go.CommandResult() != Result.Success) return go.CommandResult();

            List<RhinoObject> picked = new List<RhinoObject>();
            for (int i = 0; i < go.ObjectCount; i++)
            {
                RhinoObject obj = go.Object(i).Object();
                // Null references are skipped, so picked can be shorter than ObjectCount; an empty
                // list ends the command with Nothing.
                if (obj != null) picked.Add(obj);
            }

            if (picked.Count == 0) return Result.Nothing;

            // ——— 옵션 기억 ———
            string ini = IniPath;

            OptionToggle copy = new OptionToggle(UTL.GetSetting(ini, SECTION, "copy", true), "No", "Yes");
            OptionToggle dot = new OptionToggle(UTL.GetSetting(ini, SECTION, "dot", false), "No", "Yes");
            OptionDouble space = new OptionDouble(UTL.GetSetting(ini, SECTION, "space", 10.0));
            int align = UTL.GetSetting(ini, SECTION, "align", 0);
            // An align value read from the ini file that falls outside 0..2 becomes Top, so
            // AddOptionList never gets a bad current index.
            if (align < 0 || align >= ALIGNMENTS.Length) align = 0;

            if (!AskOptions(copy, dot, space, ref align)) return Result.Cancel;

            // Settings are written only after the options are accepted, so cancelling keeps the
            // previous values.
            UTL.SaveSetting(ini, SECTION, "copy", copy.CurrentValue);
            UTL.SaveSetting(ini, SECTION, "dot", dot.CurrentValue);
            UTL.SaveSetting(ini, SECTION, "space", space.CurrentValue);
            UTL.SaveSetting(ini, SECTION, "align", align);

            doc.Objects.UnselectAll();
            // Redraw stays off while Lay adds and replaces objects. It is turned back on after Lay
            // returns, whatever the result, including Cancel.
            doc.Views.RedrawEnabled = false;

            Result result = Lay(doc, picked, copy.CurrentValue, dot.CurrentValue, space.CurrentValue, align);

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            return result;
        }

        /// <summary>
        /// Loops on the option prompt. copy, dot and space change through their ref registrations,
        /// and align through n_align. Returns true when the user presses Enter and false for any
        /// other ending result, such as a cancel.
        /// </summary>
        private bool AskOptions(OptionToggle copy, OptionToggle dot, OptionDouble space, ref int n_align)
        {
            GetOption option = new GetOption();
            option.SetCommandPrompt(L.STR("Options"));
            option.AcceptNothing(true);
            option.AcceptNumber(true, true);

            while (true)
            {
                // The options are rebuilt on every pass, so Dot shows up as soon as Copy is turned
                // on and disappears when it is turned off. index_align is re-read after each
                // rebuild.
                option.ClearCommandOptions();
                option.AddOptionToggle("Copy", ref copy);
                option.AddOptionDouble("Space", ref space);
                int index_align = option.AddOptionList("Align", ALIGNMENTS, n_align);

                // Dot 는 Copy 가 켜져 있을 때만 의미가 있으므로, 꺼진 상태로 보이지 않게 한다.
                if (copy.CurrentValue) option.AddOptionToggle("Dot", ref dot);

                GetResult result = option.Get();

                if (result == GetResult.Nothing) return true;
                // A bare number typed at the prompt sets Space directly; for example, typing 25
                // gives a gap of 25 units. The second argument of AcceptNumber also admits zero.
                if (result == GetResult.Number) space.CurrentValue = option.Number();
                else if (result == GetResult.Option)
                {
                    if (option.OptionIndex() == index_align)
                        n_align = option.Option().CurrentListOptionIndex;
                }
                else break;
            }

            return false;
        }

        /// <summary>
        /// Places each picked object in turn, keeping skip counts by kind and a running next point
        /// that Slide moves along. Returns Failure when the union box of the picks is invalid,
        /// Cancel on Escape, and otherwise Success, even if every object was skipped.
        /// </summary>
        private Result Lay(RhinoDoc doc, List<RhinoObject> v_picked, bool b_copy, bool b_dot, double f_space, int n_align)
        {
            double tol = doc.ModelAbsoluteTolerance;

            BoundingBox total = BoundingBox.Empty;
            foreach (RhinoObject obj in v_picked) total.Union(obj.Geometry.GetBoundingBox(true));
            if (!total.IsValid) return Result.Failure;

            // The row starts twice the spacing to the right of the whole selection, on the aligned
            // Y line, at z 0. Example: a selection box of X 0..50 and Y 0..20, with Top alignment
            // and space 10, gives next = (70, 20, 0).
            Point3d next = Right(total, n_align);
            next = new Point3d(next.X + f_space * 2, next.Y, 0);

            int count_surface = 0, count_bad_polysurface = 0, count_bad_extrusion = 0;

            int count_done = 0;
            using (EscapeWatcher watcher = new EscapeWatcher())
            {
                foreach (RhinoObject obj in v_picked)
                {
                    // The counter is raised before the cancel check and before any skip, so it
                    // matches the selection position; dot numbers therefore leave gaps where
                    // objects were skipped.
                    count_done++;
                    RhinoApp.SetCommandPrompt(L.STR("Orienting {0} {1}", count_done, v_picked.Count));
                    // Escape returns at once: objects already placed stay in the document and no
                    // skip report is printed.
                    if (watcher.Cancelled) return Result.Cancel;

                    if (!Resting(obj, tol, out Plane resting, out Line longest))
                    {
                        // Extrusions are tested first. A Brep with more than one face counts as a
                        // polysurface, and everything else, including a single-face Brep or a
                        // failed conversion, counts as a surface.
                        if (obj.Geometry is Extrusion) count_bad_extrusion++;
                        else if (obj.Geometry is Brep b_brep && b_brep.Faces.Count > 1) count_bad_polysurface++;
                        else count_surface++;
                        continue;
                    }

                    // This box is aligned to the resting plane and taken before anything moves.
                    // Its center later marks the original spot with the second label dot.
                    obj.Geometry.GetBoundingBox(resting, out Box orient_box);
                    Point3d center = orient_box.Center;

                    // deleteOriginal is false in copy mode, so the original stays and a laid copy
                    // is added. Upright and Slide later replace only that new object.
                    Guid id_orient = doc.Objects.Transform(
                        obj, Transform.PlaneToPlane(resting, Plane.WorldXY), !b_copy);

                    // A failed transform drops the object without adding it to any skip count.
                    if (id_orient == Guid.Empty) continue;

                    // longest is valid only for multi-face Breps, so a single planar surface keeps
                    // the rotation its face frame gives it.
                    if (longest.IsValid) id_orient = Upright(doc, id_orient, longest, resting);
                    if (id_orient == Guid.Empty) continue;

                    id_orient = Slide(doc, id_orient, ref next, f_space, n_align);
                    if (id_orient == Guid.Empty) continue;

                    doc.Objects.Select(id_orient);
                    // Dots are added only when Copy is on, matching AskOptions, which offers Dot
                    // only then. The number shown is count_done.
                    if (b_copy && b_dot) Label(doc, obj, id_orient, count_done, center);
                }
            }

            Tell(count_surface, "Skipped surfaces {0}");
            Tell(count_bad_polysurface, "Skipped polysurfaces {0}");
            Tell(count_bad_extrusion, "Skipped extrusions {0}");
            return Result.Success;
        }

        private void Tell(int n_count, string s_key)
        {
            // Prints the localized message with the count and stays silent at zero.
            if (n_count > 0) RhinoApp.WriteLine(L.STR(s_key, n_count));
        }

        #region Orientation

        /// <summary>
        /// A single face must itself be planar, and its frame is used with no edge line. With
        /// several faces, the planar face with the largest area wins; ties keep the earlier face
        /// because the comparison is strict, and a zero-area face never wins. For that face, the
        /// longest straight boundary span is also returned for Upright.
        /// </summary>
        private static bool Resting(RhinoObject obj, double tol, out Plane resting, out Line longest)
        {
            resting = Plane.Unset;
            longest = Line.Unset;

            Brep brep = AsBrep(obj);
            if (brep == null || brep.Faces.Count == 0) return false;

            if (brep.Faces.Count == 1)
            {
                if (!brep.Faces[0].IsPlanar(tol)) return false;
                return Frame(brep.Faces[0], out resting);
            }

            BrepFace best = null;
            double largest = 0.0;
            foreach (BrepFace face in brep.Faces)
            {
                if (!face.IsPlanar(tol)) continue;
                AreaMassProperties mass = AreaMassProperties.Compute(face);
                if (mass == null || mass.Area <= largest) continue;
                largest = mass.Area;
                best = face;
            }

            if (best == null) return false;
            if (!Frame(best, out resting)) return false;
            longest = LongestEdge(best);
            return true;
        }

        // 면의 UV 원점에서 따온 평면. “평면 바닥”을 원점에 놓기 위해, 그리고 그 방향이 회전의 기준이 된다.
        private static bool Frame(BrepFace face, out Plane plane)
        {
            // The frame normal follows the face's surface normal. For a solid it is turned to point
            // into the solid, so the solid rests on XY rather than hanging below it.
            if (!face.FrameAt(face.Domain(0).Min, face.Domain(1).Min, out plane) || !plane.IsValid) return false;
            // In a solid, a face that is not reversed has a surface normal equal to its outward
            // face normal, so the frame must flip. A reversed face's surface normal already points
            // inward. Open Breps are never flipped, so which side lands down follows the surface
            // direction.
            if (face.Brep != null && face.Brep.IsSolid && !face.OrientationIsReversed) plane.Flip();
            return true;
        }

        // 면 테두리에서 가장 긴 모서리.
        private static Line LongestEdge(BrepFace face)
        {
            // Copying the trimmed face on its own makes only this face's boundary edges get
            // collected.
            Brep duplicate_brep = face.DuplicateFace(true);
            if (duplicate_brep == null) return Line.Unset;

            Curve[] edges = duplicate_brep.DuplicateEdgeCurves();
            // With fewer than two edges no line is returned, so a face bounded by a single closed
            // curve is not turned by Upright.
            if (edges == null || edges.Length < 2) return Line.Unset;

            Line longest = Line.Unset;
            double largest = 0.0;
            foreach (Curve curve in edges)
            {
                // Closed edges have no span and are ignored. Each edge is measured by the distance
                // between its ends rather than its curve length, so an arc counts by its chord.
                if (curve == null || curve.IsClosed) continue;

                double length = curve.PointAtStart.DistanceTo(curve.PointAtEnd);
                if (length <= largest) continue;
                largest = length;
                longest = new Line(curve.PointAtStart, curve.PointAtEnd);
            }

            return longest;
        }

        /// <summary>
        /// Turns the laid object about Z so its longest edge runs along +Y from the origin. The
        /// edge is still in the object's original coordinates, so it first goes through the same
        /// resting-to-WorldXY map. Source X runs along the edge and target X is world +Y; for
        /// example, an edge from (0,0) to (4,0) ends at (0,4). The original id comes back when the
        /// edge is tiny, a plane is invalid or the transform fails.
        /// </summary>
        private static Guid Upright(RhinoDoc doc, Guid id, Line longest, Plane resting)
        {
            Transform to_xy = Transform.PlaneToPlane(resting, Plane.WorldXY);
            Point3d from = longest.From;
            Point3d to = longest.To;
            from.Transform(to_xy);
            to.Transform(to_xy);

            Vector3d along = to - from;
            if (!along.IsValid || along.IsTiny()) return id;

            Vector3d upright = along;
            upright.Rotate(Radians(90.0), Vector3d.ZAxis);

            Plane source = new Plane(from, to, from + upright);
            Plane target = new Plane(Point3d.Origin, new Point3d(0.0, 1.0, 0.0), new Point3d(-1.0, 0.0, 0.0));
            if (!source.IsValid || !target.IsValid) return id;

            Guid id_rotated = doc.Objects.Transform(id, Transform.PlaneToPlane(source, target), true);
            return id_rotated == Guid.Empty ? id : id_rotated;
        }

        // next 에 맞춰 밀어 두고, next 는 이 물건이 선택된 옵션으로 차지하는 자리 다음으로 전진시킨다.
        private static Guid Slide(RhinoDoc doc, Guid id, ref Point3d next, double f_space, int n_align)
        {
            RhinoObject g_found = doc.Objects.FindId(id);
            if (g_found == null) return Guid.Empty;

            BoundingBox box = g_found.Geometry.GetBoundingBox(true);
            // With an invalid box the object stays where it is and next does not change.
            if (!box.IsValid) return id;

            // Moves the object's left aligned point onto next. Example: a box of X -3..5, Y -2..4,
            // Z 0..1 with Top alignment and next (70,20,0) gives Left (-3,4,0), a translation of
            // (73,16,0), and a new box of X 70..78, Y 14..20 with its bottom at z 0.
            Guid id_slid = doc.Objects.Transform(id, Transform.Translation(next - Left(box, n_align)), true);
            if (id_slid == Guid.Empty) return id;

            g_found = doc.Objects.FindId(id_slid);
            // If the moved object cannot be found, its new id is still returned but next is not
            // advanced.
            if (g_found == null) return id_slid;

            box = g_found.Geometry.GetBoundingBox(true);
            // Continuing the example, next becomes (88,20,0). Each slid box's bottom lands at
            // next.Z, which starts at 0 and is carried on, so the whole row stays on z 0.
            next = Right(box, n_align) + new Vector3d(f_space, 0.0, 0.0);
            return id_slid;
        }

        // 수평 배치에서 물건이 놓이는 가로줄
        private static double Row(BoundingBox box, int n_align)
        {
            // Any index other than 0 or 1 falls through to Bottom.
            if (n_align == 0) return box.Max.Y;                     // Top
            if (n_align == 1) return (box.Min.Y + box.Max.Y) / 2;   // Middle
            return box.Min.Y;                                       // Bottom
        }

        // 물건이 차지하는 왼쪽 모서리
        private static Point3d Left(BoundingBox box, int n_align)
        {
            // Left and Right share Row's Y and the box's minimum Z, so the translation in Slide
            // lines objects up on that Y and on z 0; the two differ only in X.
            return new Point3d(box.Min.X, Row(box, n_align), box.Min.Z);
        }

        // space 를 더하기 전에 물건이 차지하는 오른쪽 모서리
        private static Point3d Right(BoundingBox box, int n_align)
        {
            return new Point3d(box.Max.X, Row(box, n_align), box.Min.Z);
        }

        #endregion

        #region Labels

        /// <summary>
        /// Adds two text dots with the same number on the original object's layer. One goes at the
        /// top center of the placed object's box and is selected with it. The other goes at wasAt,
        /// the center of the pre-move resting box, and is not selected.
        /// </summary>
        private static void Label(RhinoDoc doc, RhinoObject was, Guid id, int n_order, Point3d wasAt)
        {
            RhinoObject g_found = doc.Objects.FindId(id);
            if (g_found == null) return;

            BoundingBox box = g_found.Geometry.GetBoundingBox(true);
            Point3d top = new Point3d(
                (box.Min.X + box.Max.X) / 2.0,
                (box.Min.Y + box.Max.Y) / 2.0,
                box.Max.Z);

            ObjectAttributes attr = doc.CreateDefaultAttributes();
            attr.LayerIndex = was.Attributes.LayerIndex;

            Guid text = doc.Objects.AddTextDot(n_order.ToString(), top, attr);
            if (text != Guid.Empty) doc.Objects.Select(text);

            doc.Objects.AddTextDot(n_order.ToString(), wasAt, attr);
        }

        #endregion

        #region Geometry helpers

        /// <summary>
        /// Breps come back as they are, while extrusions and surfaces are converted. Any other
        /// geometry gives null, which Resting treats as having no resting face.
        /// </summary>
        private static Brep AsBrep(RhinoObject obj)
        {
            GeometryBase geo = obj.Geometry;

            if (geo is Brep brep) return brep;
            if (geo is Extrusion extrusion) return extrusion.ToBrep();
            if (geo is not Surface surface) return null;
            return Brep.CreateFromSurface(surface);
        }

        private static double Radians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        #endregion
    }
}
