/*
 * Changes one untrimmed side of a single-face surface so that it meets another surface's edge at
 * G0 to G3, and lets the user shape the result by dragging handles. The command picks both edges
 * and turns the changed surface so that its edge runs along u at the start of v. When the target
 * is a whole side, a copy of the target is turned so that its edge lies at the end of v. A jet
 * function gives the position and the first to third derivatives across the edge at each fraction
 * along it. Setup fits that jet over the changed surface's control columns by least squares,
 * adding knots until the fit is within limits, and wraps the result in an EndMatch solver that
 * MatchEditor drags. After a successful run the net is turned back, re-trimmed if needed and put
 * in place of the object, and the choices are saved to an ini file.
 */
using Rhino;
using ApplicationSettings = Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

using galvaVex.CurveCommands;

using ZensaVan.Localization;
using ZensaVan.Utilities;

using System;
using System.Collections.Generic;
using System.Linq;

using Color = System.Drawing.Color;
using RhinoMath = Rhino.RhinoMath;

namespace galvaVex.SurfaceCommands
{
    // Makes an untrimmed surface edge match another surface edge at G0, G1, G2 or G3,
    // by dragging control rows along the edge.
    public class MatchSrfG3Command : Command
    {
        #region members

        /// <summary>
        /// Gives the prompts and messages registered in RegisterLocalization by their short keys;
        /// for "Approximate" it is called with three values that fill the placeholders.
        /// </summary>
        readonly Localizer L = Localizer.Create();

        public MatchSrfG3Command ()
        {
            // Each new instance becomes the static Instance, and the keys are registered in the
            // constructor, so they exist before RunCommand first asks L.STR for a text.
            Instance = this;
            RegisterLocalization();
        }

        public static MatchSrfG3Command Instance { get; private set; }
        public override string EnglishName => "MatchSrfG3";

        /// <summary>The section of the settings file.</summary>
        const string SECTION = "matchsrfg3";

        // How the direction across the edge is taken from the target.
        const int ISO_AUTO = 0;             // the whole target side itself, else its iso direction
        /// <summary>
        /// Preserve projects the changed surface's own v derivative onto the target's tangent plane
        /// in Across; when that projection vanishes, the perpendicular is used instead.
        /// </summary>
        const int ISO_PRESERVE = 1;         // the changed surface's own direction across the edge
        const int ISO_TARGET = 2;           // the target surface's own iso direction
        const int ISO_PERPENDICULAR = 3;    // perpendicular to the edge

        /// <summary>The most matching point refinement rounds.</summary>
        const int REFINE_ROUNDS = 8;

        /// <summary>The most control columns a match is allowed to have.</summary>
        const int REFINE_MAX_COLUMNS = 200;

        /// <summary>Few enough cross sections to drag, enough to show the shaping.</summary>
        const int MAX_ISOS = 40;

        /// <summary>
        /// Match reads every choice from this file under SECTION and writes them all back after the
        /// editor run, whatever its result.
        /// </summary>
        static string IniPath => System.IO.Path.Combine(
            UTL.GalvaVexDirectory(), "galvaVex.ini");


        /// <summary>
        /// Each key maps to one text per culture, and the code asks for texts only by key, so
        /// renaming a key here means changing every L.STR call that uses it.
        /// </summary>
        void RegisterLocalization()
        {
            L.RegSTR("Select edge", new[]
            {
                ("en-US", "Select untrimmed surface edge to change"),
                ("ko-KR", "바꿀 서피스의 트림되지 않은 모서리를 선택하세요"),
                ("ja-JP", "変更するトリムされていないサーフェスのエッジを選択"),
                ("zh-CN", "选取要更改的未修剪曲面边缘"),
                ("zh-TW", "選取要變更的未修剪曲面邊緣"),
                ("fr-FR", "Sélectionnez l'arête non détourée de la surface à modifier"),
                ("de-DE", "Zu ändernde, nicht getrimmte Flächenkante wählen"),
                ("it-IT", "Selezionare il bordo non tagliato della superficie da modificare"),
                ("es-ES", "Seleccione el borde no recortado de la superficie que cambiar"),
                ("cs-CZ", "Vyberte neoříznutou hranu plochy ke změně"),
                ("pl-PL", "Wybierz nieprzyciętą krawędź powierzchni do zmiany"),
                ("pt-PT", "Selecione a aresta não recortada da superfície a alterar"),
                ("pt-BR", "Selecione a aresta não recortada da superfície a alterar"),
                ("ru-RU", "Выберите необрезанную кромку изменяемой поверхности")
            });

            L.RegSTR("Select target edge", new[]
            {
                ("en-US", "Select target surface edge"),
                ("ko-KR", "맞출 대상 서피스의 모서리를 선택하세요"),
                ("ja-JP", "合わせる対象のサーフェスエッジを選択"),
                ("zh-CN", "选取目标曲面边缘"),
                ("zh-TW", "選取目標曲面邊緣"),
                ("fr-FR", "Sélectionnez l'arête de la surface cible"),
                ("de-DE", "Zielflächenkante wählen"),
                ("it-IT", "Selezionare il bordo della superficie di destinazione"),
                ("es-ES", "Seleccione el borde de la superficie de destino"),
                ("cs-CZ", "Vyberte hranu cílové plochy"),
                ("pl-PL", "Wybierz krawędź powierzchni docelowej"),
                ("pt-PT", "Selecione a aresta da superfície de destino"),
                ("pt-BR", "Selecione a aresta da superfície de destino"),
                ("ru-RU", "Выберите кромку целевой поверхности")
            });

            L.RegSTR("Need untrimmed", new[]
            {
                ("en-US", "The edge to change must be a whole, untrimmed side of a single surface."),
                ("ko-KR", "바꿀 모서리는 단일 서피스의 트림되지 않은 한 변 전체여야 합니다."),
                ("ja-JP", "変更するエッジは単一サーフェスのトリムされていない辺全体でなければなりません。"),
                ("zh-CN", "要更改的边缘必须是单一曲面未修剪的整条边。"),
                ("zh-TW", "要變更的邊緣必須是單一曲面未修剪的整條邊。"),
                ("fr-FR", "L'arête à modifier doit être un côté entier non détouré d'une surface unique."),
                ("de-DE", "Die zu ändernde Kante muss eine ganze, nicht getrimmte Seite einer einzelnen Fläche sein."),
                ("it-IT", "Il bordo da modificare deve essere un lato intero non tagliato di una singola superficie."),
                ("es-ES", "El borde que cambiar debe ser un lado entero sin recortar de una superficie única."),
                ("cs-CZ", "Měněná hrana musí být celá neoříznutá strana jediné plochy."),
                ("pl-PL", "Zmieniana krawędź musi być całym nieprzyciętym bokiem pojedynczej powierzchni."),
                ("pt-PT", "A aresta a alterar tem de ser um lado inteiro não recortado de uma superfície única."),
                ("pt-BR", "A aresta a alterar tem de ser um lado inteiro não recortado de uma superfície única."),
                ("ru-RU", "Изменяемая кромка должна быть целой необрезанной стороной одной поверхности.")
            });

            L.RegSTR("Same", new[]
            {
                ("en-US", "Pick an edge of a different surface as the target."),
                ("ko-KR", "대상은 다른 서피스의 모서리를 고르세요."),
                ("ja-JP", "対象には別のサーフェスのエッジを選択してください。"),
                ("zh-CN", "请选取另一曲面的边缘作为目标。"),
                ("zh-TW", "請選取另一曲面的邊緣作為目標。"),
                ("fr-FR", "Choisissez une arête d'une autre surface comme cible."),
                ("de-DE", "Eine Kante einer anderen Fläche als Ziel wählen."),
                ("it-IT", "Scegliere come destinazione un bordo di un'altra superficie."),
                ("es-ES", "Elija como destino un borde de otra superficie."),
                ("cs-CZ", "Jako cíl vyberte hranu jiné plochy."),
                ("pl-PL", "Wybierz jako docelową krawędź innej powierzchni."),
                ("pt-PT", "Escolha como destino uma aresta de outra superfície."),
                ("pt-BR", "Escolha como destino uma aresta de outra superfície."),
                ("ru-RU", "Выберите в качестве цели кромку другой поверхности.")
            });

            L.RegSTR("Rational", new[]
            {
                ("en-US", "Rational surfaces with unequal weights cannot be changed. Rebuild the surface first."),
                ("ko-KR", "가중치가 다른 유리 서피스는 바꿀 수 없습니다. 먼저 서피스를 다시 만드세요(Rebuild)."),
                ("ja-JP", "ウェイトが異なる有理サーフェスは変更できません。先にサーフェスを再構築してください。"),
                ("zh-CN", "权重不同的有理曲面无法更改。请先重建曲面。"),
                ("zh-TW", "權重不同的有理曲面無法變更。請先重建曲面。"),
                ("fr-FR", "Une surface rationnelle aux poids inégaux ne peut pas être modifiée. Reconstruisez d'abord la surface."),
                ("de-DE", "Rationale Flächen mit ungleichen Gewichten können nicht geändert werden. Fläche zuerst neu aufbauen."),
                ("it-IT", "Le superfici razionali con pesi diversi non possono essere modificate. Ricostruire prima la superficie."),
                ("es-ES", "Las superficies racionales con pesos distintos no se pueden cambiar. Reconstruya primero la superficie."),
                ("cs-CZ", "Racionální plochu s různými vahami nelze změnit. Nejprve plochu přestavte."),
                ("pl-PL", "Powierzchni wymiernej o różnych wagach nie można zmienić. Najpierw przebuduj powierzchnię."),
                ("pt-PT", "Superfícies racionais com pesos diferentes não podem ser alteradas. Reconstrua primeiro a superfície."),
                ("pt-BR", "Superfícies racionais com pesos diferentes não podem ser alteradas. Reconstrua primeiro a superfície."),
                ("ru-RU", "Рациональную поверхность с разными весами изменить нельзя. Сначала перестройте поверхность.")
            });

            L.RegSTR("Adjust", new[]
            {
                ("en-US", "Drag a handle to shape the match. Press Enter when done"),
                ("ko-KR", "핸들을 끌어 모양을 고치세요. 끝나면 엔터"),
                ("ja-JP", "ハンドルをドラッグして形状を調整。完了したら Enter"),
                ("zh-CN", "拖动手柄调整形状。完成后按 Enter"),
                ("zh-TW", "拖曳控點調整形狀。完成後按 Enter"),
                ("fr-FR", "Faites glisser une poignée pour ajuster la forme. Appuyez sur Entrée une fois terminé"),
                ("de-DE", "Griff ziehen, um die Form anzupassen. Zum Beenden die Eingabetaste drücken"),
                ("it-IT", "Trascinare una maniglia per regolare la forma. Premere Invio al termine"),
                ("es-ES", "Arrastre un tirador para ajustar la forma. Pulse Intro al terminar"),
                ("cs-CZ", "Tažením úchytu upravte tvar. Po dokončení stiskněte Enter"),
                ("pl-PL", "Przeciągnij uchwyt, aby dopasować kształt. Po zakończeniu naciśnij Enter"),
                ("pt-PT", "Arraste um pega para ajustar a forma. Prima Enter ao terminar"),
                ("pt-BR", "Arraste um pega para ajustar a forma. Prima Enter ao terminar"),
                ("ru-RU", "Перетащите ручку, чтобы настроить форму. По завершении нажмите Enter")
            });

            L.RegSTR("Drag handle", new[]
            {
                ("en-US", "New handle position (Enter or Esc to keep)"),
                ("ko-KR", "핸들의 새 위치 (엔터·Esc: 그대로)"),
                ("ja-JP", "ハンドルの新しい位置 (Enter / Esc でそのまま)"),
                ("zh-CN", "手柄的新位置 (按 Enter 或 Esc 保持不变)"),
                ("zh-TW", "控點的新位置 (按 Enter 或 Esc 保持不變)"),
                ("fr-FR", "Nouvelle position de la poignée (Entrée ou Échap pour conserver)"),
                ("de-DE", "Neue Griffposition (Eingabetaste oder Esc zum Beibehalten)"),
                ("it-IT", "Nuova posizione della maniglia (Invio o Esc per mantenere)"),
                ("es-ES", "Nueva posición del tirador (Intro o Esc para mantener)"),
                ("cs-CZ", "Nová poloha úchytu (Enter nebo Esc ponechá beze změny)"),
                ("pl-PL", "Nowa pozycja uchwytu (Enter lub Esc, aby zachować)"),
                ("pt-PT", "Nova posição do pega (Enter ou Esc para manter)"),
                ("pt-BR", "Nova posição do pega (Enter ou Esc para manter)"),
                ("ru-RU", "Новое положение ручки (Enter или Esc — оставить)")
            });

            L.RegSTR("Failed", new[]
            {
                ("en-US", "Could not match."),
                ("ko-KR", "맞추지 못했습니다."),
                ("ja-JP", "一致させられませんでした。"),
                ("zh-CN", "无法匹配。"),
                ("zh-TW", "無法匹配。"),
                ("fr-FR", "Raccord impossible."),
                ("de-DE", "Anpassen nicht möglich."),
                ("it-IT", "Impossibile far corrispondere."),
                ("es-ES", "No se pudo igualar."),
                ("cs-CZ", "Nelze přizpůsobit."),
                ("pl-PL", "Nie udało się dopasować."),
                ("pt-PT", "Não foi possível igualar."),
                ("pt-BR", "Não foi possível igualar."),
                ("ru-RU", "Не удалось согласовать.")
            });

            // Shown after a successful match when the level is 3 and the work surface is exactly
            // degree 3 across the edge.
            L.RegSTR("Cubic", new[]
            {
                ("en-US", "Matched with G3 at the edge. The surface is degree 3 across the edge, so inside it the knots are only C2."),
                ("ko-KR", "가장자리는 G3 로 맞췄습니다. 가장자리를 가로지르는 방향이 차수 3 이라 안쪽 매듭은 C2 입니다."),
                ("ja-JP", "エッジは G3 で一致しました。エッジを横切る方向が次数 3 なので内部のノットは C2 のままです。"),
                ("zh-CN", "边缘已按 G3 匹配。跨越边缘的方向为 3 阶, 内部节点仅为 C2。"),
                ("zh-TW", "邊緣已依 G3 匹配。跨越邊緣的方向為 3 階, 內部節點僅為 C2。"),
                ("fr-FR", "Raccord G3 sur l'arête. La surface est de degré 3 en travers de l'arête : ses nœuds intérieurs restent C2."),
                ("de-DE", "An der Kante mit G3 angepasst. Quer zur Kante hat die Fläche Grad 3, ihre inneren Knoten bleiben C2."),
                ("it-IT", "Raccordo G3 sul bordo. Trasversalmente al bordo la superficie è di grado 3, quindi i nodi interni restano C2."),
                ("es-ES", "Igualado con G3 en el borde. A través del borde la superficie es de grado 3, sus nodos interiores siguen siendo C2."),
                ("cs-CZ", "Hrana přizpůsobena v G3. Napříč hranou je plocha stupně 3, vnitřní uzly zůstávají C2."),
                ("pl-PL", "Krawędź dopasowana w G3. W poprzek krawędzi powierzchnia ma stopień 3, więc węzły wewnętrzne są tylko C2."),
                ("pt-PT", "Igualado em G3 na aresta. Através da aresta a superfície é de grau 3, por isso os nós interiores ficam C2."),
                ("pt-BR", "Igualado em G3 na aresta. Através da aresta a superfície é de grau 3, por isso os nós interiores ficam C2."),
                ("ru-RU", "Кромка согласована по G3. Поперёк кромки поверхность степени 3, поэтому внутренние узлы остаются C2.")
            });

            // The three placeholders receive FitDistance in model units, FitAngle in degrees and
            // FitCurvature in percent, formatted in Match.
            L.RegSTR("Approximate", new[]
            {
                ("en-US", "The target could not be matched exactly, so it was fitted within distance {0}, tangency {1}°, curvature {2}%."),
                ("ko-KR", "대상에 정확히 맞출 수 없어 거리 {0}, 접선 {1}°, 곡률 {2}% 안으로 맞췄습니다."),
                ("ja-JP", "対象に正確には一致できないため、距離 {0}、接線 {1}°、曲率 {2}% 以内で合わせました。"),
                ("zh-CN", "无法精确匹配目标, 已在距离 {0}、相切 {1}°、曲率 {2}% 以内拟合。"),
                ("zh-TW", "無法精確匹配目標, 已在距離 {0}、相切 {1}°、曲率 {2}% 以內擬合。"),
                ("fr-FR", "La cible ne peut pas être raccordée exactement : ajustée à distance {0}, tangence {1}°, courbure {2} % près."),
                ("de-DE", "Das Ziel lässt sich nicht exakt anpassen und wurde auf Abstand {0}, Tangente {1}°, Krümmung {2} % genau angepasst."),
                ("it-IT", "La destinazione non può essere raccordata esattamente: adattata entro distanza {0}, tangenza {1}°, curvatura {2}%."),
                ("es-ES", "El destino no se puede igualar exactamente; se ajustó dentro de distancia {0}, tangencia {1}°, curvatura {2} %."),
                ("cs-CZ", "Cíl nelze přizpůsobit přesně, byl přizpůsoben do vzdálenosti {0}, tečnosti {1}°, křivosti {2} %."),
                ("pl-PL", "Celu nie można dopasować dokładnie; dopasowano z odległością {0}, stycznością {1}°, krzywizną {2}%."),
                ("pt-PT", "O destino não pode ser igualado exatamente; foi ajustado dentro de distância {0}, tangência {1}°, curvatura {2}%."),
                ("pt-BR", "O destino não pode ser igualado exatamente; foi ajustado dentro de distância {0}, tangência {1}°, curvatura {2}%."),
                ("ru-RU", "Цель нельзя согласовать точно; она подогнана с расстоянием {0}, касательной {1}°, кривизной {2}%.")
            });

            // Printed by Apply when the choice asks to average but Prepare found no partner side
            // to change along with this one.
            L.RegSTR("Average needs untrimmed", new[]
            {
                ("en-US", "Average needs a whole side of a single untrimmed target surface."),
                ("ko-KR", "Average 는 대상이 트림되지 않은 단일 서피스의 한 변 전체일 때만 됩니다."),
                ("ja-JP", "Average は対象がトリムされていない単一サーフェスの辺全体のときだけ使えます。"),
                ("zh-CN", "仅当目标为未修剪单一曲面的整条边时才能使用 Average。"),
                ("zh-TW", "僅當目標為未修剪單一曲面的整條邊時才能使用 Average。"),
                ("fr-FR", "Average exige un côté entier d'une surface cible unique non détourée."),
                ("de-DE", "Average erfordert eine ganze Seite einer einzelnen, nicht getrimmten Zielfläche."),
                ("it-IT", "Average richiede un lato intero di una singola superficie di destinazione non tagliata."),
                ("es-ES", "Average requiere un lado entero de una superficie de destino única sin recortar."),
                ("cs-CZ", "Average vyžaduje celou stranu jediné neoříznuté cílové plochy."),
                ("pl-PL", "Average wymaga całego boku pojedynczej nieprzyciętej powierzchni docelowej."),
                ("pt-PT", "Average exige um lado inteiro de uma superfície de destino única não recortada."),
                ("pt-BR", "Average exige um lado inteiro de uma superfície de destino única não recortada."),
                ("ru-RU", "Average требует целую сторону одной необрезанной целевой поверхности.")
            });
        }

        #endregion

        #region runtime

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Nothing is picked or drawn until the license check passes; a refusal ends the
            // command as Cancel.
            if (!Utilities.LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            // The conduit is made here so that the finally block can switch it off and redraw
            // however Match ends, including cancels and exceptions.
            var marks = new EdgeMarks();
            try
            {
                return Match(doc, mode, marks);
            }
            finally
            {
                // Turning the conduit off removes both edge highlights from the views.
                marks.Enabled = false;
                doc.Views.Redraw();
            }
        }


        /// <summary>
        /// Runs picking, normalizing in Prepare, the editor run, saving the settings and replacing
        /// the objects. Every return before the editor run leaves the document unchanged.
        /// </summary>
        Result Match(RhinoDoc doc, RunMode mode, EdgeMarks marks)
        {
            // Select the edge to change and the target.
            if (!Pick(L.STR("Select edge"), true, out var main)) return Result.Cancel;

            var changed = main.Brep();
            var brepEdge = main.Edge();
            if (changed is null || brepEdge is null)
                return Result.Failure;
            // SideOf reads the first trim's iso status, which tells ToStart how to turn the
            // surface. A changeable edge is always one of the four sides, because WholeSide
            // required it.
            var side = SideOf(changed, brepEdge);
            // Pick has already accepted this edge. It is checked again on the same edge index
            // before anything is marked or prepared.
            if (!Changeable(changed.Edges[brepEdge.EdgeIndex]))
            {
                RhinoApp.WriteLine(L.STR("Need untrimmed"));
                return Result.Nothing;
            }

            // Keep the edge to change on display while the target is picked.
            doc.Objects.UnselectAll();
            // marks.Add keeps its own copy of the edge curve and turns the conduit on, so the
            // highlight stays after UnselectAll.
            marks.Add(brepEdge);
            doc.Views.Redraw();

            // The target may be any brep edge: trimmed, a trim that is not a surface side, or part
            // of a side. Prepare decides what can be done with it.
            bool picked = Pick(L.STR("Select target edge"), false, out var reference);

            doc.Objects.UnselectAll();
            if (!picked) return Result.Cancel;

            // Comparing object ids rejects every edge of the same object, not only the same edge,
            // so a surface is never matched to itself.
            if (reference.ObjectId == main.ObjectId)
            {
                RhinoApp.WriteLine(L.STR("Same"));
                return Result.Nothing;
            }

            // Keep the target edge on display for the whole interactive run.
            marks.Add(reference.Edge());
            doc.Views.Redraw();

            // Each setting is clamped after reading: continuity to 0..3, preserve to -1..3 and iso
            // to 0..3. A hand-edited ini file therefore cannot give an out-of-range level or mode.
            // RefineDistance defaults to the model tolerance.
            var ini = IniPath;
            // Build the inputs, then let the user decide the rows by dragging.
            var job = new Job
            {
                Tolerance = doc.ModelAbsoluteTolerance,
                Choice = new MatchChoice
                {
                    Level = Math.Max(0, Math.Min(3, UTL.GetSetting(ini, SECTION, "continuity", 3))),
                    Keep = Math.Max(-1, Math.Min(3, UTL.GetSetting(ini, SECTION, "preserve", 1))),
                    Average = UTL.GetSetting(ini, SECTION, "average", false),
                    IsoMode = Math.Max(0, Math.Min(3, UTL.GetSetting(ini, SECTION, "iso", 0))),
                    Refine = UTL.GetSetting(ini, SECTION, "refine", true),
                    RefineDistance = UTL.GetSetting(ini, SECTION, "refinedistance", doc.ModelAbsoluteTolerance),
                    RefineAngle = UTL.GetSetting(ini, SECTION, "refineangle", 1d),
                    RefineCurvature = UTL.GetSetting(ini, SECTION, "refinecurvature", 0.05)
                }
            };
            // Main's turning flags and Source are filled in later by Prepare. The density decides
            // how many wireframe cross sections IsoFractions finds on it.
            job.Main.Id = main.ObjectId;
            job.Main.Density = DensityOf(main);
            // The target's density is used both for the drawn target sections and, when averaging,
            // for the partner side's sections.
            job.TargetDensity = DensityOf(reference);
            // Changeable allowed only single-face breps, so Faces[0] is the face whose side is
            // being changed.
            job.Main.FaceReversed = changed.Faces[0].OrientationIsReversed;
            // A trimmed side is rebuilt as a trimmed face.
            if (!changed.IsSurface) job.Main.TrimmedFace = changed.Faces[0];

            // Prepare fails when a surface cannot be turned into NURBS or the target edge has no
            // trim. The command then returns Nothing without a message.
            if (!Prepare(job, changed.Faces[0], side, reference))
                return Result.Nothing;

            // The user's Average wish is kept in asked. Turning it off for a target with no
            // partner then does not overwrite the preference saved afterwards.
            bool asked = job.Choice.Average;
            // Other is set only for a whole side of an untrimmed single-surface target, so Average
            // cannot work for any other target.
            if (job.Other is null)
                job.Choice.Average = false;

            Result result;
            NurbsSurface mainCurrent = null, otherCurrent = null;
            // ShowCurvature comes from the ini file before the editor is loaded and is saved back
            // from the editor after the run.
            var editor = new MatchEditor
            {
                ShowCurvature = UTL.GetSetting(ini, SECTION, "curvature", true)
            };
            try
            {
                // Keep the handles away from both participants' colors.
                editor.AvoidColors(new[] { DrawColor(doc, main), DrawColor(doc, reference) });
                // The first load does not keep handles. It builds the solvers from the saved
                // choice before the dialog or a scripted option can change it.
                Load(job, editor);

                // In a script the choice is cloned, so options change a copy. The callback applies
                // that copy to the job and reloads the editor.
                if (mode == RunMode.Scripted)
                {
                    var scriptedChoice = job.Choice.Clone();
                    result = editor.RunScripted(
                        doc, scriptedChoice,
                        "PreserveOppositeEdge", true,
                        job.Other is not null,
                        () =>
                        {
                            // Apply returns whether the target stayed the same, and that decides
                            // whether Load keeps the current handles.
                            bool edge = Apply(job, scriptedChoice);
                            // Apply may have switched Average off on the job's copy. The value is
                            // written back so that the scripted options show the value in force.
                            scriptedChoice.Average = job.Choice.Average;
                            Load(job, editor, edge);
                        },
                        L.STR("Adjust"), L.STR("Drag handle"));
                }
                else
                {
                    // Interactive shows the dialog and runs the editor until it returns a result.
                    result = Interactive(doc, job, editor);
                }

                if (result == Result.Success)
                {
                    // The shapes are read only after success. A shape that is not a NurbsSurface
                    // leaves mainCurrent null, which is reported as Failed below.
                    mainCurrent = editor.Current as NurbsSurface;
                    otherCurrent = editor.PartnerCurrent as NurbsSurface;
                }

                // Remember the choices for the next time.
                var saved = job.Choice;
                // The choices are saved whatever the result, so the next run starts from them.
                UTL.SaveSetting(ini, SECTION, "continuity", saved.Level);
                UTL.SaveSetting(ini, SECTION, "preserve", saved.Keep);
                // With no partner side, asked holds the user's own wish; with a partner, the
                // choice in force is saved.
                UTL.SaveSetting(ini, SECTION, "average", job.Other is null ? asked : saved.Average);
                UTL.SaveSetting(ini, SECTION, "iso", saved.IsoMode);
                UTL.SaveSetting(ini, SECTION, "refine", saved.Refine);
                UTL.SaveSetting(ini, SECTION, "refinedistance", saved.RefineDistance);
                UTL.SaveSetting(ini, SECTION, "refineangle", saved.RefineAngle);
                UTL.SaveSetting(ini, SECTION, "refinecurvature", saved.RefineCurvature);
                UTL.SaveSetting(ini, SECTION, "curvature", editor.ShowCurvature);
            }
            finally
            {
                // The editor is disposed in every case before the document is changed below.
                editor.Dispose();
            }

            doc.Views.Redraw();

            // Cancel or failure from the editor returns here with the document unchanged.
            if (result != Result.Success)
                return result;

            if (mainCurrent is null)
            {
                RhinoApp.WriteLine(L.STR("Failed"));
                return Result.Failure;
            }

            // The main side is replaced first. If the partner replacement then fails, the main
            // side stays replaced and the command reports Failure.
            if (!Replace(doc, job.Main, mainCurrent))
                return Result.Failure;

            if (job.Choice.Average && otherCurrent is not null && !Replace(doc, job.Other, otherCurrent))
                return Result.Failure;

            // Setup raises the degree across the edge to at least the level. At exactly degree 3,
            // the inner knots in that direction carry only C2, which the message explains.
            if (job.Choice.Level == 3 && job.Main.Work.Degree(1) == 3)
                RhinoApp.WriteLine(L.STR("Cubic"));

            // Only a fit that is not exact is reported, and only when one measure is above a tiny
            // floor, so round-off alone prints nothing.
            if (!job.Exact && (job.FitDistance > 1e-9 || job.FitAngle > 1e-7 || job.FitCurvature > 1e-6))
                RhinoApp.WriteLine(L.STR("Approximate",
                    job.FitDistance.ToString("0.######"),
                    job.FitAngle.ToString("0.###"),
                    job.FitCurvature.ToString("0.###")));

            doc.Views.Redraw();
            return Result.Success;
        }


        /// <summary>Takes over the dialog's choice; true when the target stays the same.</summary>
        bool Apply(Job job, MatchChoice choice)
        {
            // before keeps the old choice object, so that SameTarget can compare the new choice
            // with it after the job takes the clone.
            var before = job.Choice;
            job.Choice = choice.Clone();
            // The dialog may still ask for Average. Without a partner side it is turned off on the
            // job's copy, and the user is told why.
            if (job.Choice.Average && job.Other is null)
            {
                RhinoApp.WriteLine(L.STR("Average needs untrimmed"));
                job.Choice.Average = false;
            }
            return job.Choice.SameTarget(before);
        }


        /// <summary>Rebuilds one side from its final shape and replaces the object.</summary>
        bool Replace(RhinoDoc doc, Side side, NurbsSurface made)
        {
            // Restore undoes the turning done by ToStart and FlipU, then Dress builds a brep. A
            // null brep from either path prints Failed and leaves the object as it was.
            var brep = Dress(side, Restore(side, made), doc.ModelAbsoluteTolerance);
            if (brep is null)
            {
                RhinoApp.WriteLine(L.STR("Failed"));
                return false;
            }
            // The object keeps its id; only its geometry is swapped for the new brep.
            return doc.Objects.Replace(side.Id, brep);
        }


        // A trimmed side stays trimmed with its orientation.
        static Brep Dress(Side side, NurbsSurface back, double tolerance)
        {
            Brep brep;
            if (side.TrimmedFace is not null)
            {
                // The old face's trims are put on the new surface. This is why Restore set the new
                // surface to the face's own domain.
                brep = Brep.CreateTrimmedSurface(side.TrimmedFace, back, tolerance);
                if (brep is null) return null;
                // The old face's orientation is copied, so the normals point the same way as
                // before.
                brep.Faces[0].OrientationIsReversed = side.FaceReversed;
            }
            else
            {
                brep = Brep.CreateFromSurface(back);
                // A reversed untrimmed face is flipped back, so the new surface keeps the
                // direction the user saw.
                if (brep is not null && side.FaceReversed)
                    brep.Flip();
            }
            return brep;
        }


        /// <summary>The object's wireframe density.</summary>
        static int DensityOf(ObjRef objRef) => objRef?.Object()?.Attributes.WireDensity ?? 1;


        /// <summary>The object drawing color, for keeping matching lines distinct from handles.</summary>
        static Color DrawColor(RhinoDoc doc, ObjRef objRef)
        {
            // An object that cannot be resolved gives black, so AvoidColors still receives two
            // colors.
            var rhObject = objRef?.Object();
            return rhObject is null ? Color.Black : rhObject.Attributes.DrawColor(doc);
        }

        #endregion

        #region normalizing

        /// <summary>
        /// Picks a surface edge, one that may be changed if asked for.
        /// </summary>
        bool Pick(string s_prompt, bool b_changeable, out ObjRef objRef)
        {
            // The prompt repeats after an edge that cannot be changed, until an edge is accepted
            // or the user cancels.
            while (true)
            {
                objRef = null;

                var gx = new GetObject();
                gx.SetCommandPrompt(s_prompt);
                // EdgeFilter limits picks to brep edges. When a changeable edge is wanted, the
                // custom filter also refuses edges that Changeable rejects.
                gx.GeometryFilter = ObjectType.EdgeFilter;
                if (b_changeable)
                    gx.SetCustomGeometryFilter(Changeable);
                // With preselection disabled, an object selected before the command cannot stand
                // in for the edge.
                gx.DisablePreSelect();

                if (gx.Get() != GetResult.Object)
                    return false;

                objRef = gx.Object(0);
                // A target pick is accepted as it is, since any edge may be a target.
                if (!b_changeable)
                    return true;

                // The edge is checked again here, because the custom filter lets through
                // components other than trims and edges.
                var brep = objRef.Brep();
                var brepEdge = objRef.Edge();
                if (brep is not null && brepEdge is not null
                    && Changeable(brep.Edges[brepEdge.EdgeIndex]))
                    return true;

                // The edge cannot be changed, so the message is printed and the loop asks again.
                RhinoApp.WriteLine(L.STR("Need untrimmed"));
            }
        }


        /// <summary>
        /// The custom geometry filter for a surface edge that may be changed.
        /// </summary>
        static bool Changeable(RhinoObject rhinoObject, GeometryBase geometry, ComponentIndex component)
        {
            // A call without an object is refused.
            if (rhinoObject is null)
                return false;

            // Components other than trims and edges pass here; Pick checks the chosen edge again
            // after Get returns.
            if (component.ComponentIndexType != ComponentIndexType.BrepTrim
                && component.ComponentIndexType != ComponentIndexType.BrepEdge)
                return true;

            // The brep is read from the object through its id rather than from the geometry
            // argument.
            var objRef = new ObjRef(rhinoObject.Document, rhinoObject.Id);
            var brep = objRef.Brep();
            if (brep is null)
                return false;

            // A trim index is turned into its edge's index. An out-of-range index, or a trim with
            // no edge, gives -1 and fails the range check below.
            int n_edge = -1;
            if (component.ComponentIndexType == ComponentIndexType.BrepEdge)
                n_edge = component.Index;
            else if (component.Index >= 0 && component.Index < brep.Trims.Count)
                n_edge = brep.Trims[component.Index].Edge?.EdgeIndex ?? -1;

            return n_edge >= 0 && n_edge < brep.Edges.Count
                && Changeable(brep.Edges[n_edge]);
        }


        /// <summary>An edge that may be changed.</summary>
        static bool Changeable(BrepEdge edge)
        {
            var brep = edge?.Brep;
            // Only a single-face brep with a naked edge qualifies. An edge shared by two faces has
            // two trims and is refused.
            if (brep is null || brep.Faces.Count != 1 || edge.TrimCount != 1)
                return false;

            // The edge's one trim must then cover a whole side of the face's parameter rectangle.
            return WholeSide(brep.Trims[edge.TrimIndices()[0]]);
        }


        /// <summary>The trim runs the whole domain along its side.</summary>
        static bool WholeSide(BrepTrim trim)
        {
            // IsoStatus tells which side of the parameter rectangle the trim lies on. Trims that
            // are not on a side are refused.
            var side = trim.IsoStatus;
            if (!IsSide(side))
                return false;

            // East and West lie at constant u and run along v (index 1); North and South run along
            // u (index 0).
            int i_along = side is IsoStatus.East or IsoStatus.West ? 1 : 0;
            var uv = (Surface)trim.Face;
            var domain = uv.Domain(i_along);
            var start = trim.PointAtStart;
            var end = trim.PointAtEnd;
            double a = i_along == 0 ? start.X : start.Y;
            double b = i_along == 0 ? end.X : end.Y;
            // The gap is 1e-6 of the domain length, so trim ends that differ from the corners only
            // by round-off still count. Example: a domain of [0, 10] accepts ends within 1e-5 of 0
            // and of 10, in either order, since the minimum and maximum are taken.
            double f_gap = 1e-6 * domain.Length;
            return Math.Abs(Math.Min(a, b) - domain.Min) <= f_gap
                && Math.Abs(Math.Max(a, b) - domain.Max) <= f_gap;
        }


        /// <summary>
        /// The side of the surface the edge lies on.
        /// </summary>
        static IsoStatus SideOf(Brep brep, BrepEdge edge)
        {
            // Only the first trim is read; Changeable has made sure that a changed edge has
            // exactly one.
            int[] i_trims = edge.TrimIndices();
            return i_trims is not null && i_trims.Length > 0
                ? brep.Trims[i_trims[0]].IsoStatus
                : IsoStatus.None;
        }


        /// <summary>Whether the status is one of the four surface sides.</summary>
        static bool IsSide(IsoStatus side)
            => side is IsoStatus.North or IsoStatus.South
                      or IsoStatus.East or IsoStatus.West;


        /// <summary>
        /// Turns a surface so that the side's edge runs along u at the start of v.
        /// </summary>
        static NurbsSurface ToStart(NurbsSurface surface, IsoStatus side, Side into)
        {
            // East and West edges lie at constant u. Swapping u and v makes them run along u, with
            // West at the start of v and East at the end.
            into.Transposed = side is IsoStatus.East or IsoStatus.West;
            // North (v max) and, after transposing, East lie at the end of v; reversing v brings
            // them to the start. South and West are already there.
            into.ReversedV = side is IsoStatus.East or IsoStatus.North;

            if (into.Transposed)
                surface = Transposed(surface);
            if (into.ReversedV)
                surface = Reversed(surface, 1);
            // The flags stay in into, so Restore can undo them in reverse order.
            return surface;
        }


        /// <summary>Normalizes the surface to change and reads the target.</summary>
        bool Prepare(Job job, BrepFace face, IsoStatus side, ObjRef refTarget)
        {
            // The underlying surface is used untrimmed. For a trimmed side, Dress puts the trims
            // back later.
            var surface = face.UnderlyingSurface().ToNurbsSurface();
            if (surface is null)
                return false;
            // From here on, Source's edge to change runs along u at the minimum of v.
            job.Main.Source = ToStart(surface, side, job.Main);
            surface = job.Main.Source;

            var refBrep = refTarget.Brep();
            var refEdge = refTarget.Edge();
            if (refBrep is null || refEdge is null)
                return false;

            // Only the first trim of the target edge is used. On an edge shared by two faces, the
            // target is that trim's face.
            int[] i_trims = refEdge.TrimIndices();
            if (i_trims is null || i_trims.Length == 0)
                return false;
            var refTrim = refBrep.Trims[i_trims[0]];
            var refSide = refTrim.IsoStatus;
            // Only the target face's underlying surface is wanted.
            var target = refTrim.Face.UnderlyingSurface().ToNurbsSurface();
            if (target is null)
                return false;

            job.TargetSurface = target;
            // The trim stays in the target surface's (u,v), while the 3D edge curve and its length
            // serve TargetIsos and the fit limits.
            job.TargetTrim = refTrim.DuplicateCurve();
            job.TargetFace = refTrim.Face;
            job.TargetEdge = refEdge.DuplicateCurve();
            job.EdgeLength = refEdge.GetLength();

            // Whether the target trim runs the other way than this side's edge.
            double v0 = surface.Domain(1).Min;
            // sa and sb are the changed edge's two ends in space. ua and ub are the target trim's
            // ends mapped onto the target surface.
            var sa = surface.PointAt(surface.Domain(0).Min, v0);
            var sb = surface.PointAt(surface.Domain(0).Max, v0);
            var ta = job.TargetTrim.PointAtStart;
            var tb = job.TargetTrim.PointAtEnd;
            var ua = target.PointAt(ta.X, ta.Y);
            var ub = target.PointAt(tb.X, tb.Y);
            // The target counts as reversed when pairing the ends crosswise gives the smaller sum.
            // Example: sa (0,0,0), sb (10,0,0), ua (10,0,0), ub (0,0,0) give a crossed sum of 0
            // against a straight sum of 20, so reversed is true.
            bool reversed = sa.DistanceTo(ub) + sb.DistanceTo(ua)
                          < sa.DistanceTo(ua) + sb.DistanceTo(ub);

            // TrimAt turns a fraction of the changed edge into a trim parameter at the matching
            // arc length, even when the two edges are parameterized differently.
            job.TrimAt = ArcLengthMap(surface, job.TargetTrim, target, reversed);

            // With no side target, Target stays null. EdgeOf then builds the jet from the trim and
            // the target surface, and Other stays null, so Average is unavailable.
            if (!IsSide(refSide))
                return true;            // the target edge is not a surface side

            var whole = target;
            // South and North run along u, East and West along v.
            int i_along = refSide is IsoStatus.South or IsoStatus.North ? 0 : 1;
            double a = i_along == 0 ? ta.X : ta.Y;
            double b = i_along == 0 ? tb.X : tb.Y;
            // span is the part of that parameter the trim covers, whichever way the trim runs.
            var span = new Interval(Math.Min(a, b), Math.Max(a, b));

            // A target edge that covers only part of its side is cut out of the surface.
            var wholeDomain = whole.Domain(i_along);
            double f_epsilon = 1e-9 * wholeDomain.Length;
            // A span shorter than epsilon is not treated as partial, and a side covered to within
            // 1e-9 of its domain counts as whole.
            bool spoiled = span.Length > f_epsilon
                           && (span.Min > wholeDomain.Min + f_epsilon || span.Max < wholeDomain.Max - f_epsilon);

            if (spoiled)
            {
                var domainU = i_along == 0 ? span : whole.Domain(0);
                var domainV = i_along == 1 ? span : whole.Domain(1);
                // The cut keeps only the covered part, so a whole side of the cut surface
                // coincides with the target edge. A failed cut keeps the full surface.
                var trimmedSpan = ((Surface)whole).Trim(domainU, domainV);
                if (trimmedSpan is not null)
                    whole = trimmedSpan.ToNurbsSurface();
            }

            // Unlike ToStart, West and South are reversed here. This puts the target edge at the
            // end of v, so the target's v runs up to the edge while the changed surface's v leaves
            // it from the start.
            if (refSide is IsoStatus.East or IsoStatus.West)
                whole = Transposed(whole);
            if (refSide is IsoStatus.West or IsoStatus.South)
                whole = Reversed(whole, 1);

            // Both edges run the same way: the target's start lies nearer this side's start.
            double v_length = whole.Domain(1).Max;
            // wa and wb are the ends of the turned target's edge at the end of v.
            var wa = whole.PointAt(whole.Domain(0).Min, v_length);
            var wb = whole.PointAt(whole.Domain(0).Max, v_length);
            // This is the same crosswise test as before, on the turned copy. Reversing u puts its
            // edge start next to sa.
            if (sa.DistanceTo(wb) + sb.DistanceTo(wa) < sa.DistanceTo(wa) + sb.DistanceTo(wb))
                whole = Reversed(whole, 0);

            // With u on [0, 1], a target parameter equals the edge fraction used by the fit.
            // Contain can then compare its knots with the work surface, which Setup also puts on
            // [0, 1].
            whole.SetDomain(0, new Interval(0, 1));
            job.Target = whole;

            // Only a whole, untrimmed, single-surface side that needed no cutting can be changed
            // too, so only then is the target set up as the partner for Average.
            if (refBrep.Faces.Count == 1 && refBrep.IsSurface && !spoiled)
            {
                var other = new Side
                {
                    Id = refTarget.ObjectId,
                    FaceReversed = refTrim.Face.OrientationIsReversed,
                    Density = job.TargetDensity
                };
                // The partner is a copy of the untrimmed target, turned like the changed surface
                // so that its edge is at the start of v.
                var partner = ToStart((NurbsSurface)target.Duplicate(), refSide, other);

                double q = partner.Domain(1).Min;
                var pa = partner.PointAt(partner.Domain(0).Min, q);
                var pb = partner.PointAt(partner.Domain(0).Max, q);
                // When crosswise pairs of ends lie closer, the partner's u is reversed, so both
                // edges start at the same end.
                other.FlipU = sb.DistanceTo(pa) + sa.DistanceTo(pb) < sb.DistanceTo(pb) + sa.DistanceTo(pa);
                if (other.FlipU)
                    partner = Reversed(partner, 0);
                other.Source = partner;
                job.Other = other;
            }

            return true;
        }


        /// <summary>The target side's jet along the edge: position, d/dv, d²/dv², d³/dv³.</summary>
        Func<double, Vector3d[]> EdgeOf(Job job, out bool b_exact)
        {
            // A whole non-rational target side is evaluated directly.
            int isoMode = job.Choice.IsoMode;
            // job.Target is set only when the target edge is a side. Its edge then lies at the end
            // of v, with u on [0, 1].
            var target = job.Target;
            // The exact path needs a side target that is not rational and a mode that uses the
            // target's own direction.
            if (target is { IsRational: false } && isoMode is ISO_AUTO or ISO_TARGET)
            {
                b_exact = true;
                // With the target's u on [0, 1], f is itself the target parameter. Evaluate orders
                // the derivatives Su, Sv, Suu, Suv, Svv, Suuu, Suuv, Suvv, Svvv, so indices 1, 4
                // and 8 are the pure v derivatives at the edge.
                double v_edge = target.Domain(1).Max;
                return f => {
                    target.Evaluate(f, v_edge, 3, out var p, out var d);
                    return new[] { new Vector3d(p), d[1], d[4], d[8] };
                };
            }

            b_exact = false;
            // Auto falls back to the target's iso direction when there is a side target (here a
            // rational one), and to the perpendicular when the edge is not a side.
            isoMode = isoMode == ISO_AUTO ? (target is not null ? ISO_TARGET : ISO_PERPENDICULAR) : isoMode;
            var surface = job.TargetSurface;
            var along = job.Main.Source;
            var trim = job.TargetTrim;
            var trimAt = job.TrimAt;
            var suAlong = along.Domain(0);
            double v0 = along.Domain(1).Min;
            int mode = isoMode;
            // AcrossV is worked out once here, not on every call of the returned function.
            bool acrossV = AcrossV(trim);
            return f => {
                // f is a fraction of the changed edge; trimAt maps it to the trim parameter at the
                // matching arc length.
                double u = trimAt(f);
                var p = trim.PointAt(u);
                // The trim tangent is a (u,v) vector. Across uses it to set the sign and, in
                // perpendicular mode, the direction.
                var tangent = trim.TangentAt(u);

                // jet has the same order as on the exact path, with index 0 Su and index 1 Sv.
                surface.Evaluate(p.X, p.Y, 3, out var position, out var jet);

                // The direction across the edge, in the target's (u,v).
                var across = Across(mode, acrossV, tangent, jet,
                    () => CrossAt(along, suAlong.ParameterAt(f), v0));

                // The derivatives along that direction.
                double a = across.X;
                double b = across.Y;

                // Along a fixed (u,v) direction (a, b), the derivatives expand by the binomial
                // rule. The second is a²Suu + 2abSuv + b²Svv, and the third uses the coefficients
                // 1, 3, 3, 1 on Suuu to Svvv.
                return new[]
                {
                    new Vector3d(position),
                    a * jet[0] + b * jet[1],
                    a * a * jet[2] + 2 * a * b * jet[3] + b * b * jet[4],
                    a * a * a * jet[5] + 3 * a * a * b * jet[6] + 3 * a * b * b * jet[7] + b * b * b * jet[8],
                };
            };
        }


        /// <summary>Whether a trim moves more in u than in v.</summary>
        static bool AcrossV(Curve uv)
        {
            // The absolute tangent components are summed over 33 evenly spaced trim parameters.
            // TangentAt gives unit tangents, so each sample counts equally.
            double moveU = 0;
            double moveV = 0;
            const int samples = 32;
            for (int i_sample = 0; i_sample <= samples; i_sample++)
            {
                var tangent = uv.TangentAt(uv.Domain.ParameterAt(i_sample / (double)samples));
                moveU += Math.Abs(tangent.X);
                moveV += Math.Abs(tangent.Y);
            }
            // A tie counts as moving in u, so a diagonal trim takes v as its direction across the
            // edge.
            return moveU >= moveV;
        }


        /// <summary>The target face's cross sections that touch its edge.</summary>
        static List<Curve> TargetIsos(Job job)
        {
            // An empty list means nothing is drawn for the target.
            var sections = new List<Curve>();
            var face = job.TargetFace;
            var edge = job.TargetEdge;
            if (face is null || edge is null)
                return sections;

            bool acrossV = AcrossV(job.TargetTrim);
            // The iso parameters are taken in the direction the trim moves, and the sections vary
            // in the other direction.
            int n_along = acrossV ? 0 : 1;
            // A section counts as touching when one of its ends lies within a thousandth of the
            // edge length, with a small floor for very short edges.
            double f_touch = Math.Max(1e-3 * job.EdgeLength, 2.3283064365386963e-9);

            // The wireframe of a copy of the target face gives the parameters at the target's own
            // density, so the drawn sections follow its displayed isocurves.
            foreach (double f_iso in IsoParameters(face.DuplicateFace(false), face, n_along, job.TargetDensity))
            {
                // Trim-aware isocurves are split by the face's trims, and only the pieces that end
                // on the edge are kept.
                var curves = face.TrimAwareIsoCurve(acrossV ? 1 : 0, f_iso);
                if (curves is null)
                    continue;

                foreach (var curve in curves)
                {
                    if (Touches(edge, curve.PointAtStart, f_touch) || Touches(edge, curve.PointAtEnd, f_touch))
                        sections.Add(curve);
                }
            }
            return sections;
        }


        /// <summary>
        /// True when the point lies within f_touch of its closest point on the edge. A failed
        /// closest-point search counts as not touching.
        /// </summary>
        static bool Touches(Curve edge, Point3d at, double f_touch)
        {
            return edge.ClosestPoint(at, out double u) && edge.PointAt(u).DistanceTo(at) <= f_touch;
        }


        /// <summary>The parameters of the wireframe's isocurves in one direction, ascending and distinct.</summary>
        static List<double> IsoParameters(Brep brep, Surface uv, int n_direction, int n_density)
        {
            var fractions = new List<double>();
            // A null brep or a null wireframe gives an empty list.
            var wire = brep?.GetWireframe(n_density);
            if (wire is null)
                return fractions;

            var domain = uv.Domain(n_direction);
            // A curve whose parameter varies by more than 1e-7 of the domain length across its
            // samples is not an isocurve in this direction and is skipped.
            double f_epsilon = 1e-7 * domain.Length;
            foreach (var curve in wire)
            {
                var values = new List<double>();
                // The curve is sampled at 10, 50 and 90 percent of its length; an isocurve at
                // constant u gives three equal u values.
                foreach (double f_along in new[] { 0.1, 0.5, 0.9 })
                {
                    // A failed projection stops the sampling. The curve then has fewer than three
                    // values and is skipped.
                    if (!uv.ClosestPoint(curve.PointAtNormalizedLength(f_along), out double u, out double v))
                        break;
                    values.Add(n_direction == 0 ? u : v);
                }
                if (values.Count < 3 || values.Max() - values.Min() > f_epsilon)
                    continue;
                fractions.Add(values.Average());
            }

            fractions.Sort();
            var ascending = new List<double>();
            foreach (double f_value in fractions)
            {
                // A sorted value within epsilon of the last one kept is dropped, so an isocurve
                // listed twice counts once.
                if (ascending.Count == 0 || f_value - ascending[^1] > f_epsilon)
                    ascending.Add(f_value);
            }

            if (ascending.Count <= MAX_ISOS)
                return ascending;

            // Too many isocurves, so keep a spread over the range.
            var selected = new List<double>();
            // Thinning takes evenly spaced indices and keeps both ends. Example: 81 values with
            // MAX_ISOS 40 give indices round(i·80/39): 0, 2, 4, 6, 8, 10, 12, 14, 16, 18, 21, and
            // so on up to 80.
            for (int i_step = 0; i_step < MAX_ISOS; i_step++)
                selected.Add(ascending[(int)Math.Round(i_step * (ascending.Count - 1) / (double)(MAX_ISOS - 1))]);
            return selected;
        }


        /// <summary>
        /// Gives a side's constant-u isocurve positions as fractions 0..1 of its u domain. The
        /// section callbacks in Load turn them back into parameters on each dragged shape.
        /// </summary>
        static double[] IsoFractions(Side side)
        {
            var domain = side.Source.Domain(0);
            var fractions = new List<double>();
            // Source is turned so that u runs along the edge, which makes its constant-u isocurves
            // the cross sections.
            foreach (double f_value in IsoParameters(Brep.CreateFromSurface(side.Source), side.Source, 0, side.Density))
                fractions.Add(domain.NormalizedParameterAt(f_value));
            return fractions.ToArray();
        }


        /// <summary>
        /// A direction across the edge in the surface's (u,v), of unit length in space and
        /// on the side of the tangent's perpendicular.
        /// </summary>
        static Vector2d Across(int n_mode, bool b_acrossV, Vector3d tangent, Vector3d[] d,
                               Func<Vector3d> original)
        {
            // The tangent's perpendicular in (u,v), which fixes the sign of the result.
            var perpendicular = new Vector2d(tangent.Y, -tangent.X);

            // dd is Su and du is Sv. E, F and G form the first fundamental form, the metric that
            // turns (u,v) directions into spatial lengths and angles.
            var dd = d[0];
            var du = d[1];
            double E = dd * dd;
            double F = dd * du;
            double G = du * du;

            Vector2d result;
            // The target mode uses a unit step in the target's own parameter across the edge; the
            // spatial scaling below applies only to the other modes.
            if (n_mode == ISO_TARGET)
            {
                // The target surface's own iso direction across the edge.
                result = b_acrossV ? new Vector2d(0, 1) : new Vector2d(1, 0);
            }
            else
            {
                Vector3d perp;
                if (n_mode == ISO_PRESERVE)
                {
                    // The changed surface's own direction across the edge, projected
                    // onto the target's tangent plane.
                    var normal = Vector3d.CrossProduct(dd, du);
                    // The normal is unit length, so ds·n·n removes exactly the normal part of ds.
                    normal.Unitize();
                    // original is called only in this mode, so the changed surface is evaluated
                    // only when needed.
                    var ds = original();
                    perp = ds - ds * normal * normal;
                }
                else
                {
                    perp = Vector3d.Zero;
                }

                // A vanishing projection, as when the changed surface's direction across the edge
                // is normal to the target, falls back to the perpendicular. The threshold scales
                // with the size of the target's derivatives.
                if (n_mode == ISO_PERPENDICULAR
                    || perp.Length < 1e-9 * (dd.Length + du.Length))
                {
                    // Perpendicular to the edge in the surface's metric.
                    double e = E * tangent.X + F * tangent.Y;
                    // e and f are the metric applied to the trim tangent, that is, I·t.
                    double f = F * tangent.X + G * tangent.Y;
                    // (-f, e) is orthogonal to the tangent in the metric: its product with I·t is
                    // -f·e + e·f = 0.
                    result = new Vector2d(-f, e);
                }
                else
                {
                    // The (u,v) direction whose image is the projected direction.
                    double a = dd * perp;
                    // a and b are the dot products of Su and Sv with perp. Solving I·w = (a, b)
                    // gives the (u,v) step whose image w.X·Su + w.Y·Sv is perp within the tangent
                    // plane.
                    double b = du * perp;
                    double det = E * G - F * F;
                    // A singular metric, at a degenerate point of the surface, falls back to the
                    // plain (u,v) perpendicular.
                    result = Math.Abs(det) > 1e-300
                        ? new Vector2d((G * a - F * b) / det, (E * b - F * a) / det)
                        : perpendicular;
                }

                // Dividing by the length of the image makes the first derivative along the result
                // a unit vector in space.
                double f_length = (result.X * dd + result.Y * du).Length;
                if (f_length > 0)
                    result /= f_length;
            }

            // The sign is fixed against the trim tangent turned a quarter turn clockwise, so every
            // mode points to the same side of the trim.
            if (result.X * perpendicular.X + result.Y * perpendicular.Y < 0)
                result = -result;

            return result;
        }


        /// <summary>The two sides' edges averaged in one shared edge parameter f.</summary>
        static Func<double, Vector3d[]> AverageEdge(Job job, bool b_other)
        {
            // Both sources have their edge at the minimum of v and run the same way after FlipU.
            // The same parameter fraction f is used on both, with no arc-length mapping.
            var main = job.Main.Source;
            var other = job.Other.Source;
            return f =>
            {
                var a = JetInto(main, f);
                var b = JetInto(other, f);

                // The other side's in-surface direction is opposite to this one's at the shared edge.
                var ob = new[] { -b[1], b[2], -b[3] };

                // The averaged jet comes back in this side's direction. The position is the
                // midpoint of the two edge points.
                var average = EndMatch.AverageJet(new[] { a[1], a[2], a[3] }, ob);
                var position = 0.5 * (a[0] + b[0]);
                // For the partner, the odd orders are negated again, so its jet points into its
                // own surface.
                return b_other
                    ? new[] { position, -average[0], average[1], -average[2] }
                    : new[] { position, average[0], average[1], average[2] };
            };
        }


        /// <summary>A surface's jet across its edge at the start of v.</summary>
        static Vector3d[] JetInto(NurbsSurface surface, double f)
        {
            var domain = surface.Domain(0);
            var v_edge = surface.Domain(1).Min;
            // f is a fraction of the u domain. Indices 1, 4 and 8 of Evaluate's derivatives are
            // Sv, Svv and Svvv at the edge.
            surface.Evaluate(domain.ParameterAt(f), v_edge, 3, out var position, out var jet);

            var inPatch = EndMatch.ArcJet(jet[1], jet[4], jet[8]);
            return new[] { new Vector3d(position), inPatch[0], inPatch[1], inPatch[2] };
        }


        /// <summary>
        /// Maps a fraction of the source edge to the target trim's parameter,
        /// proportional to their arc lengths.
        /// </summary>
        static Func<double, double> ArcLengthMap(NurbsSurface source, Curve uv, NurbsSurface surface, bool b_flip)
        {
            // There are 1001 samples at equal fractions. Chords between neighbouring samples
            // approximate the arc length of the changed edge (ls) and of the trim's image on the
            // target (lt).
            const int sample = 1000;
            var su = source.Domain(0);
            double v0 = source.Domain(1).Min;
            var fs = new double[sample + 1];
            var ls = new double[sample + 1];
            var ts = new double[sample + 1];
            var lt = new double[sample + 1];
            var move = Point3d.Unset;
            var moveT = Point3d.Unset;
            for (int i = 0; i <= sample; i++)
            {
                double f = i / (double)sample;
                fs[i] = f;
                var p = source.PointAt(su.ParameterAt(f), v0);
                // The trim is sampled at equal fractions of its own domain, so ts rises in
                // parameter while lt rises in length.
                ts[i] = uv.Domain.ParameterAt(f);
                var uvp = uv.PointAt(ts[i]);
                var pt = surface.PointAt(uvp.X, uvp.Y);
                if (i > 0)
                {
                    // The lengths accumulate, and ls[0] and lt[0] stay 0.
                    ls[i] = ls[i - 1] + p.DistanceTo(move);
                    lt[i] = lt[i - 1] + pt.DistanceTo(moveT);
                }
                move = p;
                moveT = pt;
            }

            double length = ls[sample];
            double lengthT = lt[sample];
            return f =>
            {
                // Arc length fraction, counted from the other end if the target runs the other way.
                double rank = length > 0 ? Lookup(fs, ls, f) / length : f;
                if (b_flip) rank = 1 - rank;

                // A target whose image has zero length is mapped by parameter fraction instead.
                // Example: a source length of 10 with f at 4 units gives rank 0.4, or 0.6 when
                // flipped; a target length of 20 then gives the trim parameter 12 units along.
                if (lengthT <= 0)
                    return uv.Domain.ParameterAt(rank);
                return Lookup(lt, ts, rank * lengthT);
            };
        }


        /// <summary>
        /// Interpolates ys piecewise linearly over ascending xs and clamps to the end values
        /// outside their range. Example: xs {0, 1, 3}, ys {0, 10, 20} and x = 2 give lo 1, hi 2 and
        /// 10 + 10·1/2 = 15.
        /// </summary>
        static double Lookup(double[] xs, double[] ys, double x)
        {
            int n = xs.Length - 1;
            if (x <= xs[0]) return ys[0];
            if (x >= xs[n]) return ys[n];

            int lo = 0, hi = n;
            // The binary search keeps xs[lo] < x <= xs[hi] until the two indices are neighbours.
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (xs[mid] < x) lo = mid; else hi = mid;
            }

            double e = xs[hi] - xs[lo];
            // Equal neighbouring xs, as along a stretch of zero length, return the lower y instead
            // of dividing by zero.
            return e <= 0 ? ys[lo] : ys[lo] + (ys[hi] - ys[lo]) * (x - xs[lo]) / e;
        }


        /// <summary>The first derivative of a surface in v.</summary>
        static Vector3d CrossAt(NurbsSurface surface, double u, double v)
        {
            // Derivatives up to order 1 are enough here; jet[1] is Sv.
            surface.Evaluate(u, v, 1, out _, out var jet);
            return jet[1];
        }


        /// <summary>A surface with its parameter roles swapped.</summary>
        static NurbsSurface Transposed(NurbsSurface surface)
            => ((Surface)surface).Transpose().ToNurbsSurface();


        /// <summary>A surface with one parameter direction reversed.</summary>
        static NurbsSurface Reversed(NurbsSurface surface, int n_direction)
            => ((Surface)surface).Reverse(n_direction).ToNurbsSurface();


        /// <summary>Turns the surface back to its own orientation and domain.</summary>
        static NurbsSurface Restore(Side side, NurbsSurface made)
        {
            // The editor's shape is duplicated, so the reversals and domain changes below leave it
            // untouched.
            var back = (NurbsSurface)made.Duplicate();
            // Setup put Work's u domain on [0, 1]; Source's u domain is put back before the
            // turning is undone.
            back.SetDomain(0, side.Source.Domain(0));

            // The turning is undone in reverse order of ToStart and FlipU: the u flip first, then
            // the v reversal, then the transpose.
            if (side.FlipU)
                back = Reversed(back, 0);
            if (side.ReversedV)
                back = Reversed(back, 1);
            if (side.Transposed)
                back = Transposed(back);

            if (side.TrimmedFace is not null)
            {
                // A trimmed face needs the surface on the face's own domain, so that its (u,v)
                // trims land in the same places.
                back.SetDomain(0, side.TrimmedFace.Domain(0));
                back.SetDomain(1, side.TrimmedFace.Domain(1));
            }
            return back;
        }

        #endregion

        #region dialog

        /// <summary>
        /// Shows MatchDialog with a copy of the choice. Its events drive reloads and redraws while
        /// editor.Run handles the dragging, and Finish runs whether Run returns or throws.
        /// </summary>
        Result Interactive(RhinoDoc doc, Job job, MatchEditor editor)
        {
            var dialog = new MatchDialog(true, job.Choice.Clone(), editor.ShowCurvature)
            {
                CanAverage = job.Other is not null
            };

            // Every change in the dialog applies the choice and rebuilds the solvers. Handles are
            // kept only when Apply reports the same target.
            dialog.Changed += (sender, e) =>
            {
                Load(job, editor, Apply(job, dialog.Choice));
                doc.Views.Redraw();
            };

            // Display changes redraw without the surfaces being rebuilt.
            dialog.Redraw += (sender, e) =>
            {
                editor.ShowCurvature = dialog.ShowCurvature;
                doc.Views.Redraw();
            };

            dialog.ResetHandles += (sender, e) =>
            {
                editor.ResetHandles();
                doc.Views.Redraw();
            };

            dialog.Show();
            doc.Views.Redraw();

            try
            {
                return editor.Run(doc, dialog, L.STR("Adjust"), L.STR("Drag handle"));
            }
            finally
            {
                dialog.Finish();
            }
        }


        /// <summary>
        /// Rebuilds the solvers for the dialog's choice and hands the editor the
        /// shapes and cross sections.
        /// </summary>
        void Load(Job job, MatchEditor editor, bool b_keepHandles = false)
        {
            // Handles are saved from the old solvers before these are replaced; on the first load
            // they stay null.
            var mainHandles = b_keepHandles ? editor.Solver?.Save() : null;
            var otherHandles = b_keepHandles ? editor.Partner?.Save() : null;
            // The values are reset because Setup keeps the worst values of both sides with
            // Math.Max.
            job.FitDistance = job.FitAngle = job.FitCurvature = 0;

            bool b_average = job.Choice.Average && job.Other is not null;
            Func<double, Vector3d[]> edge;
            if (b_average)
            {
                edge = AverageEdge(job, false);
                // Averaged edges are always fitted, never reproduced exactly.
                job.Exact = false;
            }
            else
            {
                edge = EdgeOf(job, out bool b_exact);
                job.Exact = b_exact;
            }

            // Target cross sections are drawn only when matching the target; averaged edges have
            // none.
            job.TargetSections = b_average ? new List<Curve>() : TargetIsos(job);

            // Target is passed only on the exact path, so that Setup contains the target's knots
            // and skips refinement.
            var mainSolver = Setup(job, job.Main, edge, job.Exact ? job.Target : null);
            // The partner gets the same averaged edge in its own direction, and never an exact
            // target.
            var otherSolver = b_average ? Setup(job, job.Other, AverageEdge(job, true), null) : null;

            // Handles are restored only into a solver that was built, since Setup returns null on
            // a rational surface, too few rows or rejected input.
            if (mainHandles is not null)
                mainSolver?.Restore(mainHandles.Value);
            if (otherHandles is not null)
                otherSolver?.Restore(otherHandles.Value);

            // The shapes are the side's work surface with the solver's control points.
            var main = job.Main.Work;
            // Fill copies the solver's net into a duplicate of Work, so each call gives a new
            // surface.
            editor.Shape = s => Fill(main, s);

            var other = b_average ? job.Other.Work : null;
            editor.PartnerShape = b_average ? s => Fill(other, s) : null;

            // The source surfaces' own isocurve fractions.
            var fracsMain = IsoFractions(job.Main);
            var fracsOther = b_average ? IsoFractions(job.Other) : fracsMain;

            // For an untrimmed side, the sections are the shape's isocurves at fixed fractions; a
            // trimmed side replaces this below.
            editor.Sections = shape => Across((NurbsSurface)shape, fracsMain);
            editor.Skin = null;
            if (job.Main.TrimmedFace is not null)
            {
                double f_tolerance = job.Tolerance;
                // The last shape and its brep are cached. Comparing by identity means that asking
                // Skin and Sections for the same shape object builds the trimmed brep only once.
                NurbsSurface lastShape = null;
                Brep lastBrep = null;
                Func<NurbsSurface, Brep> dress = shape =>
                {
                    if (!ReferenceEquals(shape, lastShape))
                    {
                        lastShape = shape;
                        lastBrep = Dress(job.Main, Restore(job.Main, shape), f_tolerance);
                    }
                    return lastBrep;
                };
                editor.Skin = shape => dress((NurbsSurface)shape);
                editor.Sections = shape => TrimmedAcross(job.Main, dress((NurbsSurface)shape), fracsMain);
            }
            editor.PartnerSections = shape => Across((NurbsSurface)shape, fracsOther);
            // The middle control column is passed along with the solver, or 0 when there is no
            // solver.
            editor.Load(mainSolver, mainSolver is null ? 0 : mainSolver.Columns / 2,
                job.TargetSections, otherSolver);
        }


        /// <summary>The work surface with a calculated control net.</summary>
        static NurbsSurface Fill(NurbsSurface work, EndMatch s)
        {
            // Only the points present in the solver's Result are written; any others keep their
            // positions from Work.
            var surface = (NurbsSurface)work.Duplicate();
            for (int i_column = 0; i_column < s.Columns; i_column++)
                for (int i_row = 0; i_row < s.Result[i_column].Length; i_row++)
                    surface.Points.SetPoint(i_column, i_row, s.Result[i_column][i_row]);
            return surface;
        }


        // Trim-aware cross sections of a trimmed side at the source's isocurve fractions.
        static IEnumerable<Curve> TrimmedAcross(Side side, Brep brep, double[] v_fractions)
        {
            if (brep is null)
                yield break;
            var face = brep.Faces[0];
            // Each section holds fixed the face parameter that runs along the edge: v for a
            // transposed side, u otherwise. The fractions are mapped onto that face domain.
            int n_constant = side.Transposed ? 1 : 0;
            var domain = face.Domain(n_constant);
            foreach (double f in v_fractions)
            {
                var curves = face.TrimAwareIsoCurve(n_constant == 0 ? 1 : 0, domain.ParameterAt(f));
                if (curves is not null)
                    foreach (var c in curves)
                        yield return c;
            }
        }


        /// <summary>Cross sections across the edge at the source's isocurve fractions.</summary>
        static IEnumerable<Curve> Across(NurbsSurface surface, double[] v_fractions)
        {
            foreach (double f in v_fractions)
            {
                // Direction 1 at a fixed u gives the isocurve that varies in v, which crosses the
                // edge at the minimum of v.
                var iso = surface.IsoCurve(1, surface.Domain(0).ParameterAt(f));
                if (iso is not null)
                    yield return iso;
            }
        }


        /// <summary>
        /// Builds the solver for one side: the work surface with enough rows across
        /// the edge for the level, and the edge jet fitted over its columns.
        /// </summary>
        EndMatch Setup(Job job, Side side, Func<double, Vector3d[]> edge, NurbsSurface exact)
        {
            var choice = job.Choice;
            // The solver works on a copy, kept as Work so that Load and Match can read its shape
            // and degree later.
            var surface = (NurbsSurface)side.Source.Duplicate();
            side.Work = surface;

            // A rational surface with equal weights becomes a polynomial surface.
            if (!Polynomial(surface))
            {
                // Polynomial has already made a surface with equal weights non-rational. Unequal
                // weights stop this side with a message and no solver.
                RhinoApp.WriteLine(L.STR("Rational"));
                return null;
            }
            // The edge functions from EdgeOf, AverageEdge and TrimAt take fractions, and the fit
            // evaluates them at the work's u parameters, so u is put on [0, 1].
            surface.SetDomain(0, new Interval(0, 1));

            // On the exact path the work's u knots are made to contain the target's. Otherwise the
            // degree along the edge is only raised to the target's, when there is a target.
            if (exact is not null)
                Contain(surface, exact);
            else if (job.Target is not null && surface.Degree(0) < job.Target.Degree(0))
                surface.IncreaseDegreeU(job.Target.Degree(0));

            // The degree across the edge is raised to at least the level, so level 3 gives at
            // least degree 3.
            if (surface.Degree(1) < choice.Level)
                surface.IncreaseDegreeV(choice.Level);

            // RowsNeeded gives the control rows across the edge that the solver needs for this
            // level and Keep. Knots from Splits are inserted, and if the count is still short, no
            // solver is made.
            int n_rows = EndMatch.RowsNeeded(choice.Level, choice.Keep);

            // Rows are added across the edge by knot insertion.
            foreach (double f in EndMatch.Splits(KnotsOf(surface.KnotsV),
                                                 surface.Degree(1), surface.Points.CountV, n_rows))
                surface.KnotsV.InsertKnot(f);

            if (surface.Points.CountV < n_rows)
                return null;

            // Refinement runs only off the exact path, since an exact target already fits once its
            // knots are contained. EdgeLength has a tiny floor because Fit divides by it.
            var limits = new FitLimits
            {
                Refine = exact is null && choice.Refine,
                Distance = choice.RefineDistance,
                Angle = choice.RefineAngle,
                Curvature = choice.RefineCurvature,
                EdgeLength = Math.Max(job.EdgeLength, 1e-9)
            };
            var hermite = FitRefined(surface, edge, limits);
            // Taking the maximum with the job's values means that, with Average, the report shows
            // the worse of the two sides.
            job.FitDistance = Math.Max(job.FitDistance, limits.WorstDistance);
            job.FitAngle = Math.Max(job.FitAngle, limits.WorstAngle);
            job.FitCurvature = Math.Max(job.FitCurvature, limits.WorstCurvature);

            int columns = surface.Points.CountU;
            int rows = surface.Points.CountV;
            // after holds the net by columns along the edge, each column listing its rows away
            // from the edge.
            var after = new Point3d[columns][];
            for (int column = 0; column < columns; column++)
            {
                after[column] = new Point3d[rows];
                for (int row = 0; row < rows; row++)
                    after[column][row] = surface.Points.GetControlPoint(column, row).Location;
            }

            try
            {
                // The EndMatch constructor may reject its inputs with ArgumentException. That
                // becomes a null solver, like the other failures here.
                return new EndMatch(after, KnotsOf(surface.KnotsV), surface.Degree(1),
                                    hermite, choice.Level, choice.Keep);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }


        /// <summary>
        /// Makes the match's own knot vector along the edge contain the target surface's,
        /// so that every target knot is also a matching knot.
        /// </summary>
        static void Contain(NurbsSurface work, NurbsSurface target)
        {
            // Both are raised to the higher degree along the edge first, since knot multiplicities
            // compare only at equal degree.
            int n_degree = Math.Max(work.Degree(0), target.Degree(0));
            if (work.Degree(0) < n_degree) work.IncreaseDegreeU(n_degree);

            var lifted = (NurbsSurface)target.Duplicate();
            if (lifted.Degree(0) < n_degree) lifted.IncreaseDegreeU(n_degree);

            // A knot list holds CountU + degree - 1 values, so the interior knots sit at indices
            // degree to CountU - 2, which is the range walked here.
            var knots = KnotsOf(lifted.KnotsU);
            int columns = lifted.Points.CountU;
            for (int index = n_degree; index < columns - 1;)
            {
                double at = knots[index];
                int multiplicity = 0;
                // Knots within 1e-10 of each other are grouped to give the multiplicity. Example:
                // interior knots 0.5 and 0.5 give multiplicity 2, and if the work already has one
                // 0.5, one more is inserted.
                while (index < columns - 1 && Math.Abs(knots[index] - at) < 1e-10)
                {
                    multiplicity++;
                    index++;
                }

                // Comparing knot values works only because both u domains are [0, 1].
                int existing = 0;
                foreach (double f in KnotsOf(work.KnotsU))
                    if (Math.Abs(f - at) < 1e-10)
                        existing++;

                for (int i = existing; i < multiplicity; i++)
                    work.KnotsU.InsertKnot(at);
            }
        }


        /// <summary>
        /// Fits until the cross sections agree within the limits, inserting a knot
        /// into the middle of every interval that still does not.
        /// </summary>
        static Vector3d[][] FitRefined(NurbsSurface work, Func<double, Vector3d[]> edge, FitLimits limits)
        {
            // Each pass refits on the current knots. The work surface keeps every inserted knot,
            // so its column count grows from pass to pass.
            for (int i_pass = 0; ; i_pass++)
            {
                var memo = Fit(work, edge, limits, out var v_bad);
                // Refining stops when it is off, when no interval is bad, after REFINE_ROUNDS
                // insertion rounds, or at REFINE_MAX_COLUMNS. The column check comes before a
                // round inserts, so the last round may take the count past it.
                if (!limits.Refine || v_bad.Count == 0 || i_pass >= REFINE_ROUNDS
                    || work.Points.CountU >= REFINE_MAX_COLUMNS)
                    return memo;

                // The knots are read before inserting, so the interval indices from Fit still
                // point at the intended intervals.
                var knots = KnotsOf(work.KnotsU);
                var insert = new List<double>();
                foreach (int i in v_bad)
                    insert.Add(0.5 * (knots[i] + knots[i + 1]));

                foreach (double f in insert)
                    work.KnotsU.InsertKnot(f);
            }
        }


        /// <summary>
        /// Fits all four jet orders at once over the work's basis along the edge, then measures
        /// each matching point against the limits and lists the failing intervals.
        /// memo[order][column] holds the control vectors for position and for the first to third
        /// derivatives across the edge.
        /// </summary>
        static Vector3d[][] Fit(NurbsSurface work, Func<double, Vector3d[]> edge, FitLimits limits,
                                out List<int> v_bad)
        {
            int n_columns = work.Points.CountU;
            int n_depth = work.Degree(0);
            var knots = KnotsOf(work.KnotsU);
            // basis[column] is evaluated as a curve whose X coordinate is that column's basis
            // function value.
            var basis = EndMatch.Basis(knots, n_depth, n_columns);

            // Matching points spread over each nonempty knot interval.
            var points = new List<double>();
            var spans = new List<int>();      // knot intervals each point belongs to
            // The domain runs from knots[degree - 1] to knots[CountU - 1]; empty intervals from
            // repeated knots are skipped.
            for (int i = n_depth - 1; i < n_columns - 1; i++)
            {
                double u_begin = knots[i];
                double u_end = knots[i + 1];
                if (u_end <= u_begin)
                    continue;

                // Each interval gets degree + 3 points, from its start and stopping short of its
                // end. Example: degree 3 on [0, 0.5] gives 0, 1/12, 2/12, 3/12, 4/12 and 5/12.
                for (int i_substep = 0; i_substep < n_depth + 3; i_substep++)
                {
                    points.Add(u_begin + (u_end - u_begin) * i_substep / (n_depth + 3));
                    spans.Add(i);
                }
            }

            // Close the last interval as well, which the loop above would not reach.
            points.Add(knots[n_columns - 1]);
            // The end point is charged to the last interval used, or to the first domain interval
            // when there is none.
            spans.Add(spans.Count > 0 ? spans[spans.Count - 1] : n_depth - 1);

            // normalA is NᵀN and normalB is NᵀJ with 12 right-hand sides (x, y and z for each of
            // the four orders), so one solve fits them all.
            var normalA = new double[n_columns, n_columns];
            var normalB = new double[n_columns, 12];

            var basisAt = new double[points.Count][];
            var edgeAt = new Vector3d[points.Count][];
            for (int index = 0; index < points.Count; index++)
            {
                var row = new double[n_columns];
                for (int column = 0; column < n_columns; column++)
                    row[column] = basis[column].PointAt(points[index]).X;

                var jet = edge(points[index]);

                // Accumulated into the normal equations directly.
                for (int c1 = 0; c1 < n_columns; c1++)
                {
                    // A basis function that is zero at the point adds nothing to its row or
                    // column, so only the few nonzero functions do any work.
                    if (row[c1] == 0)
                        continue;

                    for (int c2 = 0; c2 < n_columns; c2++)
                        normalA[c1, c2] += row[c1] * row[c2];

                    for (int order = 0; order < 4; order++)
                    {
                        normalB[c1, 3 * order] += row[c1] * jet[order].X;
                        normalB[c1, 3 * order + 1] += row[c1] * jet[order].Y;
                        normalB[c1, 3 * order + 2] += row[c1] * jet[order].Z;
                    }
                }

                basisAt[index] = row;
                edgeAt[index] = jet;
            }

            // SolveLinear's result has one row per control column and 12 values per row, in the
            // same layout as normalB.
            var columns = EndMatch.SolveLinear(normalA, normalB);

            // Each order's coefficients come out as x, y and z columns.
            var memo = new Vector3d[4][];
            for (int order = 0; order < 4; order++)
            {
                memo[order] = new Vector3d[n_columns];
                for (int column = 0; column < n_columns; column++)
                    memo[order][column] = new Vector3d(
                        columns[column, 3 * order],
                        columns[column, 3 * order + 1],
                        columns[column, 3 * order + 2]);
            }

            // How far the fit is from the edge at the matching points, and which
            // knot intervals hold the ones outside the limits.
            limits.WorstDistance = 0;
            limits.WorstAngle = 0;
            limits.WorstCurvature = 0;
            var bad = new SortedSet<int>();
            for (int index = 0; index < points.Count; index++)
            {
                var d = new Vector3d[3];
                // Position and the first and second derivatives across the edge are measured here;
                // the third derivative is fitted but not checked.
                for (int order = 0; order < 3; order++)
                    for (int column = 0; column < n_columns; column++)
                        d[order] += basisAt[index][column] * memo[order][column];
                var ds = edgeAt[index];

                // The fit's tangent along the edge.
                var dmain = Vector3d.Zero;
                // dmain is the fitted position's derivative along the edge, taken from the basis
                // derivatives.
                for (int column = 0; column < n_columns; column++)
                    dmain += basis[column].DerivativeAt(points[index], 1)[1].X * memo[0][column];

                double f_gap = (d[0] - ds[0]).Length;
                // The angle is between the normals spanned by the edge tangent with the fitted or
                // the target derivative across the edge. A zero cross product gives NaN, which
                // counts as 0.
                double f_angle = RhinoMath.ToDegrees(Vector3d.VectorAngle(
                    Vector3d.CrossProduct(dmain, d[1]), Vector3d.CrossProduct(dmain, ds[1])));
                double f_kappa1 = Curvature(d[1], d[2]);
                double f_kappa2 = Curvature(ds[1], ds[2]);

                // The curvature difference is a percentage of the target's curvature, but of never
                // less than 1/EdgeLength. Example: with edge length 100, target 0.001 and fit
                // 0.0015, the result is 100·0.0005/0.01 = 5.
                double f_bend = 100 * Math.Abs(f_kappa1 - f_kappa2) / Math.Max(f_kappa2, 1 / limits.EdgeLength);

                if (double.IsNaN(f_angle))
                    f_angle = 0;

                limits.WorstDistance = Math.Max(limits.WorstDistance, f_gap);
                limits.WorstAngle = Math.Max(limits.WorstAngle, f_angle);
                limits.WorstCurvature = Math.Max(limits.WorstCurvature, f_bend);

                // An interval is bad when any measure is over its limit at any of its points. The
                // sorted set lists each interval once, in ascending order.
                if (f_gap > limits.Distance || f_angle > limits.Angle || f_bend > limits.Curvature)
                    bad.Add(spans[index]);
            }

            v_bad = new List<int>(bad);
            return memo;
        }


        /// <summary>
        /// Curvature of a curve with these derivatives, |d1×d2|/|d1|³; a zero first derivative
        /// gives 0.
        /// </summary>
        static double Curvature(Vector3d d1, Vector3d d2)
        {
            double f_length = d1.Length;
            return f_length > 0 ? Vector3d.CrossProduct(d1, d2).Length / (f_length * f_length * f_length) : 0;
        }


        /// <summary>
        /// Converts a rational NURBS surface whose weights are all equal to non-rational.
        /// Returns false when the weights differ.
        /// </summary>
        static bool Polynomial(NurbsSurface surface)
        {
            if (!surface.IsRational)
                return true;

            // Every weight is compared with the first point's weight, relative to that weight's
            // size.
            double f_weight = surface.Points.GetControlPoint(0, 0).Weight;
            for (int i_column = 0; i_column < surface.Points.CountU; i_column++)
                for (int i_row = 0; i_row < surface.Points.CountV; i_row++)
                    if (Math.Abs(surface.Points.GetControlPoint(i_column, i_row).Weight - f_weight)
                        > 1e-12 * Math.Abs(f_weight))
                        return false;

            // MakeNonRational changes the surface in place, and its success is returned.
            return surface.MakeNonRational();
        }


        /// <summary>
        /// Copies the knot list into an array for index arithmetic and for the EndMatch calls.
        /// </summary>
        static double[] KnotsOf(Rhino.Geometry.Collections.NurbsSurfaceKnotList knots)
        {
            double[] v = new double[knots.Count];
            for (int i = 0; i < v.Length; i++) v[i] = knots[i];
            return v;
        }

        #endregion

        #region types

        // One side being matched, turned so that its edge runs along u at the start of v.
        sealed class Side
        {
            /// <summary>
            /// Object id of the side; Replace puts the new brep under it.
            /// </summary>
            public Guid Id;
            public NurbsSurface Source;         // the turned copy

            public bool Transposed;             // u and v swapped
            public bool ReversedV;              // v reversed
            public bool FlipU;                  // u reversed after turning
            public bool FaceReversed;           // the face's own orientation

            /// <summary>The trimmed face of this side; null for an untrimmed surface.</summary>
            public BrepFace TrimmedFace;

            /// <summary>The surface being matched.</summary>
            public NurbsSurface Work;

            public int Density = 1;             // wireframe density for sections
        }


        // The inputs of one run.
        sealed class Job
        {
            /// <summary>
            /// Set only for a whole, untrimmed, single-surface target side that needed no cutting;
            /// null otherwise.
            /// </summary>
            public Side Other;
            /// <summary>
            /// Apply replaces this with a clone of the dialog's or script's choice on every change.
            /// </summary>
            public MatchChoice Choice;
            public double Tolerance;

            public NurbsSurface Target;         // normalized whole-side target surface, nullable
            public NurbsSurface TargetSurface;  // the target's underlying surface

            public Curve TargetTrim;            // the target edge's trim in its surface's (u,v)
            public BrepFace TargetFace;         // the target face
            public Curve TargetEdge;            // the target edge
            public Func<double, double> TrimAt; // edge fraction to trim parameter by arc length
            public double EdgeLength;           // length of the target edge

            public bool Exact;                  // the target side is reproduced exactly

            // The worst distance, angle and curvature difference the fit ends up with.
            public double FitDistance;
            public double FitAngle;
            public double FitCurvature;

            public readonly Side Main = new Side();
            public int TargetDensity = 1;       // wireframe density of the target side
            public List<Curve> TargetSections = new List<Curve>();  // target cross sections touching the edge
        }


        /// <summary>
        /// Draws the picked edges over the scene in the selection color, so they stay visible after
        /// UnselectAll. Add keeps its own copy of each curve.
        /// </summary>
        sealed class EdgeMarks : DisplayConduit
        {
            public void Add(BrepEdge edge)
            {
                var curve = edge?.DuplicateCurve();
                if (curve is null) return;
                _edges.Add(curve);
                Enabled = true;
            }

            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                // The curves are added to the bounding box so that the view does not clip them.
                base.CalculateBoundingBox(e);
                foreach (var edge in _edges)
                    e.IncludeBoundingBox(edge.GetBoundingBox(false));
            }

            protected override void DrawForeground(DrawEventArgs e)
            {
                base.DrawForeground(e);

                // The color is read on every draw, so a change in the appearance settings shows at
                // the next redraw.
                var color = ApplicationSettings.AppearanceSettings.SelectedObjectColor;
                foreach (var edge in _edges)
                    e.Display.DrawCurve(edge, color, 3);
            }

            readonly List<Curve> _edges = new();
        }


        /// <summary>
        /// Carries one fit's limits in and its worst results out. Fit resets and refills the worst
        /// values on every call.
        /// </summary>
        sealed class FitLimits
        {
            public bool Refine;             // knots may be added inside an interval that is off
            /// <summary>
            /// Distance is in model units, Angle in degrees and Curvature in percent, the same
            /// units that Fit measures.
            /// </summary>
            public double Distance;
            public double Angle;
            public double Curvature;
            public double EdgeLength;

            // The worst difference the fit ends up with.
            public double WorstDistance;
            public double WorstAngle;
            public double WorstCurvature;
        }

        #endregion
    }
}
