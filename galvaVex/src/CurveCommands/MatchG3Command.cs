/*
 * Implements a Rhino command that reshapes one end of an open curve so that it meets an end of a
 * second curve or edge up to a chosen continuity level, or, with Average, moves both curve ends to
 * a shared averaged end. RunCommand picks both curves, builds a Job from copies of them plus
 * settings read from an ini file, and hands the Job to a MatchEditor, either through a dialog or
 * in scripted mode. Each time the choice changes, Apply copies it into the Job and Load rebuilds
 * the working curves through Frame and the EndMatch solvers. On success the edited curve, and in
 * Average mode its partner, replace the document objects.
 */
using System;
using System.Drawing;
using System.IO;
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using ZensaVan.Utilities;

namespace galvaVex.CurveCommands {
    /// <summary>
    /// Source, main curve, then target, secondary curve.
    /// </summary>
    public class MatchG3Command : Command {
        readonly Localizer L = Localizer.Create();
        /// <summary>
        /// Instance points at the most recently constructed command. The strings are registered
        /// here so that every key exists before any run looks it up through STR.
        /// </summary>
        public MatchG3Command() {
            Instance = this;
            RegisterLocalization();
        }

        /// <summary>
        /// Registers each prompt and message key used below, with text for each culture.
        /// RunCommand, Apply and Frame fetch the text later by the same key strings, so renaming a
        /// key here means renaming it at the lookup too.
        /// </summary>
        void RegisterLocalization() {
            L.RegSTR("Select curve", new[] {
                ("en-US", "Select open curve to change - select near end"),
                ("ko-KR", "바꿀 열린 커브를 선택하세요 — 맞출 끝 가까이"),
                ("ja-JP", "変更する開いたカーブを選択 - 端の近くを選択"),
                ("zh-CN", "选取要更改的开放曲线 - 在端点附近选取"),
                ("zh-TW", "選取要變更的開放曲線 - 在端點附近選取"),
                ("fr-FR", "Sélectionnez la courbe ouverte à modifier - près de l'extrémité"),
                ("de-DE", "Zu ändernde offene Kurve wählen - nahe dem Ende wählen"),
                ("it-IT", "Selezionare la curva aperta da modificare - vicino all'estremità"),
                ("es-ES", "Seleccione la curva abierta que cambiar - cerca del extremo"),
                ("cs-CZ", "Vyberte otevřenou křivku ke změně - blízko konce"),
                ("pl-PL", "Wybierz otwartą krzywą do zmiany - blisko końca"),
                ("pt-PT", "Selecione a curva aberta a alterar - perto da extremidade"),
                ("pt-BR", "Selecione a curva aberta a alterar - perto da extremidade"),
                ("ru-RU", "Выберите разомкнутую кривую для изменения - рядом с концом") });
            L.RegSTR("Select target", new[] {
                ("en-US", "Select target curve - select near end"),
                ("ko-KR", "맞출 대상 커브를 선택하세요 — 끝 가까이"),
                ("ja-JP", "合わせる対象のカーブを選択 - 端の近くを選択"),
                ("zh-CN", "选取目标曲线 - 在端点附近选取"),
                ("zh-TW", "選取目標曲線 - 在端點附近選取"),
                ("fr-FR", "Sélectionnez la courbe cible - près de l'extrémité"),
                ("de-DE", "Zielkurve wählen - nahe dem Ende wählen"),
                ("it-IT", "Selezionare la curva di destinazione - vicino all'estremità"),
                ("es-ES", "Seleccione la curva de destino - cerca del extremo"),
                ("cs-CZ", "Vyberte cílovou křivku - blízko konce"),
                ("pl-PL", "Wybierz krzywą docelową - blisko końca"),
                ("pt-PT", "Selecione a curva de destino - perto da extremidade"),
                ("pt-BR", "Selecione a curva de destino - perto da extremidade"),
                ("ru-RU", "Выберите целевую кривую - рядом с концом") });
            L.RegSTR("Adjust", new[] {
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
                ("ru-RU", "Перетащите ручку, чтобы настроить форму. По завершении нажмите Enter") });
            L.RegSTR("Drag handle", new[] {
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
                ("ru-RU", "Новое положение ручки (Enter или Esc — оставить)") });
            L.RegSTR("Closed", new[] {
                ("en-US", "The curve to change must be open."),
                ("ko-KR", "바꿀 커브는 열린 커브여야 합니다."),
                ("ja-JP", "変更するカーブは開いたカーブでなければなりません。"),
                ("zh-CN", "要更改的曲线必须是开放曲线。"),
                ("zh-TW", "要變更的曲線必須是開放曲線。"),
                ("fr-FR", "La courbe à modifier doit être ouverte."),
                ("de-DE", "Die zu ändernde Kurve muss offen sein."),
                ("it-IT", "La curva da modificare deve essere aperta."),
                ("es-ES", "La curva que cambiar debe ser abierta."),
                ("cs-CZ", "Měněná křivka musí být otevřená."),
                ("pl-PL", "Zmieniana krzywa musi być otwarta."),
                ("pt-PT", "A curva a alterar tem de ser aberta."),
                ("pt-BR", "A curva a alterar tem de ser aberta."),
                ("ru-RU", "Изменяемая кривая должна быть разомкнутой.") });
            L.RegSTR("Same", new[] {
                ("en-US", "Pick a different curve as the target."),
                ("ko-KR", "대상은 다른 커브를 고르세요."),
                ("ja-JP", "対象には別のカーブを選択してください。"),
                ("zh-CN", "请选取另一条曲线作为目标。"),
                ("zh-TW", "請選取另一條曲線作為目標。"),
                ("fr-FR", "Choisissez une autre courbe comme cible."),
                ("de-DE", "Eine andere Kurve als Ziel wählen."),
                ("it-IT", "Scegliere un'altra curva come destinazione."),
                ("es-ES", "Elija otra curva como destino."),
                ("cs-CZ", "Jako cíl vyberte jinou křivku."),
                ("pl-PL", "Wybierz inną krzywą jako docelową."),
                ("pt-PT", "Escolha outra curva como destino."),
                ("pt-BR", "Escolha outra curva como destino."),
                ("ru-RU", "Выберите другую кривую в качестве цели.") });
            L.RegSTR("Rational", new[] {
                ("en-US", "Rational curves with unequal weights cannot be changed. Rebuild the curve first."),
                ("ko-KR", "가중치가 다른 유리 커브는 바꿀 수 없습니다. 먼저 커브를 다시 만드세요(Rebuild)."),
                ("ja-JP", "ウェイトが異なる有理カーブは変更できません。先にカーブを再構築してください。"),
                ("zh-CN", "权重不同的有理曲线无法更改。请先重建曲线。"),
                ("zh-TW", "權重不同的有理曲線無法變更。請先重建曲線。"),
                ("fr-FR", "Une courbe rationnelle aux poids inégaux ne peut pas être modifiée. Reconstruisez d'abord la courbe."),
                ("de-DE", "Rationale Kurven mit ungleichen Gewichten können nicht geändert werden. Kurve zuerst neu aufbauen."),
                ("it-IT", "Le curve razionali con pesi diversi non possono essere modificate. Ricostruire prima la curva."),
                ("es-ES", "Las curvas racionales con pesos distintos no se pueden cambiar. Reconstruya primero la curva."),
                ("cs-CZ", "Racionální křivku s různými vahami nelze změnit. Nejprve křivku přestavte."),
                ("pl-PL", "Krzywej wymiernej o różnych wagach nie można zmienić. Najpierw przebuduj krzywą."),
                ("pt-PT", "Curvas racionais com pesos diferentes não podem ser alteradas. Reconstrua primeiro a curva."),
                ("pt-BR", "Curvas racionais com pesos diferentes não podem ser alteradas. Reconstrua primeiro a curva."),
                ("ru-RU", "Рациональную кривую с разными весами изменить нельзя. Сначала перестройте кривую.") });
            L.RegSTR("Failed", new[] {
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
                ("ru-RU", "Не удалось согласовать.") });
            // Printed after a successful run only when the level is 3 and the working curve's
            // degree is 3.
            L.RegSTR("Cubic", new[] {
                ("en-US", "Matched with G3 at the end. The curve is degree 3, so inside it the knots are only C2."),
                ("ko-KR", "끝은 G3 로 맞췄습니다. 차수 3 커브라 안쪽 매듭은 C2 입니다."),
                ("ja-JP", "端は G3 で一致しました。次数 3 のカーブなので内部のノットは C2 のままです。"),
                ("zh-CN", "端点已按 G3 匹配。曲线为 3 阶, 内部节点仅为 C2。"),
                ("zh-TW", "端點已依 G3 匹配。曲線為 3 階, 內部節點僅為 C2。"),
                ("fr-FR", "Raccord G3 à l'extrémité. La courbe est de degré 3 : ses nœuds intérieurs restent C2."),
                ("de-DE", "Am Ende mit G3 angepasst. Die Kurve hat Grad 3, ihre inneren Knoten bleiben C2."),
                ("it-IT", "Raccordo G3 all'estremità. La curva è di grado 3, quindi i nodi interni restano C2."),
                ("es-ES", "Igualado con G3 en el extremo. La curva es de grado 3, sus nodos interiores siguen siendo C2."),
                ("cs-CZ", "Konec přizpůsoben v G3. Křivka je stupně 3, vnitřní uzly zůstávají C2."),
                ("pl-PL", "Koniec dopasowany w G3. Krzywa ma stopień 3, więc węzły wewnętrzne są tylko C2."),
                ("pt-PT", "Igualado em G3 na extremidade. A curva é de grau 3, por isso os nós interiores ficam C2."),
                ("pt-BR", "Igualado em G3 na extremidade. A curva é de grau 3, por isso os nós interiores ficam C2."),
                ("ru-RU", "Конец согласован по G3. Кривая степени 3, поэтому внутренние узлы остаются C2.") });
            // Printed by Apply when a choice asks for Average but the Job cannot average.
            L.RegSTR("Average needs curve", new[] {
                ("en-US", "Average needs an open target curve, not an edge."),
                ("ko-KR", "Average 는 대상이 모서리가 아닌 열린 커브일 때만 됩니다."),
                ("ja-JP", "Average は対象がエッジではない開いたカーブのときだけ使えます。"),
                ("zh-CN", "仅当目标为开放曲线 (非边缘) 时才能使用 Average。"),
                ("zh-TW", "僅當目標為開放曲線 (非邊緣) 時才能使用 Average。"),
                ("fr-FR", "Average exige une courbe cible ouverte, pas une arête."),
                ("de-DE", "Average erfordert eine offene Zielkurve, keine Kante."),
                ("it-IT", "Average richiede una curva di destinazione aperta, non un bordo."),
                ("es-ES", "Average requiere una curva de destino abierta, no un borde."),
                ("cs-CZ", "Average vyžaduje otevřenou cílovou křivku, ne hranu."),
                ("pl-PL", "Average wymaga otwartej krzywej docelowej, nie krawędzi."),
                ("pt-PT", "Average exige uma curva de destino aberta, não uma aresta."),
                ("pt-BR", "Average exige uma curva de destino aberta, não uma aresta."),
                ("ru-RU", "Average требует открытую целевую кривую, а не кромку.") });
        }

        /// <summary>
        /// The ini section that every setting of this command is read from and saved to.
        /// </summary>
        const string SECTION = "matchg3";

        /// <summary>
        /// Carries one run's state between RunCommand, Apply and Load: copies of both curves with
        /// the end picked on each, whether averaging is possible, the current choice, and the
        /// working curves the last Load built.
        /// </summary>
        sealed class Job {
            public Curve Source;
            /// <summary>
            /// True means the source's end, not its start, is matched; Frame then reverses the
            /// curve so that the matched end sits at its start.
            /// </summary>
            public bool AtEnd;
            public Curve Target;
            public bool TargetAtEnd;
            /// <summary>
            /// Set only when the target is a non-edge curve that is open.
            /// </summary>
            public bool CanAverage;
            public MatchChoice Choice;
            /// <summary>
            /// Rebuilt by every Load. Work is null when Frame fails, and OtherWork stays null
            /// unless averaging.
            /// </summary>
            public NurbsCurve Work, OtherWork;
            /// <summary>
            /// Needs both the user's wish and CanAverage, so a stored Average preference never
            /// averages against an edge or a closed target.
            /// </summary>
            public bool Average { get { return Choice.Average && CanAverage; } }
        }

        public static MatchG3Command Instance { get; private set; }

        public override string EnglishName { get { return "MatchG3"; } }

        /// <summary>
        /// The settings file sits in the directory that UTL.GalvaVexDirectory returns.
        /// </summary>
        static string IniPath { get { return Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini"); } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
            // The license check comes before any picking, so a refused license leaves the document
            // untouched.
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;
            ObjRef objA;
            if (!Pick(L.STR("Select curve"), ObjectType.Curve, out objA)) return Result.Cancel;
            var curveA = objA.Curve();
            if (curveA == null) return Result.Failure;
            // A closed source has no free end to match. This is reported as Nothing rather than
            // Failure.
            if (curveA.IsClosed) {
                RhinoApp.WriteLine(L.STR("Closed"));
                return Result.Nothing;
            }
            // The source stays highlighted while the target is picked, and UnselectAll runs before
            // the pick result is checked, so the highlight is cleared even on cancel.
            doc.Objects.Select(objA.ObjectId);
            doc.Views.Redraw();
            ObjRef objB;
            // EdgeFilter lets a brep edge be picked as the target as well as a curve.
            var ok_pick = Pick(L.STR("Select target"), ObjectType.Curve | ObjectType.EdgeFilter, out objB);
            doc.Objects.UnselectAll();
            if (!ok_pick) return Result.Cancel;
            // Objects are compared by id, so picking the same curve near its other end is refused
            // too.
            if (objB.ObjectId == objA.ObjectId) {
                RhinoApp.WriteLine(L.STR("Same"));
                return Result.Nothing;
            }
            // The edge is preferred over objB.Curve. A non-null edgeB also turns CanAverage off
            // below.
            var edgeB = objB.Edge();
            var curveB = edgeB ?? objB.Curve();
            if (curveB == null) return Result.Failure;

            var ini = IniPath;
            // The Job works on duplicates, so document geometry changes only at Replace. Stored
            // values are clamped: a saved continuity of 5 loads as 3, and a preserve of -4 loads
            // as -1.
            var job = new Job {
                Source = curveA.DuplicateCurve(), AtEnd = Nearer(curveA, objA.SelectionPoint()),
                Target = curveB.DuplicateCurve(), TargetAtEnd = Nearer(curveB, objB.SelectionPoint()),
                CanAverage = edgeB == null && !curveB.IsClosed,
                Choice = new MatchChoice {
                    Average = UTL.GetSetting(ini, SECTION, "average", false),
                    Level = Clamp(UTL.GetSetting(ini, SECTION, "continuity", 3), 0, 3),
                    Keep = Clamp(UTL.GetSetting(ini, SECTION, "preserve", 1), -1, 3),
                },
            };
            var keepAverage = job.Choice.Average;
            if (!job.CanAverage) job.Choice.Average = false;

            Result result;
            NurbsCurve match = null, matchOther = null;
            // The editor lives only for this block. Its curvature display starts from the saved
            // setting and is saved back from the editor afterwards.
            using (var editor = new MatchEditor { ShowCurvature = UTL.GetSetting(ini, SECTION, "curvature", true) }) {
                // The picked objects' display colors are passed so that the editor's drawing can
                // be told apart from them.
                editor.AvoidColors(new[] { DrawColor(doc, objA), DrawColor(doc, objB) });
                // The first Load runs before either mode, so the editor already has a solver when
                // it starts.
                Load(job, editor);
                // Scripted mode edits a clone of the choice. Its callback applies the clone,
                // copies back the Average value Apply may have forced off, and reloads, keeping
                // handles when Apply reports the same target.
                if (mode == RunMode.Scripted) {
                    var choice = job.Choice.Clone();
                    result = editor.RunScripted(doc, choice, "PreserveOtherEnd", false, job.CanAverage,
                        () => { var same_solver = Apply(job, choice); choice.Average = job.Choice.Average;
                                Load(job, editor, same_solver); }, L.STR("Adjust"), L.STR("Drag handle"));
                }
                else result = Interactive(doc, job, editor);
                // Curves are read only on success. An editor curve that is not a NurbsCurve
                // becomes null here, which produces the Failed message below.
                if (result == Result.Success) {
                    match = editor.Current as NurbsCurve;
                    matchOther = editor.PartnerCurrent as NurbsCurve;
                }
                // Settings are saved whatever the result, including after a cancel.
                UTL.SaveSetting(ini, SECTION, "average", job.CanAverage ? job.Choice.Average : keepAverage);
                UTL.SaveSetting(ini, SECTION, "continuity", job.Choice.Level);
                UTL.SaveSetting(ini, SECTION, "preserve", job.Choice.Keep);
                UTL.SaveSetting(ini, SECTION, "curvature", editor.ShowCurvature);
            }
            doc.Views.Redraw();
            if (result != Result.Success) return result;
            if (match == null) {
                RhinoApp.WriteLine(L.STR("Failed"));
                return Result.Failure;
            }
            // The source is replaced first. The target is replaced only in Average mode and only
            // when the editor produced a partner curve.
            if (!doc.Objects.Replace(objA.ObjectId, match)) return Result.Failure;
            if (job.Average && matchOther != null && !doc.Objects.Replace(objB.ObjectId, matchOther))
                return Result.Failure;
            // Work holds the degree after Frame, which raises the degree only when it is below the
            // level, so a degree 3 curve stays cubic at level 3.
            if (job.Choice.Level == 3 && job.Work.Degree == 3)
                RhinoApp.WriteLine(L.STR("Cubic"));
            doc.Views.Redraw();
            return Result.Success;
        }

        /// <summary>If "Average" cannot apply (target is an edge), fall back to a single curve.</summary>
        bool Apply(Job job, MatchChoice choice) {
            // The previous choice is kept for comparison, and a clone is stored so that later
            // edits to the caller's choice do not leak into the Job. The result of SameTarget is
            // what callers pass to Load as keepHandles.
            var old = job.Choice;
            job.Choice = choice.Clone();
            // Average is forced off here as well as at startup, because a dialog or script choice
            // can turn it back on.
            if (job.Choice.Average && !job.CanAverage) {
                RhinoApp.WriteLine(L.STR("Average needs curve"));
                job.Choice.Average = false;
            }
            return job.Choice.SameTarget(old);
        }

        /// <summary>
        /// Falls back to black when the reference or its object is null.
        /// </summary>
        static Color DrawColor(RhinoDoc doc, ObjRef objRef) {
            var obj = objRef == null ? null : objRef.Object();
            return obj != null ? obj.Attributes.DrawColor(doc) : Color.Black;
        }

        /// <summary>
        /// Pre-selection is disabled, so a curve selected before the command is not taken as the
        /// pick. Any result other than an object, including cancel, returns false with objRef left
        /// null.
        /// </summary>
        bool Pick(string s_prompt, ObjectType filter, out ObjRef objRef) {
            objRef = null;
            var go = new GetObject();
            go.SetCommandPrompt(s_prompt);
            go.GeometryFilter = filter;
            go.DisablePreSelect();
            if (go.Get() != GetResult.Object) return false;
            objRef = go.Object(0);
            return true;
        }

        /// <summary>
        /// True when the pick is closer to the end; a tie goes to the start. An invalid pick point
        /// counts as the end. For example, a curve from (0,0,0) to (10,0,0) picked at (7,1,0) is
        /// about 3.16 from the end and 7.07 from the start, so this returns true.
        /// </summary>
        static bool Nearer(Curve curve, Point3d pick) {
            return !pick.IsValid || pick.DistanceTo(curve.PointAtEnd) < pick.DistanceTo(curve.PointAtStart);
        }

        /// <summary>
        /// Bounds n to the range lo to hi: Clamp(5, 0, 3) is 3 and Clamp(-2, 0, 3) is 0.
        /// </summary>
        static int Clamp(int n, int lo, int hi) { return Math.Max(lo, Math.Min(hi, n)); }

        /// <summary>
        /// The dialog gets a clone of the choice. Its Changed event goes through Apply and Load,
        /// while Redraw and ResetHandles only touch the editor.
        /// </summary>
        Result Interactive(RhinoDoc doc, Job job, MatchEditor editor) {
            var dialog = new MatchDialog(false, job.Choice.Clone(), editor.ShowCurvature) {
                CanAverage = job.CanAverage,
            };
            // Apply's result is passed as keepHandles, so dragged handles survive a change that
            // SameTarget accepts.
            dialog.Changed += delegate { Load(job, editor, Apply(job, dialog.Choice)); doc.Views.Redraw(); };
            dialog.Redraw += delegate { editor.ShowCurvature = dialog.ShowCurvature; doc.Views.Redraw(); };
            dialog.ResetHandles += delegate { editor.ResetHandles(); doc.Views.Redraw(); };
            dialog.Show();
            doc.Views.Redraw();
            // The finally block ensures Finish runs on the dialog even if the editor run throws.
            try { return editor.Run(doc, dialog, L.STR("Adjust"), L.STR("Drag handle")); }
            finally { dialog.Finish(); }
        }

        /// <summary>
        /// Rebuilds the working curves from the untouched Job copies on every call, so repeated
        /// choice changes never compound. When keepHandles is set, the old solvers' state is saved
        /// first and restored into the new ones.
        /// </summary>
        void Load(Job job, MatchEditor editor, bool keepHandles = false) {
            var keepMain = keepHandles ? editor.Solver?.Save() : null;
            var keepPartner = keepHandles ? editor.Partner?.Save() : null;
            EndMatch solver = null, partnerSolver = null;
            var work = Frame(job.Source, job.AtEnd, job.Choice);
            NurbsCurve other = null;
            job.Work = work;
            job.OtherWork = null;
            if (work != null) {
                // In Average mode both ends are framed and sent the same averaged target. When the
                // partner solver is missing, the main solver is dropped too, so the editor never
                // edits only one half.
                if (job.Average) {
                    other = Frame(job.Target, job.TargetAtEnd, job.Choice);
                    job.OtherWork = other;
                    Vector3d[][] v_main = null, v_other = null;
                    // If the target cannot be framed, v_main stays null, and Solver then returns
                    // null for the main curve as well.
                    if (other != null) Average(work, other, out v_main, out v_other);
                    solver = Solver(work, v_main, job.Choice);
                    partnerSolver = Solver(other, v_other, job.Choice);
                    if (partnerSolver == null) solver = null;
                }
                else solver = Solver(work, TargetAt(job), job.Choice);
            }
            if (keepMain != null) solver?.Restore(keepMain.Value);
            if (keepPartner != null) partnerSolver?.Restore(keepPartner.Value);

            // The lambdas capture these locals and the local curves, so each shape function keeps
            // the values from this Load even after the Job changes.
            var atEnd = job.AtEnd;
            var otherAtEnd = job.TargetAtEnd;
            editor.Shape = s => Fill(work, s, atEnd);
            editor.PartnerShape = partnerSolver == null ? null : s => Fill(other, s, otherAtEnd);
            editor.Sections = shape => new[] { (Curve)shape };
            // The target is passed only when there is no partner. In Average mode both curves are
            // being edited, so nothing is passed.
            editor.Load(solver, 0, partnerSolver == null ? new[] { job.Target } : new Curve[0], partnerSolver);
        }

        /// <summary>A copy of <paramref name="work"/> with the solver's control points in place.</summary>
        static NurbsCurve Fill(NurbsCurve work, EndMatch s, bool atEnd) {
            // Writes the first row of the solver result into a copy of the framed curve. Reversing
            // it back for an AtEnd match restores the curve's original direction.
            var shape = (NurbsCurve)work.Duplicate();
            for (int j = 0; j < shape.Points.Count; j++)
                shape.Points.SetPoint(j, s.Result[0][j]);
            if (atEnd) shape.Reverse();
            return shape;
        }

        /// <summary>
        /// The curve turned so that its end being matched is at the start,
        /// raised to the continuity level if its degree is lower, and given the
        /// knots the solver asks for. A rational curve whose weights are all
        /// equal is made polynomial first; any other rational curve cannot be changed.
        /// </summary>
        NurbsCurve Frame(Curve curve, bool atEnd, MatchChoice choice) {
            // A curve that has no NURBS form ends the match with a null result and no message.
            var work = curve.ToNurbsCurve();
            if (work == null) return null;
            if (atEnd) work.Reverse();
            if (!Polynomial(work)) {
                RhinoApp.WriteLine(L.STR("Rational"));
                return null;
            }
            // For example, a degree 2 curve at level 3 is raised to degree 3. Levels 0 to 2 never
            // raise a curve that is already cubic.
            if (work.Degree < choice.Level) work.IncreaseDegree(choice.Level);
            // Knots are inserted until the curve can supply the rows the solver needs. If it still
            // has fewer control points than that, null is returned, and Solver in turn returns
            // null.
            var rows = EndMatch.RowsNeeded(choice.Level, choice.Keep);
            foreach (var value in EndMatch.Splits(KnotsOf(work), work.Degree, work.Points.Count, rows))
                work.Knots.InsertKnot(value);
            return work.Points.Count < rows ? null : work;
        }

        /// <summary>
        /// Returns null when either input is missing, or when the EndMatch constructor throws
        /// ArgumentException, so Load treats both cases alike. The control points are passed as a
        /// single row.
        /// </summary>
        static EndMatch Solver(NurbsCurve work, Vector3d[][] v_target, MatchChoice choice) {
            if (work == null || v_target == null) return null;
            var pts = new Point3d[work.Points.Count];
            for (int i = 0; i < pts.Length; i++) pts[i] = work.Points[i].Location;
            try {
                return new EndMatch(new[] { pts }, KnotsOf(work), work.Degree, v_target, choice.Level, choice.Keep);
            }
            catch (ArgumentException) { return null; }
        }

        /// <summary>
        /// The averaged end both curves share: the midpoint of their ends, and
        /// averaged derivatives whose odd rows are negated for the other curve.
        /// </summary>
        static void Average(NurbsCurve main, NurbsCurve other, out Vector3d[][] v_main, out Vector3d[][] v_other) {
            var a = JetAtStart(main);
            var b = JetAtStart(other);
            // The other curve runs away from the join, so its odd derivatives are negated.
            var n = EndMatch.AverageJet(
                new[] { a[1], a[2], a[3] }, new[] { -b[1], b[2], -b[3] });
            // The shared end point is the midpoint, so ends at (0,0,0) and (2,0,0) meet at
            // (1,0,0).
            var position = 0.5 * (a[0] + b[0]);
            v_main = new[] { new[] { position }, new[] { n[0] }, new[] { n[1] }, new[] { n[2] } };
            // The other curve's odd rows are negated back, the reverse of the negation applied to
            // b before averaging.
            v_other = new[] { new[] { position }, new[] { -n[0] }, new[] { n[1] }, new[] { -n[2] } };
        }

        /// <summary>The start point and the start's derivatives passed through the solver's arc-length conversion.</summary>
        static Vector3d[] JetAtStart(NurbsCurve curve) {
            // Evaluated from the Above side at Domain.Min, so the derivatives come from the first
            // span. Index 0 is the point, and 1 to 3 go through ArcJet.
            var d = curve.DerivativeAt(curve.Domain.Min, 3, CurveEvaluationSide.Above);
            var a = EndMatch.ArcJet(d[1], d[2], d[3]);
            return new[] { d[0], a[0], a[1], a[2] };
        }

        /// <summary>The target's point and derivatives at the selected end, odd ones negated at the start.</summary>
        static Vector3d[][] TargetAt(Job job) {
            var curve = job.Target;
            var domain = curve.Domain;
            // The end is evaluated from the side that lies inside the domain. At the start the
            // sign is -1, so a first derivative of (1,0,0) becomes (-1,0,0), while at the end it
            // stays (1,0,0). Failed evaluation returns null, which makes Solver return null.
            var end = job.TargetAtEnd ? domain.Max : domain.Min;
            var sign = job.TargetAtEnd ? 1.0 : -1.0;
            var side = job.TargetAtEnd ? CurveEvaluationSide.Below : CurveEvaluationSide.Above;
            var d = curve.DerivativeAt(end, 3, side);
            if (d == null || d.Length < 4) return null;
            return new[] { new[] { d[0] }, new[] { d[1] * sign }, new[] { d[2] }, new[] { d[3] * sign } };
        }

        static bool Polynomial(NurbsCurve curve) {
            // A non-rational curve passes unchanged. Otherwise every weight must lie within 1e-12
            // times |w0| of the first weight; for example, weights all equal to 2 pass. The result
            // of MakeNonRational is returned as the answer.
            if (!curve.IsRational) return true;
            var w0 = curve.Points[0].Weight;
            for (int i = 1; i < curve.Points.Count; i++)
                if (Math.Abs(curve.Points[i].Weight - w0) > 1e-12 * Math.Abs(w0)) return false;
            return curve.Points.MakeNonRational();
        }

        /// <summary>
        /// Copies the knots in order into a plain array for the EndMatch calls.
        /// </summary>
        static double[] KnotsOf(NurbsCurve curve) {
            var k = new double[curve.Knots.Count];
            for (int i = 0; i < k.Length; i++) k[i] = curve.Knots[i];
            return k;
        }
    }
}
