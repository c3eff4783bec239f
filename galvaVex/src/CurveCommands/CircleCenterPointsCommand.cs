/*
 * Lists the centers and sizes of selected circles in a table for a Rhino command. It keeps each
 * selected curve that reads as a circle within the model tolerance, then takes digits, radius or
 * diameter, dots and sort order from the ini file. AskOptions lets the user edit these, and they
 * are written back only if the prompt is accepted. Sort orders the circles by center coordinates,
 * using Along to read each axis. The loop then numbers the circles in that order, optionally drops
 * a numbered text dot at each center, and passes the rows to TableReportDialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using galvaVex.UI;
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using static ZensaVan.Utilities.UTL;

namespace galvaVex.CurveCommands
{
    public class CircleCenterPointsCommand : Command
    {
        /// <summary>
        /// Points at the most recently constructed command object, set by the constructor.
        /// </summary>
        public static CircleCenterPointsCommand Instance { get; private set; }

        /// <summary>
        /// Registers the strings before any L.STR lookup in RunCommand or AskOptions can need them.
        /// </summary>
        public CircleCenterPointsCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        /// <summary>
        /// Ini section shared by the four settings "ndigit", "offset", "dot" and "sort".
        /// </summary>
        const string SECTION = "circlecenter";

        public override string EnglishName => "CircleCenterPoints";

        /// <summary>
        /// Lookup keys used in RunCommand and AskOptions must match the keys registered below
        /// exactly.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Maps each key to locale and text pairs; the nDigits, Output and AddNumDot texts become
        /// command-line option names, so their translations are written without spaces.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select circles", new[]
            {
                ("en-US", "Select circles to check center points"), ("ko-KR", "중심 좌표를 확인한 원들을 선택하세요"),
                ("ja-JP", "中心点を確認する円を選択"), ("zh-CN", "选择要查看圆心的圆"), ("zh-TW", "選取要查看圓心的圓"),
                ("fr-FR", "Sélectionnez les cercles dont vérifier les centres"), ("de-DE", "Kreise zur Prüfung der Mittelpunkte wählen"),
                ("it-IT", "Seleziona i cerchi di cui controllare i centri"), ("es-ES", "Seleccione los círculos cuyos centros comprobar"),
                ("cs-CZ", "Vyberte kružnice ke kontrole středů"), ("pl-PL", "Wybierz okręgi do sprawdzenia środków"),
                ("pt-PT", "Selecione os círculos para verificar os centros"), ("pt-BR", "Selecione os círculos para verificar os centros"),
                ("ru-RU", "Выберите окружности для проверки центров")
            });
            L.RegSTR("Options", new[]
            {
                ("en-US", "Options"), ("ko-KR", "옵션"), ("ja-JP", "オプション"), ("zh-CN", "选项"), ("zh-TW", "選項"),
                ("fr-FR", "Options"), ("de-DE", "Optionen"), ("it-IT", "Opzioni"), ("es-ES", "Opciones"),
                ("cs-CZ", "Možnosti"), ("pl-PL", "Opcje"), ("pt-PT", "Opções"), ("pt-BR", "Opções"), ("ru-RU", "Параметры")
            });
            L.RegSTR("nDigits", new[]
            {
                ("en-US", "nDigits"), ("ko-KR", "자릿수"), ("ja-JP", "桁数"), ("zh-CN", "位数"), ("zh-TW", "位數"),
                ("fr-FR", "NbChiffres"), ("de-DE", "Stellenanzahl"), ("it-IT", "NumCifre"), ("es-ES", "NumDigitos"),
                ("cs-CZ", "PocetCislic"), ("pl-PL", "LiczbaCyfr"), ("pt-PT", "NumDigitos"), ("pt-BR", "NumDigitos"), ("ru-RU", "ЧислоЗнаков")
            });
            L.RegSTR("Output", new[]
            {
                ("en-US", "Output"), ("ko-KR", "출력"), ("ja-JP", "出力"), ("zh-CN", "输出"), ("zh-TW", "輸出"),
                ("fr-FR", "Sortie"), ("de-DE", "Ausgabe"), ("it-IT", "Output"), ("es-ES", "Salida"),
                ("cs-CZ", "Vystup"), ("pl-PL", "Wyjscie"), ("pt-PT", "Saida"), ("pt-BR", "Saida"), ("ru-RU", "Вывод")
            });
            L.RegSTR("AddNumDot", new[]
            {
                ("en-US", "AddNumDot"), ("ko-KR", "번호닷추가"), ("ja-JP", "番号ドット追加"), ("zh-CN", "添加编号点"), ("zh-TW", "新增編號點"),
                ("fr-FR", "AjouterPointNumero"), ("de-DE", "NummernpunktHinzufuegen"), ("it-IT", "AggiungiPuntoNumero"),
                ("es-ES", "AgregarPuntoNumero"), ("cs-CZ", "PridatBodCisla"), ("pl-PL", "DodajPunktNumer"),
                ("pt-PT", "AdicionarPontoNumero"), ("pt-BR", "AdicionarPontoNumero"), ("ru-RU", "ДобавитьТочкуНомер")
            });
            L.RegSTR("Title", new[]
            {
                ("en-US", "Circle center points"), ("ko-KR", "원 중심 좌표"), ("ja-JP", "円の中心点"), ("zh-CN", "圆心点"), ("zh-TW", "圓心點"),
                ("fr-FR", "Centres des cercles"), ("de-DE", "Kreismittelpunkte"), ("it-IT", "Centri dei cerchi"),
                ("es-ES", "Centros de círculos"), ("cs-CZ", "Středy kružnic"), ("pl-PL", "Środki okręgów"),
                ("pt-PT", "Centros dos círculos"), ("pt-BR", "Centros dos círculos"), ("ru-RU", "Центры окружностей")
            });
            L.RegSTR("Num", new[]
            {
                ("en-US", "Num"), ("ko-KR", "번호"), ("ja-JP", "番号"), ("zh-CN", "编号"), ("zh-TW", "編號"),
                ("fr-FR", "N°"), ("de-DE", "Nr."), ("it-IT", "N."), ("es-ES", "N.º"), ("cs-CZ", "Č."),
                ("pl-PL", "Nr"), ("pt-PT", "N.º"), ("pt-BR", "N.º"), ("ru-RU", "№")
            });
            L.RegSTR("Radius", new[]
            {
                ("en-US", "Radius"), ("ko-KR", "반경"), ("ja-JP", "半径"), ("zh-CN", "半径"), ("zh-TW", "半徑"),
                ("fr-FR", "Rayon"), ("de-DE", "Radius"), ("it-IT", "Raggio"), ("es-ES", "Radio"), ("cs-CZ", "Poloměr"),
                ("pl-PL", "Promień"), ("pt-PT", "Raio"), ("pt-BR", "Raio"), ("ru-RU", "Радиус")
            });
            L.RegSTR("Diameter", new[]
            {
                ("en-US", "Diameter"), ("ko-KR", "지름"), ("ja-JP", "直径"), ("zh-CN", "直径"), ("zh-TW", "直徑"),
                ("fr-FR", "Diamètre"), ("de-DE", "Durchmesser"), ("it-IT", "Diametro"), ("es-ES", "Diámetro"),
                ("cs-CZ", "Průměr"), ("pl-PL", "Średnica"), ("pt-PT", "Diâmetro"), ("pt-BR", "Diâmetro"), ("ru-RU", "Диаметр")
            });
            L.RegSTR("No circles", new[]
            {
                ("en-US", "No circle among the selected curves."), ("ko-KR", "선택한 커브 가운데 원이 없습니다."),
                ("ja-JP", "選択したカーブに円がありません。"), ("zh-CN", "所选曲线中没有圆。"), ("zh-TW", "所選曲線中沒有圓。"),
                ("fr-FR", "Aucun cercle parmi les courbes sélectionnées."), ("de-DE", "Kein Kreis unter den gewählten Kurven."),
                ("it-IT", "Nessun cerchio tra le curve selezionate."), ("es-ES", "No hay ningún círculo entre las curvas seleccionadas."),
                ("cs-CZ", "Mezi vybranými křivkami není žádná kružnice."), ("pl-PL", "Wśród wybranych krzywych nie ma okręgu."),
                ("pt-PT", "Nenhum círculo entre as curvas selecionadas."), ("pt-BR", "Nenhum círculo entre as curvas selecionadas."),
                ("ru-RU", "Среди выбранных кривых нет окружностей.")
            });
        }

        /// <summary>
        /// Each entry except the last gives the axis priority for Sort. Sort tests ORDERS[6] for
        /// "NoSort", so inserting or reordering entries changes that check.
        /// </summary>
        static readonly string[] ORDERS = { "XYZ", "XZY", "YXZ", "YZX", "ZXY", "ZYX", "NoSort" };

        /// <summary>
        /// Recomputed on each access; RunCommand reads it once into path and reuses it for every
        /// load and save.
        /// </summary>
        static string IniPath =>
            Path.Combine(GalvaVexDirectory(), "galvaVex.ini");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // Curves that stray from a true circle by more than this tolerance fail TryGetCircle
            // and are skipped.
            double tolerance = doc.ModelAbsoluteTolerance;

            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select circles"));
            go.GeometryFilter = ObjectType.Curve;
            // Requires at least one curve; 0 as the maximum leaves the count unbounded.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            var v_circles = new List<Circle>();
            for (int i = 0; i < go.ObjectCount; i++)
            {
                // Non-circular curves are dropped silently; only the fitted Circle is kept, not
                // the object id.
                if (go.Object(i).Curve() is Curve curve && curve.TryGetCircle(out Circle circle, tolerance))
                    v_circles.Add(circle);
            }
            // If no selected curve reads as a circle, the command reports it and ends without
            // touching the document.
            if (v_circles.Count == 0)
            {
                RhinoApp.WriteLine(L.STR("No circles"));
                return Result.Nothing;
            }

            string path = IniPath;
            // The default digit count comes from ToleranceDigits when the ini has none; the true/0
            // arguments bound the value below at 0.
            var digits = new OptionInteger(
                GetSetting(path, SECTION, "ndigit", ToleranceDigits.Of(doc)), true, 0);
            // Off shows "Radius" and on shows "Diameter", so CurrentValue true means diameter; the
            // stored key is "offset".
            var wide = new OptionToggle(GetSetting(path, SECTION, "offset", true), "Radius", "Diameter");
            var dots = new OptionToggle(GetSetting(path, SECTION, "dot", true), "No", "Yes");
            // A stored value not in ORDERS falls back to "XYZ", so AddOptionList never gets index
            // -1.
            string s_order = GetSetting(path, SECTION, "sort", ORDERS[0]);
            if (Array.IndexOf(ORDERS, s_order) < 0)
                s_order = ORDERS[0];

            // Escape returns before saving, so a cancelled prompt leaves the ini values unchanged.
            if (!AskOptions(digits, wide, dots, ref s_order))
                return Result.Cancel;

            SaveSetting(path, SECTION, "ndigit", digits.CurrentValue);
            SaveSetting(path, SECTION, "offset", wide.CurrentValue);
            SaveSetting(path, SECTION, "dot", dots.CurrentValue);
            SaveSetting(path, SECTION, "sort", s_order);

            Sort(v_circles, s_order);

            // Math.Round takes at most 15 digits, so a larger setting such as 20 is clamped to 15.
            int n = Math.Min(digits.CurrentValue, 15);
            bool diameter = wide.CurrentValue;
            // Clearing the selection first means only the dots added below end up selected.
            doc.Objects.UnselectAll();
            // Redraw is suspended while dots are added and turned back on after the loop.
            doc.Views.RedrawEnabled = false;
            var v_rows = new List<string[]>(v_circles.Count);
            for (int i = 0; i < v_circles.Count; i++)
            {
                Circle circle = v_circles[i];
                // Numbers are 1-based and follow the sorted order, so dot labels match the table's
                // first column.
                string s_num = (i + 1).ToString();
                if (dots.CurrentValue)
                {
                    Guid oid = doc.Objects.AddTextDot(s_num, circle.Center);
                    // A dot is selected only if it was actually added, i.e. the returned id is not
                    // Guid.Empty.
                    if (oid != Guid.Empty) doc.Objects.Select(oid);
                }
                // For example, radius 2.5 gives 5 in diameter mode.
                double measure = diameter ? circle.Radius * 2.0 : circle.Radius;
                // Each row has five cells matching v_columns. Values are rounded, then formatted
                // with the current culture; for example, X = 1.23456 with n = 2 gives "1.23".
                v_rows.Add(new[]
                {
                    s_num,
                    Math.Round(circle.Center.X, n).ToString(), Math.Round(circle.Center.Y, n).ToString(),
                    Math.Round(circle.Center.Z, n).ToString(), Math.Round(measure, n).ToString()
                });
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            // The last header follows the same diameter flag used for the measure column.
            var v_columns = new[] { L.STR("Num"), "X", "Y", "Z", diameter ? L.STR("Diameter") : L.STR("Radius") };
            var section = new ReportSection(null, v_columns, v_rows);
            // Centers column 0, the number column.
            section.Centered.Add(0);
            // Shown after the dots are added, so the dots are already in the document while the
            // table is open.
            new TableReportDialog(L.STR("Title"), new List<ReportSection> { section }).Ask(doc);
            return Result.Success;
        }

        /// <summary>
        /// Edits the three option objects through their refs and the sort order through s_order.
        /// Returns true on Enter and false on Escape or any other non-option result.
        /// </summary>
        private bool AskOptions(OptionInteger digits, OptionToggle wide, OptionToggle dots, ref string s_order)
        {
            var go = new GetOption();
            go.SetCommandPrompt(L.STR("Options"));
            go.AcceptNothing(true);
            while (true)
            {
                // Options are re-added on each pass so the list shows the currently chosen sort
                // order.
                go.ClearCommandOptions();
                go.AddOptionInteger(L.STR("nDigits"), ref digits);
                go.AddOptionToggle(L.STR("Output"), ref wide);
                go.AddOptionToggle(L.STR("AddNumDot"), ref dots);
                // AddOptionList returns this option's index, which is compared with OptionIndex
                // below to detect a sort choice.
                int opt_order = go.AddOptionList("Sort", ORDERS, Array.IndexOf(ORDERS, s_order));
                var res = go.Get();
                if (res == GetResult.Nothing) return true;
                if (res != GetResult.Option) return false;
                if (go.OptionIndex() == opt_order)
                    s_order = ORDERS[go.Option().CurrentListOptionIndex];
            }
        }

        /// <summary>
        /// Compares centers axis by axis in the order the string gives. For example, with "YXZ",
        /// (5,0,0) comes before (0,1,0) because Y is compared first. A tie on one axis moves to the
        /// next axis. Centers that match on all three axes compare equal, and List.Sort need not
        /// keep their selection order.
        /// </summary>
        private static void Sort(List<Circle> v_circles, string s_order)
        {
            if (s_order == ORDERS[6]) return;       // NoSort
            v_circles.Sort((one, other) =>
            {
                foreach (char axis in s_order)
                {
                    int compared = Along(one.Center, axis).CompareTo(Along(other.Center, axis));
                    if (compared != 0) return compared;
                }
                return 0;
            });
        }

        /// <summary>
        /// Any character other than 'X' or 'Y' reads the Z coordinate.
        /// </summary>
        private static double Along(Point3d at, char axis) => axis == 'X' ? at.X : axis == 'Y' ? at.Y : at.Z;
    }
}
