/*
 * Makes a surface mirror-symmetric across one diagonal of its control net. RunCommand checks that
 * the picked surface is a single untrimmed face, open in both directions and with a square control
 * net. It then loops on temporary guide objects so the user can choose which diagonal is the axis
 * and which side is kept. Finally it asks for a mirror plane and writes a new surface whose
 * diagonal control points are projected onto that plane and whose other half mirrors the kept
 * half. Diagonal choice works by reversing V with ReverseNurbsSurfaceV, and SetTempObjectColor
 * colours the guides.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZensaVan.Localization;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex.Utilities;

namespace galvaVex.EditCommands
{
    public class SymmetricDiagonalSrfCommand : Command
    {
        /// <summary>
        /// Holds the prompt strings registered in the constructor; each L.STR call below passes the
        /// English key text registered here.
        /// </summary>
        readonly Localizer L = Localizer.Create();

        public SymmetricDiagonalSrfCommand()
        {
            // The static Instance is set on construction, so it refers to the most recently
            // constructed command object.
            Instance = this;
            RegisterLocalization();
        }

        public static SymmetricDiagonalSrfCommand Instance { get; private set; }
        public override string EnglishName => "SymmetricDiagonalSrf";

        /// <summary>
        /// Registers each prompt with its translations, keyed by the exact English text, so any
        /// edit to a key here must match the matching L.STR call.
        /// </summary>
        void RegisterLocalization()
        {
            L.RegSTR("Select a surface to make symmetric in diagonal direction.", new (string, string)[]
            {
                ("en-US", "Select a surface to make symmetric in diagonal direction."),
                ("ko-KR", "대각 방향 대칭으로 만들 서피스를 선택하세요."),
                ("ja-JP", "対角方向に対称にするサーフェスを選択。"),
                ("zh-CN", "选择要沿对角方向对称化的曲面。"),
                ("zh-TW", "選取要沿對角方向對稱化的曲面。"),
                ("fr-FR", "Sélectionnez une surface à rendre symétrique en diagonale."),
                ("de-DE", "Fläche zum diagonalen Symmetrisieren wählen."),
                ("it-IT", "Selezionare una superficie da rendere simmetrica in diagonale."),
                ("es-ES", "Seleccione una superficie para hacerla simétrica en diagonal."),
                ("cs-CZ", "Vyberte plochu k zesymetričtění v úhlopříčném směru."),
                ("pl-PL", "Wybierz powierzchnię do uzyskania symetrii po przekątnej."),
                ("pt-PT", "Selecione uma superfície para tornar simétrica na diagonal."),
                ("pt-BR", "Selecione uma superfície para tornar simétrica na diagonal."),
                ("ru-RU", "Выберите поверхность для диагональной симметрии.")
            });

            L.RegSTR("A closed surface selected, please use a non-closed surface.", new (string, string)[]
            {
                ("en-US", "A closed surface selected, please use a non-closed surface."),
                ("ko-KR", "닫힌 서피스가 선택되었습니다."),
                ("ja-JP", "閉じたサーフェスが選択されました。閉じていないサーフェスを使用してください。"),
                ("zh-CN", "选择了闭合曲面，请使用非闭合曲面。"),
                ("zh-TW", "選取了封閉曲面，請使用未封閉的曲面。"),
                ("fr-FR", "Une surface fermée est sélectionnée, utilisez une surface non fermée."),
                ("de-DE", "Eine geschlossene Fläche wurde gewählt, bitte eine nicht geschlossene Fläche verwenden."),
                ("it-IT", "È stata selezionata una superficie chiusa, usare una superficie non chiusa."),
                ("es-ES", "Se seleccionó una superficie cerrada, use una superficie no cerrada."),
                ("cs-CZ", "Byla vybrána uzavřená plocha, použijte neuzavřenou plochu."),
                ("pl-PL", "Wybrano powierzchnię zamkniętą, użyj powierzchni niezamkniętej."),
                ("pt-PT", "Foi selecionada uma superfície fechada, utilize uma superfície não fechada."),
                ("pt-BR", "Foi selecionada uma superfície fechada, utilize uma superfície não fechada."),
                ("ru-RU", "Выбрана замкнутая поверхность, используйте незамкнутую.")
            });

            L.RegSTR("Select side to mirror. Select red line to reverse direction.", new (string, string)[]
            {
                ("en-US", "Select side to mirror. Select red line to reverse direction."),
                ("ko-KR", "미러할 방향을 선택하세요. 방향을 바꿀 때는 빨간 선을 선택하세요."),
                ("ja-JP", "ミラーする側を選択。方向を反転するには赤い線を選択。"),
                ("zh-CN", "选择镜像侧。选择红线可反转方向。"),
                ("zh-TW", "選取鏡射側。選取紅線可反轉方向。"),
                ("fr-FR", "Sélectionnez le côté à mettre en miroir. Sélectionnez la ligne rouge pour inverser la direction."),
                ("de-DE", "Zu spiegelnde Seite wählen. Rote Linie wählen, um die Richtung umzukehren."),
                ("it-IT", "Selezionare il lato da specchiare. Selezionare la linea rossa per invertire la direzione."),
                ("es-ES", "Seleccione el lado a reflejar. Seleccione la línea roja para invertir la dirección."),
                ("cs-CZ", "Vyberte stranu k zrcadlení. Výběrem červené čáry obrátíte směr."),
                ("pl-PL", "Wybierz stronę do odbicia. Wybierz czerwoną linię, aby odwrócić kierunek."),
                ("pt-PT", "Selecione o lado a espelhar. Selecione a linha vermelha para inverter a direção."),
                ("pt-BR", "Selecione o lado a espelhar. Selecione a linha vermelha para inverter a direção."),
                ("ru-RU", "Выберите сторону для отражения. Выберите красную линию, чтобы изменить направление.")
            });

            L.RegSTR("Start of mirror plane", new (string, string)[]
            {
                ("en-US", "Start of mirror plane"),
                ("ko-KR", "대칭 면의 시작점"),
                ("ja-JP", "ミラー平面の始点"),
                ("zh-CN", "镜像平面起点"),
                ("zh-TW", "鏡射平面起點"),
                ("fr-FR", "Début du plan de miroir"),
                ("de-DE", "Anfang der Spiegelebene"),
                ("it-IT", "Inizio del piano di specchio"),
                ("es-ES", "Inicio del plano de reflexión"),
                ("cs-CZ", "Začátek roviny zrcadlení"),
                ("pl-PL", "Początek płaszczyzny odbicia"),
                ("pt-PT", "Início do plano de espelho"),
                ("pt-BR", "Início do plano de espelho"),
                ("ru-RU", "Начало плоскости отражения")
            });

            L.RegSTR("End of mirror plane", new (string, string)[]
            {
                ("en-US", "End of mirror plane"),
                ("ko-KR", "대칭 면의 끝점"),
                ("ja-JP", "ミラー平面の終点"),
                ("zh-CN", "镜像平面终点"),
                ("zh-TW", "鏡射平面終點"),
                ("fr-FR", "Fin du plan de miroir"),
                ("de-DE", "Ende der Spiegelebene"),
                ("it-IT", "Fine del piano di specchio"),
                ("es-ES", "Fin del plano de reflexión"),
                ("cs-CZ", "Konec roviny zrcadlení"),
                ("pl-PL", "Koniec płaszczyzny odbicia"),
                ("pt-PT", "Fim do plano de espelho"),
                ("pt-BR", "Fim do plano de espelho"),
                ("ru-RU", "Конец плоскости отражения")
            });

            L.RegSTR("U & V points count have to be same.", new (string, string)[]
            {
                ("en-US", "U & V points count have to be same."),
                ("ko-KR", "U, V 점의 수가 같아야 합니다."),
                ("ja-JP", "UとVの点数は同じである必要があります。"),
                ("zh-CN", "U 和 V 的点数必须相同。"),
                ("zh-TW", "U 和 V 的點數必須相同。"),
                ("fr-FR", "Le nombre de points en U et en V doit être identique."),
                ("de-DE", "Die Punktanzahl in U und V muss gleich sein."),
                ("it-IT", "Il numero di punti in U e V deve essere uguale."),
                ("es-ES", "El número de puntos en U y V debe ser igual."),
                ("cs-CZ", "Počet bodů v U a V musí být stejný."),
                ("pl-PL", "Liczba punktów w U i V musi być taka sama."),
                ("pt-PT", "O número de pontos em U e V tem de ser igual."),
                ("pt-BR", "O número de pontos em U e V tem de ser igual."),
                ("ru-RU", "Число точек по U и V должно совпадать.")
            });
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Without a valid license the command cancels before any prompt.
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // 1) Pick surface
            var go = new GetObject();
            go.SetCommandPrompt(L.STR("Select a surface to make symmetric in diagonal direction."));
            go.GeometryFilter = ObjectType.Surface;
            if (go.Get() != GetResult.Object)
                return Result.Cancel;

            var objref = go.Object(0);
            var surfId = objref.ObjectId;
            var surf0 = objref.Surface();

            // Only a single untrimmed face can be replaced by the rebuilt surface as a whole.
            var brep0 = objref.Brep();
            // A polysurface with several faces, or a trimmed face, cancels silently; Replace below
            // swaps the whole object for the rebuilt untrimmed surface. A null Brep skips this
            // check.
            if (brep0 != null && (brep0.Faces.Count != 1 || !brep0.Faces[0].IsSurface))
                return Result.Cancel;

            // Index 0 is the U direction and 1 is V; a surface closed in either one is refused.
            if (surf0.IsClosed(0) || surf0.IsClosed(1))
            {
                RhinoApp.WriteLine(L.STR("A closed surface selected, please use a non-closed surface."));
                return Result.Cancel;
            }

            var ns = surf0.ToNurbsSurface();
            var cu0 = ns.Points.CountU;
            var cv0 = ns.Points.CountV;
            // Diagonal mirroring pairs control point (i,j) with (j,i), so the net must be n by n;
            // for example a 4x5 net is refused.
            if (cu0 != cv0)
            {
                RhinoApp.WriteLine(L.STR("U & V points count have to be same."));
                return Result.Cancel;
            }

            int n = cu0;
            // True keeps the side marked by text dot "1" (points (i,j) with j > i) and overwrites
            // the other side; false keeps the side of dot "2".
            bool diagaxis1 = true; // 'axis 1' vs 'axis 2'

            // temp guides (between direction pick loop)
            Guid lastGuideLine = Guid.Empty;
            // Ids of the temporary guide objects from the previous pass, deleted at the start of
            // the next pass and after the loop.
            Guid lastTextDot1 = Guid.Empty;
            Guid lastTextDot2 = Guid.Empty;

            // 2) Loop: show axis pair options + line; user can click red line to flip reverse
            while (true)
            {
                // cleanup previous pair 후보들
                if (lastGuideLine != Guid.Empty)
                {
                    // The true flag makes the deletion quiet, so these temporary objects leave no
                    // prompts or messages.
                    doc.Objects.Delete(lastGuideLine, true);
                    lastGuideLine = Guid.Empty;
                }
                if (lastTextDot1 != Guid.Empty)
                {
                    doc.Objects.Delete(lastTextDot1, true);
                    lastTextDot1 = Guid.Empty;
                }
                if (lastTextDot2 != Guid.Empty)
                {
                    doc.Objects.Delete(lastTextDot2, true);
                    lastTextDot2 = Guid.Empty;
                }

                // Re-read after any V reversal; reversal keeps the counts, so n stays the same.
                cu0 = ns.Points.CountU;
                cv0 = ns.Points.CountV;
                n = cu0;

                // Corner control points: the red line joins (0,0) to (n-1,n-1), the axis diagonal,
                // and the dots sit on the two off-diagonal corners, one on each side of it.
                var tl = ns.Points.GetControlPoint(0, 0).Location;
                var br = ns.Points.GetControlPoint(n - 1, n - 1).Location;
                var tr = ns.Points.GetControlPoint(0, n - 1).Location;
                var bl = ns.Points.GetControlPoint(n - 1, 0).Location;

                // Redraw is suspended so the three additions and colour changes appear in one
                // redraw.
                doc.Views.RedrawEnabled = false;
                lastGuideLine = doc.Objects.AddLine(tl, br);
                SetTempObjectColor(doc, lastGuideLine, Color.Red);

                lastTextDot1 = doc.Objects.AddTextDot("1", tr);
                // The selected side's dot gets a light cyan colour and the other dot black, so the
                // colours show the current value of diagaxis1.
                SetTempObjectColor(doc, lastTextDot1, diagaxis1 ? Color.FromArgb(180, 255, 255) : Color.Black);

                lastTextDot2 = doc.Objects.AddTextDot("2", bl);
                SetTempObjectColor(doc, lastTextDot2, !diagaxis1 ? Color.FromArgb(180, 255, 255) : Color.Black);
                doc.Views.RedrawEnabled = true;
                doc.Views.Redraw();

                // Only the three guide objects can be picked; the custom filter below rejects
                // everything else by id.
                var allowed = new HashSet<Guid> { lastGuideLine, lastTextDot1, lastTextDot2 };

                var goPick = new GetObject();
                goPick.SetCommandPrompt(L.STR("Select side to mirror. Select red line to reverse direction."));
                goPick.GeometryFilter = ObjectType.AnyObject;
                goPick.SetCustomGeometryFilter((o, g, c) => allowed.Contains(o.Id));
                // Pressing Enter gives a Nothing result, which breaks out of the loop with the
                // current choices.
                goPick.AcceptNothing(true);

                // Any result other than an object pick ends the loop and moves on to the mirror
                // plane prompts.
                if (goPick.Get() != GetResult.Object)
                    break;

                // A dot picks the kept side. The line reverses V, so old (0,n-1) becomes the new
                // (0,0) and the red line and dots move to the other diagonal on the next pass.
                var pickedId = goPick.Object(0).ObjectId;
                if (pickedId == lastTextDot1) diagaxis1 = true;
                else if (pickedId == lastTextDot2) diagaxis1 = false;
                else if (pickedId == lastGuideLine) ns = ReverseNurbsSurfaceV(ns); // flip V
            }

            // cleanup before next prompts
            if (lastGuideLine != Guid.Empty) doc.Objects.Delete(lastGuideLine, true);
            // Break leaves the last pass's guides in the document, so they are removed here before
            // the point prompts.
            if (lastTextDot1 != Guid.Empty) doc.Objects.Delete(lastTextDot1, true);
            if (lastTextDot2 != Guid.Empty) doc.Objects.Delete(lastTextDot2, true);
            doc.Views.Redraw();

            cu0 = ns.Points.CountU;
            cv0 = ns.Points.CountV;
            n = cu0;
            // Same square check as before, now on the possibly reversed surface.
            if (n != cv0)
            {
                RhinoApp.WriteLine(L.STR("U & V points count have to be same."));
                return Result.Cancel;
            }

            // 3) Pick mirror plane definition
            var gp1 = new GetPoint();
            gp1.SetCommandPrompt(L.STR("Start of mirror plane"));
            if (gp1.Get() != GetResult.Point)
                return Result.Cancel;

            // The second point is taken with a rubber-band line from the first, so the user sees
            // the plane's trace while picking.
            var pt1 = gp1.Point();
            gp1.SetCommandPrompt(L.STR("End of mirror plane"));
            gp1.SetBasePoint(pt1, true);
            gp1.DrawLineFromPoint(pt1, true);

            if (gp1.Get() != GetResult.Point)
                return Result.Cancel;

            var pt2 = gp1.Point();
            // The plane goes through pt1 and pt2 and contains the active construction plane's Z
            // axis, so it stands upright on that plane with the picked line as its trace.
            var cplane = doc.Views.ActiveView.MainViewport.ConstructionPlane();
            var up = pt1 + cplane.ZAxis;
            var mirrorPlane = new Plane(pt1, pt2, up);

            // The plane is invalid if the points coincide or the picked line runs along the
            // construction plane Z axis; this returns Failure with no change.
            if (!mirrorPlane.IsValid)
                return Result.Failure;

            var xform = Transform.Mirror(mirrorPlane);

            // 4) Write back control points
            doc.Views.RedrawEnabled = false;
            // Writes go to a copy, so every read from ns below sees the original positions,
            // whatever order the points are written in.
            var newNs = ns.Duplicate() as NurbsSurface;

            for (int i = 0; i < n; i++)
            {
                // Diagonal points lie on the symmetry axis, so each is projected onto the mirror
                // plane, keeping its weight.
                var cp_diag = ns.Points.GetControlPoint(i, i).Location;
                newNs.Points.SetControlPoint(i, i, new ControlPoint(mirrorPlane.ClosestPoint(cp_diag), ns.Points.GetControlPoint(i, i).Weight));

                // j > i walks the upper triangle only, visiting each off-diagonal pair once; for n
                // = 3 the pairs are (0,1)/(1,0), (0,2)/(2,0) and (1,2)/(2,1).
                for (int j = i + 1; j < n; j++)
                {
                    // Axis 2 keeps the lower-triangle point (j,i) unchanged and sets (i,j) to its
                    // mirror image, carrying over the weight.
                    if (!diagaxis1)
                    {
                        var pt_target = ns.Points.GetControlPoint(j, i).Location;
                        newNs.Points.SetControlPoint(j, i, ns.Points.GetControlPoint(j, i));

                        var pt_src = pt_target;
                        pt_src.Transform(xform);
                        newNs.Points.SetControlPoint(i, j, new ControlPoint(pt_src, ns.Points.GetControlPoint(j, i).Weight));
                    }
                    else
                    {
                        // Axis 1 keeps the upper-triangle point (i,j) unchanged and sets (j,i) to
                        // its mirror image, with the same weight.
                        var pt_target = ns.Points.GetControlPoint(i, j).Location;
                        newNs.Points.SetControlPoint(i, j, ns.Points.GetControlPoint(i, j));

                        var pt_src = pt_target;
                        pt_src.Transform(xform);
                        newNs.Points.SetControlPoint(j, i, new ControlPoint(pt_src, ns.Points.GetControlPoint(i, j).Weight));
                    }
                }
            }

            // Replaces the picked object in place, under the same id, with the rebuilt surface.
            doc.Objects.Replace(surfId, newNs);
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// Gives a temporary object a fixed display colour that ignores its layer colour; an
        /// unknown id is ignored.
        /// </summary>
        static void SetTempObjectColor(RhinoDoc doc, Guid id, Color color)
        {
            var rhObj = doc.Objects.FindId(id);
            if (rhObj == null) return;
            rhObj.Attributes.ObjectColor = color;
            rhObj.Attributes.ColorSource = ObjectColorSource.ColorFromObject;
            // The attribute changes take effect only once committed to the document object.
            rhObj.CommitChanges();
        }

        /// <summary>
        /// Reverse control points along V (flip V order).
        /// </summary>
        private NurbsSurface ReverseNurbsSurfaceV(NurbsSurface ns)
        {
            // Works on a copy, so the caller's surface is untouched; the caller keeps the returned
            // surface in place of the old one.
            var nsReverse = ns.Duplicate() as NurbsSurface;
            int cu = nsReverse.Points.CountU;
            int cv = nsReverse.Points.CountV;

            for (int i = 0; i < cu; i++)
            {
                // Swaps column j with column cv-1-j for each row, up to the middle. With an odd
                // count, for example cv = 5, j runs 0 and 1, and column 2 stays in place.
                for (int j = 0; j < cv / 2; j++)
                {
                    // Both points are read before either write, so the swap loses neither of them.
                    var start = nsReverse.Points.GetControlPoint(i, j);
                    var end = nsReverse.Points.GetControlPoint(i, cv - 1 - j);
                    nsReverse.Points.SetControlPoint(i, j, end);
                    nsReverse.Points.SetControlPoint(i, cv - 1 - j, start);
                }
            }

            // invert V knots: knots[i] = s+e-knots[end-i]
            var kv = new double[nsReverse.KnotsV.Count];
            // The knots are copied first because the reversal reads from the far end while writing
            // from the near end, and writing in place would read values already overwritten.
            for (int i = 0; i < nsReverse.KnotsV.Count; i++)
                kv[i] = nsReverse.KnotsV[i];

            double s = kv[0];
            double e = kv[kv.Length - 1];
            // Mirrors the knot spacing while keeping the same domain; for example knots
            // 0,0,0,1,3,3,3 (s = 0, e = 3) become 0,0,0,2,3,3,3.
            for (int i = 0; i < kv.Length; i++)
                nsReverse.KnotsV[i] = (s + e) - kv[kv.Length - 1 - i];

            return nsReverse;
        }
    }
}
