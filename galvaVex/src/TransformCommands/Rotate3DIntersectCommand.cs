/*
 * Implements an interactive Rhino command that turns two object sets about their own axes until a
 * reference point from each set lands on one shared spot. RunCommand drives the prompts in order:
 * for each set it asks for the objects, an axis and an off-axis reference point. It then finds
 * where the axes meet and sweeps each reference point around its axis into a circle. A crossing of
 * the two circles, chosen by the user when there are two, becomes the target point. Turn then
 * applies one rotation per set. A private DisplayConduit (Guides) holds the axes, labels and
 * circles drawn during the prompts, and a Localizer supplies every prompt and message by key.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace galvaVex.TransformCommands
{
    /// <summary>
    /// Rhino command whose state between prompts lives only in locals of RunCommand; the class
    /// itself keeps the localizer and the static instance.
    /// </summary>
    public class Rotate3DIntersectCommand : Command
    {
        /// <summary>
        /// Registers every key that L.STR is later asked for, each with one text per culture; a key
        /// used in RunCommand or its helpers must appear here.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select first set", new (string key, string value)[]
            {
                ("en-US", "Select first set of objects to rotate."),
                ("ko-KR", "회전할 첫번째 개체 세트를 선택하세요."),
                ("ja-JP", "回転する1つ目のオブジェクトセットを選択。"),
                ("zh-CN", "选择要旋转的第一组物件。"),
                ("zh-TW", "選取要旋轉的第一組物件。"),
                ("fr-FR", "Sélectionnez le premier ensemble d'objets à faire pivoter."),
                ("de-DE", "Ersten Satz Objekte zum Drehen wählen."),
                ("it-IT", "Selezionare il primo gruppo di oggetti da ruotare."),
                ("es-ES", "Seleccione el primer conjunto de objetos que desea girar."),
                ("cs-CZ", "Vyberte první sadu objektů k otočení."),
                ("pl-PL", "Wybierz pierwszy zestaw obiektów do obrotu."),
                ("pt-PT", "Selecione o primeiro conjunto de objetos a rodar."),
                ("pt-BR", "Selecione o primeiro conjunto de objetos a rodar."),
                ("ru-RU", "Выберите первый набор объектов для поворота.")
            });

            L.RegSTR("Start of 1st axis", new (string key, string value)[]
            {
                ("en-US", "Start of 1st axis"),
                ("ko-KR", "첫번째 축의 시작점"),
                ("ja-JP", "1つ目の軸の始点"),
                ("zh-CN", "第一轴的起点"),
                ("zh-TW", "第一軸的起點"),
                ("fr-FR", "Début du 1er axe"),
                ("de-DE", "Start der 1. Achse"),
                ("it-IT", "Inizio del 1° asse"),
                ("es-ES", "Inicio del primer eje"),
                ("cs-CZ", "Začátek 1. osy"),
                ("pl-PL", "Początek 1. osi"),
                ("pt-PT", "Início do 1.º eixo"),
                ("pt-BR", "Início do 1.º eixo"),
                ("ru-RU", "Начало 1-й оси")
            });

            L.RegSTR("End of 1st axis", new (string key, string value)[]
            {
                ("en-US", "End of 1st axis"),
                ("ko-KR", "첫번째 축의 끝점"),
                ("ja-JP", "1つ目の軸の終点"),
                ("zh-CN", "第一轴的终点"),
                ("zh-TW", "第一軸的終點"),
                ("fr-FR", "Fin du 1er axe"),
                ("de-DE", "Ende der 1. Achse"),
                ("it-IT", "Fine del 1° asse"),
                ("es-ES", "Fin del primer eje"),
                ("cs-CZ", "Konec 1. osy"),
                ("pl-PL", "Koniec 1. osi"),
                ("pt-PT", "Fim do 1.º eixo"),
                ("pt-BR", "Fim do 1.º eixo"),
                ("ru-RU", "Конец 1-й оси")
            });

            L.RegSTR("Select second set", new (string key, string value)[]
            {
                ("en-US", "Select second set of objects to rotate"),
                ("ko-KR", "두번째 개체 세트를 선택하세요."),
                ("ja-JP", "回転する2つ目のオブジェクトセットを選択"),
                ("zh-CN", "选择要旋转的第二组物件"),
                ("zh-TW", "選取要旋轉的第二組物件"),
                ("fr-FR", "Sélectionnez le second ensemble d'objets à faire pivoter"),
                ("de-DE", "Zweiten Satz Objekte zum Drehen wählen"),
                ("it-IT", "Selezionare il secondo gruppo di oggetti da ruotare"),
                ("es-ES", "Seleccione el segundo conjunto de objetos que desea girar"),
                ("cs-CZ", "Vyberte druhou sadu objektů k otočení"),
                ("pl-PL", "Wybierz drugi zestaw obiektów do obrotu"),
                ("pt-PT", "Selecione o segundo conjunto de objetos a rodar"),
                ("pt-BR", "Selecione o segundo conjunto de objetos a rodar"),
                ("ru-RU", "Выберите второй набор объектов для поворота")
            });

            L.RegSTR("Start of 2nd axis", new (string key, string value)[]
            {
                ("en-US", "Start of 2nd axis"),
                ("ko-KR", "두번째 축의 시작점"),
                ("ja-JP", "2つ目の軸の始点"),
                ("zh-CN", "第二轴的起点"),
                ("zh-TW", "第二軸的起點"),
                ("fr-FR", "Début du 2e axe"),
                ("de-DE", "Start der 2. Achse"),
                ("it-IT", "Inizio del 2° asse"),
                ("es-ES", "Inicio del segundo eje"),
                ("cs-CZ", "Začátek 2. osy"),
                ("pl-PL", "Początek 2. osi"),
                ("pt-PT", "Início do 2.º eixo"),
                ("pt-BR", "Início do 2.º eixo"),
                ("ru-RU", "Начало 2-й оси")
            });

            L.RegSTR("End of 2nd axis", new (string key, string value)[]
            {
                ("en-US", "End of 2nd axis"),
                ("ko-KR", "두번째 축의 끝점"),
                ("ja-JP", "2つ目の軸の終点"),
                ("zh-CN", "第二轴的终点"),
                ("zh-TW", "第二軸的終點"),
                ("fr-FR", "Fin du 2e axe"),
                ("de-DE", "Ende der 2. Achse"),
                ("it-IT", "Fine del 2° asse"),
                ("es-ES", "Fin del segundo eje"),
                ("cs-CZ", "Konec 2. osy"),
                ("pl-PL", "Koniec 2. osi"),
                ("pt-PT", "Fim do 2.º eixo"),
                ("pt-BR", "Fim do 2.º eixo"),
                ("ru-RU", "Конец 2-й оси")
            });

            L.RegSTR("Pick reference", new (string key, string value)[]
            {
                ("en-US", "Pick reference point."),
                ("ko-KR", "참조점을 선택하세요."),
                ("ja-JP", "参照点を指定。"),
                ("zh-CN", "拾取参考点。"),
                ("zh-TW", "選取參考點。"),
                ("fr-FR", "Choisissez le point de référence."),
                ("de-DE", "Referenzpunkt wählen."),
                ("it-IT", "Selezionare il punto di riferimento."),
                ("es-ES", "Seleccione el punto de referencia."),
                ("cs-CZ", "Vyberte referenční bod."),
                ("pl-PL", "Wybierz punkt odniesienia."),
                ("pt-PT", "Selecione o ponto de referência."),
                ("pt-BR", "Selecione o ponto de referência."),
                ("ru-RU", "Выберите опорную точку.")
            });

            L.RegSTR("Off axis", new (string key, string value)[]
            {
                ("en-US", "Reference point should not be placed on the axis."),
                ("ko-KR", "참조점은 축에 있으면 안됩니다."),
                ("ja-JP", "参照点を軸上に置くことはできません。"),
                ("zh-CN", "参考点不能位于轴上。"),
                ("zh-TW", "參考點不能位於軸上。"),
                ("fr-FR", "Le point de référence ne doit pas se trouver sur l'axe."),
                ("de-DE", "Der Referenzpunkt darf nicht auf der Achse liegen."),
                ("it-IT", "Il punto di riferimento non deve trovarsi sull'asse."),
                ("es-ES", "El punto de referencia no debe estar sobre el eje."),
                ("cs-CZ", "Referenční bod nesmí ležet na ose."),
                ("pl-PL", "Punkt odniesienia nie może leżeć na osi."),
                ("pt-PT", "O ponto de referência não deve estar sobre o eixo."),
                ("pt-BR", "O ponto de referência não deve estar sobre o eixo."),
                ("ru-RU", "Опорная точка не должна лежать на оси.")
            });

            L.RegSTR("Parallel", new (string key, string value)[]
            {
                ("en-US", "2 axies do not intersect each other."),
                ("ko-KR", "두 축이 서로 교차하지 않습니다."),
                ("ja-JP", "2つの軸は互いに交差していません。"),
                ("zh-CN", "两条轴互不相交。"),
                ("zh-TW", "兩條軸互不相交。"),
                ("fr-FR", "Les 2 axes ne se coupent pas."),
                ("de-DE", "Die 2 Achsen schneiden sich nicht."),
                ("it-IT", "I 2 assi non si intersecano."),
                ("es-ES", "Los 2 ejes no se intersecan."),
                ("cs-CZ", "Obě osy se neprotínají."),
                ("pl-PL", "Obie osie nie przecinają się."),
                ("pt-PT", "Os 2 eixos não se cruzam."),
                ("pt-BR", "Os 2 eixos não se cruzam."),
                ("ru-RU", "Две оси не пересекаются.")
            });

            L.RegSTR("Pick direction", new (string key, string value)[]
            {
                ("en-US", "Select dot(A or B) on rotation direction"),
                ("ko-KR", "회전할 방향의 도트(A 또는 B)를 선택하세요."),
                ("ja-JP", "回転方向のドット(AまたはB)を選択"),
                ("zh-CN", "选择旋转方向上的文字点(A 或 B)"),
                ("zh-TW", "選取旋轉方向上的文字點(A 或 B)"),
                ("fr-FR", "Sélectionnez le repère (A ou B) dans le sens de rotation"),
                ("de-DE", "Punkt (A oder B) in Drehrichtung wählen"),
                ("it-IT", "Selezionare il dot (A o B) nella direzione di rotazione"),
                ("es-ES", "Seleccione el punto de texto (A o B) en la dirección de giro"),
                ("cs-CZ", "Vyberte bod (A nebo B) ve směru otáčení"),
                ("pl-PL", "Wybierz punkt (A lub B) w kierunku obrotu"),
                ("pt-PT", "Selecione o ponto (A ou B) na direção de rotação"),
                ("pt-BR", "Selecione o ponto (A ou B) na direção de rotação"),
                ("ru-RU", "Выберите точку (A или B) в направлении поворота")
            });

            L.RegSTR("No intersection", new (string key, string value)[]
            {
                ("en-US", "No intersection."),
                ("ko-KR", "교차가 없습니다."),
                ("ja-JP", "交差がありません。"),
                ("zh-CN", "没有交点。"),
                ("zh-TW", "沒有交點。"),
                ("fr-FR", "Aucune intersection."),
                ("de-DE", "Kein Schnittpunkt."),
                ("it-IT", "Nessuna intersezione."),
                ("es-ES", "Sin intersección."),
                ("cs-CZ", "Žádný průsečík."),
                ("pl-PL", "Brak przecięcia."),
                ("pt-PT", "Sem interseção."),
                ("pt-BR", "Sem interseção."),
                ("ru-RU", "Пересечений нет.")
            });
        }

        /// <summary>
        /// Field initializers run before the constructor body, so L already exists when the
        /// constructor calls RegisterLocalization.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Records this object as Instance and loads the localized strings once, before any
        /// RunCommand call can use them.
        /// </summary>
        public Rotate3DIntersectCommand()
        {
            Instance = this;

            RegisterLocalization();
        }

        ///<summary>The only instance of the Rotate3DIntersectCommand command.</summary>
        public static Rotate3DIntersectCommand Instance
        {
            get; private set;
        }

        public override string EnglishName => "Rotate3DIntersect";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Stops before any prompt or conduit is set up when the license check fails.
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            var tol = doc.ModelAbsoluteTolerance;
            // Guides collects everything drawn as feedback; each later step appends to its lists
            // and redraws.
            Guides guides = new Guides();

            // Every early return below passes through the finally block, so the conduit is
            // switched off and the views are redrawn on success, cancel or error alike.
            try
            {
                guides.Enabled = true;

                // The first set is picked with the GetObject defaults, since no objects are
                // excluded yet.
                if (!Pick(doc,
                          L.STR("Select first set"),
                          null,
                          out var li_1))
                    return Result.Cancel;

                if (!Axis(L.STR("Start of 1st axis"),
                          L.STR("End of 1st axis"),
                          tol,
                          out var line_1))
                    return Result.Cancel;

                Show(guides, line_1, "x1", doc);

                if (!OffAxisPoint(line_1, tol, doc, out var pt_1))
                    return Result.Cancel;

                // Marks the accepted reference point in cyan so it stays visible while the second
                // set is being picked.
                guides.Labels.Add(Tuple.Create(pt_1, "1", REFERENCE));
                doc.Views.Redraw();

                // Passing the first set excludes its objects, so no object can belong to both sets
                // and be turned twice.
                if (!Pick(doc,
                          L.STR("Select second set"),
                          li_1,
                          out var li_2))
                    return Result.Cancel;

                if (!Axis(L.STR("Start of 2nd axis"),
                          L.STR("End of 2nd axis"),
                          tol,
                          out var line_2))
                    return Result.Cancel;

                Show(guides, line_2, "x2", doc);

                if (!OffAxisPoint(line_2, tol, doc, out var pt_2))
                    return Result.Cancel;

                guides.Labels.Add(Tuple.Create(pt_2, "2", REFERENCE));
                doc.Views.Redraw();

                double t1;
                // LineLine treats both axes as infinite lines and returns the parameters of their
                // closest points; it returns false for parallel axes, which have no single meeting
                // point.
                if (!Intersection.LineLine(line_1, line_2, out t1, out _))
                {
                    RhinoApp.WriteLine(L.STR("Parallel"));
                    return Result.Nothing;
                }

                // dot_1 is the point on axis 1 nearest axis 2, which is the axes' crossing when
                // they intersect. It acts as the common centre for both reference points.
                var dot_1 = line_1.PointAt(t1);
                var gap_1 = dot_1.DistanceTo(pt_1);

                // A reference point at the centre has radius zero about that centre, so no
                // rotation could move it anywhere.
                if (gap_1 <= tol)
                {
                    RhinoApp.WriteLine(L.STR("Off axis"));
                    return Result.Nothing;
                }

                // Unitize returns false for a zero vector, which happens when pt_2 coincides with
                // dot_1.
                var dir_2 = pt_2 - dot_1;
                var dir_len_2 = dir_2.Unitize();

                if (!dir_len_2)
                {
                    RhinoApp.WriteLine(L.STR("Off axis"));
                    return Result.Nothing;
                }

                // Moves pt_2 along its ray from dot_1 so that it lies as far from dot_1 as pt_1
                // does, putting both points on one sphere. Example: axis 1 on Z, axis 2 on X, pt_1
                // (3,0,4) gives gap 5, and a picked pt_2 of (0,0,10) becomes (0,0,5).
                pt_2 = dot_1 + dir_2 * gap_1;

                // The closest points on the infinite axes are the centres of the circles each
                // reference point traces as it turns.
                var cp_1 = line_1.ClosestPoint(pt_1, false);
                var cp_2 = line_2.ClosestPoint(pt_2, false);

                // Each circle lies in the plane normal to its axis, with the reference point's
                // distance to the axis as radius. In the example the first circle has centre
                // (0,0,4) and radius 3, and the second has centre at the origin and radius 5.
                var cir_1 = new Circle(new Plane(cp_1, line_1.Direction), cp_1.DistanceTo(pt_1));
                var cir_2 = new Circle(new Plane(cp_2, line_2.Direction), cp_2.DistanceTo(pt_2));

                // A circle is invalid when, for instance, its radius is zero.
                if (!cir_1.IsValid || !cir_2.IsValid)
                {
                    RhinoApp.WriteLine(L.STR("No intersection"));
                    return Result.Nothing;
                }

                guides.Paths.Add(cir_1);
                guides.Paths.Add(cir_2);

                // In the example the circles meet where y squared plus 16 equals 25, giving
                // (0,3,4) and (0,-3,4).
                var v_meeting = Meetings(cir_1, cir_2, tol);

                if (v_meeting.Count == 0)
                {
                    // Redraws first so that the two circles are visible while the no-intersection
                    // message is shown.
                    doc.Views.Redraw();
                    RhinoApp.WriteLine(L.STR("No intersection"));
                    return Result.Nothing;
                }

                // When there are two crossings, the user chooses one, which fixes the direction of
                // both rotations.
                if (!Choose(doc, guides, v_meeting, out var meet))
                    return Result.Cancel;

                // Turns off redraw while both sets are replaced, so the views update once after
                // the second transform.
                doc.Views.RedrawEnabled = false;
                // Axis direction added to the circle centre gives a second point on the axis,
                // which Turn uses as the plane's X direction.
                Turn(doc, li_1, cp_1, cp_1 + line_1.Direction, pt_1, meet);
                Turn(doc, li_2, cp_2, cp_2 + line_2.Direction, pt_2, meet);
                doc.Views.RedrawEnabled = true;

                return Result.Success;
            }
            finally
            {
                // Disabling the conduit removes the axes, labels and circles from the viewport.
                guides.Enabled = false;
                doc.Views.Redraw();
            }
        }

        /// <summary>
        /// Prompts for one or more objects and returns them as ObjRefs; it returns false on cancel
        /// or when nothing was picked.
        /// </summary>
        private static bool Pick(RhinoDoc doc, string s_prompt, List<ObjRef> v_taken, out List<ObjRef> v_picked)
        {
            v_picked = new List<ObjRef>();
            var go_picker = new GetObject();
            go_picker.SetCommandPrompt(s_prompt);

            // v_taken is null for the first set. For the second set its ids form a skip list, and
            // preselection is switched off so objects selected before the prompt are not taken
            // into the set.
            if (v_taken != null)
            {
                var v_skip = new HashSet<Guid>();

                foreach (var i in v_taken) v_skip.Add(i.ObjectId);

                go_picker.EnablePreSelect(false, true);
                go_picker.DeselectAllBeforePostSelect = false;
                go_picker.SetCustomGeometryFilter((rhObject, geometry, componentIndex) =>
                {
                    // Entries that come without a Rhino object pass the filter; document objects
                    // pass only when they are not in the skip list.
                    return rhObject == null || !v_skip.Contains(rhObject.Id);
                });
            }

            // Minimum 1 and maximum 0 mean at least one object with no upper limit.
            go_picker.GetMultiple(1, 0);

            if (go_picker.CommandResult() != Result.Success)
                return false;

            for (var i = 0; i < go_picker.ObjectCount; i++)
                v_picked.Add(go_picker.Object(i));

            // Clears the selection so the highlight of this set does not carry into the next
            // prompt.
            doc.Objects.UnselectAll();
            doc.Views.Redraw();

            return v_picked.Count > 0;
        }

        /// <summary>
        /// Gets a two-point axis. Zero-length lines are refused while picking, and a line no longer
        /// than the tolerance is treated like a cancel, so RunCommand ends.
        /// </summary>
        private static bool Axis(string s_first, string s_second, double tol, out Line axis)
        {
            axis = Line.Unset;

            var gl_axis = new GetLine
            {
                GetLineMode = GetLineMode.TwoPoint,
                FirstPointPrompt = s_first,
                SecondPointPrompt = s_second,
                AcceptZeroLengthLine = false,
            };

            if (gl_axis.Get(out axis) != Result.Success)
                return false;

            // A line only just longer than zero would give an unreliable direction for the circle
            // planes and the rotation.
            return axis.Length > tol;
        }

        /// <summary>
        /// Draws the axis in white and labels its start "O" and its end with s_end ("x1" or "x2"),
        /// then redraws so the guide shows at once.
        /// </summary>
        private void Show(Guides guides, Line axis, string s_end, RhinoDoc doc)
        {
            guides.Axes.Add(Tuple.Create(axis, AXIS));
            guides.Labels.Add(Tuple.Create(axis.From, "O", AXIS));
            guides.Labels.Add(Tuple.Create(axis.To, s_end, AXIS));
            doc.Views.Redraw();
        }

        /// <summary>
        /// Asks repeatedly for a point until it lies farther than tol from the infinite axis line;
        /// it returns false only when the point prompt is cancelled.
        /// </summary>
        private bool OffAxisPoint(Line axis, double tol, RhinoDoc doc, out Point3d at)
        {
            var prompt = L.STR("Pick reference");

            for (; ; )
            {
                if (RhinoGet.GetPoint(prompt, false, out at) != Result.Success)
                    return false;

                // A point on the axis would have zero radius around it and could not be turned.
                if (at.DistanceTo(axis.ClosestPoint(at, false)) > tol)
                    return true;

                // After a rejected point, the prompt becomes the off-axis message so the user sees
                // why the point was refused.
                prompt = L.STR("Off axis");
            }
        }

        /// <summary>
        /// Returns the point crossings of the two circles. Overlap events are skipped, and an empty
        /// list means no usable target.
        /// </summary>
        private static List<Point3d> Meetings(Circle a, Circle b, double tol)
        {
            var v_meeting = new List<Point3d>();
            // The circles are wrapped as ArcCurves because the curve intersector takes curves; tol
            // serves as both the intersection and the overlap tolerance.
            var events = Intersection.CurveCurve(new ArcCurve(a), new ArcCurve(b), tol, tol);

            if (events == null) return v_meeting;

            foreach (var ev in events)
            {
                // PointB is the point on the second circle; within tolerance it equals PointA.
                if (ev.IsPoint) v_meeting.Add(ev.PointB);
            }

            return v_meeting;
        }

        /// <summary>
        /// Picks the target from the crossing list, which must not be empty. A single crossing is
        /// returned without a prompt; otherwise only the first two crossings are offered as A and
        /// B.
        /// </summary>
        private bool Choose(RhinoDoc doc, Guides guides, List<Point3d> v_meeting, out Point3d meeting)
        {
            // The first crossing is the default, and it is the answer when only one exists.
            meeting = v_meeting[0];

            if (v_meeting.Count == 1) return true;

            // The temporary dots are drawn in magenta by setting the object colour directly on
            // their attributes.
            var doa_dot = doc.CreateDefaultAttributes();
            doa_dot.ColorSource = ObjectColorSource.ColorFromObject;
            doa_dot.ObjectColor = TARGET;

            // These dots are real document objects so that GetObject can pick them. The finally
            // block deletes them.
            var id_a = doc.Objects.AddTextDot(new TextDot("A", v_meeting[0]), doa_dot);
            var id_b = doc.Objects.AddTextDot(new TextDot("B", v_meeting[1]), doa_dot);

            try
            {
                doc.Views.Redraw();

                var go_dot = new GetObject();
                go_dot.SetCommandPrompt(L.STR("Pick direction"));
                go_dot.GeometryFilter = ObjectType.TextDot;
                go_dot.EnablePreSelect(false, true);
                // Only the two temporary dots can be picked, so clicking any other text dot does
                // nothing.
                go_dot.SetCustomGeometryFilter((rhObject, geometry, componentIndex) =>
                {
                    return rhObject != null && (rhObject.Id == id_a || rhObject.Id == id_b);
                });

                var i_a = go_dot.AddOption("A");
                var i_b = go_dot.AddOption("B");
                var res = go_dot.Get();

                // Typing the A or B option works the same as clicking the matching dot; any other
                // option index is treated as cancel.
                if (res == GetResult.Option)
                {
                    if (go_dot.OptionIndex() == i_a)
                        meeting = v_meeting[0];
                    else if (go_dot.OptionIndex() == i_b)
                        meeting = v_meeting[1];
                    else
                        return false;
                }
                else if (res == GetResult.Object)
                {
                    // The filter allows only the two dots, so any pick that is not dot B is dot A.
                    meeting = go_dot.Object(0).ObjectId == id_b ? v_meeting[1] : v_meeting[0];
                }
                else
                {
                    return false;
                }

                return true;
            }
            finally
            {
                // Runs on every exit, including cancel, so the dots never remain in the model and
                // are not left selected.
                doc.Objects.UnselectAll();

                if (id_a != Guid.Empty) doc.Objects.Delete(id_a, true);
                if (id_b != Guid.Empty) doc.Objects.Delete(id_b, true);
            }
        }

        /// <summary>
        /// Rotates every object of a set about the line through centre and along, so that the
        /// direction from the axis to from turns onto the direction to to.
        /// </summary>
        private static void Turn(RhinoDoc doc, List<ObjRef> v_objects, Point3d centre, Point3d along, Point3d from, Point3d to)
        {
            // Each plane has its X axis along the rotation axis and its Y axis toward the given
            // point. Because the two planes share origin and X axis, mapping one to the other is a
            // pure rotation about the axis. In the example, set 1 turns about Z so that (3,0,4)
            // reaches (0,3,4).
            var start_plane = new Plane(centre, along, from);
            var final_plane = new Plane(centre, along, to);

            // A plane is invalid when its point lies on the axis. In that case the set is left
            // unmoved, with no message.
            if (!start_plane.IsValid || !final_plane.IsValid) return;

            var tx = Transform.PlaneToPlane(start_plane, final_plane);

            if (!tx.IsValid) return;

            foreach (var or in v_objects)
            {
                // The final argument replaces the original object with the transformed one instead
                // of adding a copy.
                doc.Objects.Transform(or, tx, true);
            }
        }

        /// <summary>
        /// Colours of the guides: white axes, cyan reference labels, magenta choice dots and yellow
        /// swept circles.
        /// </summary>
        private static readonly Color AXIS = Color.White;
        private static readonly Color REFERENCE = Color.FromArgb(0, 255, 255);
        private static readonly Color TARGET = Color.FromArgb(255, 0, 255);
        private static readonly Color PATH = Color.Yellow;

        /// <summary>
        /// Viewport overlay for the command's temporary guides. RunCommand fills its three lists
        /// and switches it on and off through Enabled.
        /// </summary>
        private class Guides : DisplayConduit
        {
            /// <summary>
            /// Adds each label point, axis and circle to the bounding box so the display does not
            /// clip guides that lie outside the model's own extents.
            /// </summary>
            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                base.CalculateBoundingBox(e);

                foreach (var i in Labels)
                {
                    e.IncludeBoundingBox(new BoundingBox(i.Item1, i.Item1));
                }

                foreach (var kv in Axes)
                {
                    e.IncludeBoundingBox(kv.Item1.BoundingBox);
                }

                foreach (var i in Paths)
                {
                    e.IncludeBoundingBox(i.BoundingBox);
                }
            }
            /// <summary>
            /// Draws the axes first, then the circles, and the labels last so that dots stay
            /// readable on top of the lines.
            /// </summary>
            protected override void DrawOverlay(DrawEventArgs e)
            {
                foreach (var kv in Axes)
                {
                    e.Display.DrawLine(kv.Item1, kv.Item2, 1);
                }

                foreach (var i in Paths)
                {
                    e.Display.DrawCircle(i, PATH, 2);
                }

                foreach (var kv in Labels)
                {
                    // The tuple's colour fills the dot, and its text is drawn in black.
                    e.Display.DrawDot(kv.Item1, kv.Item2, kv.Item3, Color.Black);
                }
            }

            /// <summary>
            /// Each label holds a position, a text and a dot colour. Each axis holds a line and its
            /// colour, and circles are always drawn in the PATH colour.
            /// </summary>
            public readonly List<Tuple<Point3d, string, Color>> Labels = new List<Tuple<Point3d, string, Color>>();
            public readonly List<Tuple<Line, Color>> Axes = new List<Tuple<Line, Color>>();
            public readonly List<Circle> Paths = new List<Circle>();
        }
    }
}
