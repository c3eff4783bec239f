/*
 * Shows a modeless Eto window that measures the volume of a set of Rhino objects and, when
 * weighing is on, turns that volume into a weight using a density. The user picks a step and a
 * mesh level. The measurement runs on a background task through OverlapVolume.Solids.Measure. A UI
 * timer polls the shared Tally to show progress, and Finish is marshalled back to the UI thread to
 * store the result. Fill turns the stored result into rows of text that feed both the result table
 * and the clipboard. Step, mesh level, density and window position are restored on open and saved
 * again on close.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using galvaVex.Utilities;
using ZensaVan.Localization;

namespace galvaVex.SolidCommands
{
    /// <summary>
    /// Holds the last measured result in the _measured fields. The result table is greyed out
    /// whenever the step or mesh controls no longer match that result. At most one calculation runs
    /// at a time; _running marks it.
    /// </summary>
    internal class OverlapVolumeForm : Form
    {
        /// <summary>
        /// Section name under which the density choice is read from and written to
        /// DensityLibrary.IniPath.
        /// </summary>
        private const string DENSITY_SECTION = "weightdensity";

        /// <summary>
        /// Texts are looked up by key, so Register must fill this before any L.STR call. The
        /// constructor calls it before it builds any control.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        private readonly RhinoDoc _doc;
        /// <summary>
        /// Wraps the chosen objects and supplies Height, Count, Triangles, the preset mesh recipes
        /// and tolerances, and the Measure call used by the worker.
        /// </summary>
        private readonly OverlapVolume.Solids _solids;
        private readonly bool _weigh;

        private readonly NumericStepper _step;
        private readonly Label _layers;
        private readonly DropDown _mesh;
        private readonly Button _adjust;
        private readonly DropDown _density;
        private readonly NumericStepper _densityValue;
        private readonly Label _status;
        private readonly Button _calculate;
        private readonly Button _copy;
        private readonly TableLayout _table;
        private readonly UITimer _timer;
        /// <summary>
        /// Stays empty when the form does not weigh, so the density drop-down is never filled in
        /// that case.
        /// </summary>
        private readonly List<DensityEntry> _library;

        /// <summary>
        /// Rebuilt by Fill on every change. Each entry is caption, value and unit. Copy writes
        /// these rows out, and Finish reads the last row for the weight line.
        /// </summary>
        private readonly List<string[]> _rows = new List<string[]>();
        /// <summary>
        /// Parallel to _rows. These labels are created on the first Fill and reused afterwards, so
        /// the row count must not change between calls.
        /// </summary>
        private readonly List<Label> _values = new List<Label>();
        private readonly List<Label> _units = new List<Label>();

        /// <summary>
        /// Non-null only while a calculation runs. The Calculate button, F5 and F6 all test it to
        /// decide between starting, stopping and closing.
        /// </summary>
        private CancellationTokenSource _running;
        /// <summary>
        /// Counters written by the worker and read by Progress on the UI thread. The field is null
        /// when no calculation is running.
        /// </summary>
        private OverlapVolume.Tally _tally;
        private double _measuredStep = double.NaN;
        /// <summary>
        /// NaN until the first successful calculation. Fill, Stale and Copy all treat NaN as "no
        /// result yet".
        /// </summary>
        private double _measuredVolume = double.NaN;
        /// <summary>
        /// Recipe key of the mesh the stored volume was measured with. Stale compares it with the
        /// current recipe.
        /// </summary>
        private string _measuredMesh;
        private string _measuredMeshName;
        private string _measuredMeshNote;
        /// <summary>
        /// Set in OnClosed so that a Finish call still queued after the window closes leaves the
        /// disposed controls alone.
        /// </summary>
        private bool _closed;

        /// <summary>
        /// Show returns at once, so the form stays open beside Rhino while commands continue.
        /// Owning it to the main window keeps it tied to that window.
        /// </summary>
        public static void Open(RhinoDoc doc, List<RhinoObject> v_objects, string s_title, bool b_weigh)
        {
            OverlapVolumeForm w_form = new OverlapVolumeForm(doc, v_objects, s_title, b_weigh);
            w_form.Owner = RhinoEtoApp.MainWindow;
            w_form.Show();
        }

        private OverlapVolumeForm(RhinoDoc doc, List<RhinoObject> v_objects, string s_title, bool b_weigh)
        {
            Resizable = false;
            Maximizable = false;
            Minimizable = false;
            Register();

            Title = s_title;
            _doc = doc;
            _solids = new OverlapVolume.Solids(v_objects);
            _weigh = b_weigh;
            // Without weighing, the library stays empty and Density reports 0, so the weight rows
            // are never built.
            _library = b_weigh ? DensityLibrary.Load() : new List<DensityEntry>();

            _step = new NumericStepper { DecimalPlaces = 2, MinValue = 0.01, Increment = 0.1, Width = 90 };
            // The saved step is raised to the stepper's minimum, so a stored 0 or a negative value
            // opens as 0.01.
            _step.Value = Math.Max(0.01, OverlapVolume.SavedStep());
            // A new step changes the layer count shown beside it and may make the shown result out
            // of date.
            _step.ValueChanged += delegate { Count(); Stale(); };

            _layers = new Label { VerticalAlignment = VerticalAlignment.Center };

            _mesh = new DropDown { Width = 110 };
            foreach (string s_level in new[] { "Draft", "Normal", "Fine", "Extra fine", "Custom mesh" })
                _mesh.Items.Add(L.STR(s_level));
            // Level turns an index of -1 into 0 wherever the selection is read.
            _mesh.SelectedIndex = OverlapVolume.SavedMeshLevel();
            _mesh.SelectedIndexChanged += delegate
            {
                Note();
                Stale();
            };

            _adjust = new Button { Text = L.STR("Adjust Mesh") };
            _adjust.Click += delegate { OnAdjust(); };
            // Called only after _mesh and _solids exist, because the tooltip reads the selected
            // level and its tolerance.
            Note();

            _density = new DropDown { Width = 190 };
            _densityValue = new NumericStepper { DecimalPlaces = 4, MinValue = 0.0001, Increment = 0.1, Width = 90 };
            // The density controls are filled and wired only when weighing. Otherwise they are
            // never placed in the layout.
            if (_weigh) Densities();

            _status = new Label { TextColor = Colors.Gray, Text = " " };

            _calculate = new Button { Text = L.STR("Calculate") };
            _calculate.Click += delegate { OnCalculate(); };

            _copy = new Button { Text = L.STR("Copy"), Enabled = false };
            _copy.Click += delegate { Copy(); };

            Button w_close = new Button { Text = L.STR("Close") };
            w_close.Click += delegate { Close(); };

            _table = new TableLayout { Spacing = new Size(12, 4) };
            _timer = new UITimer { Interval = 0.1 };
            // F5 in either stepper starts a calculation only when none is running. Unlike the
            // button, it never stops one.
            foreach (NumericStepper step in new[] { _step, _densityValue })
                step.KeyDown += delegate(object sender, KeyEventArgs e)
                {
                    if (e.Key != Keys.F5) return;
                    e.Handled = true;
                    if (_running == null) OnCalculate();
                };
            // RhinoDoc.CloseDocument is a static event and holds a reference to this form until
            // OnClosed removes the handler.
            RhinoDoc.CloseDocument += OnDocumentClosed;
            // Every 0.1 s while a calculation runs, Progress refreshes the status line from the
            // tally.
            _timer.Elapsed += delegate { Progress(); };
            Count();
            // The first Fill creates the table labels and shows "-" for every value until a result
            // exists.
            Fill();

            TableLayout w_fields = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(Caption(L.STR("Step")), _step, _layers, null),
                    new TableRow(Caption(L.STR("Mesh")), _mesh, _adjust, null)
                }
            };
            // The density row appears only when weighing, so the density controls stay off screen
            // otherwise.
            if (_weigh)
                w_fields.Rows.Add(new TableRow(Caption(L.STR("Density")), _density, new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 5,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Items = { _densityValue, new Label { Text = "g/cc" } }
                }, null));
            Content = new TableLayout
            {
                Padding = new Padding(15, 12, 15, 10),
                Spacing = new Size(5, 8),
                Rows =
                {
                    new TableRow(w_fields),
                    new TableRow(new Label { Text = L.STR("Hint"), TextColor = Colors.Gray }),
                    new TableRow(new GroupBox { Padding = new Padding(10, 8), Content = _table }),
                    new TableRow(_status),
                    new TableRow(new TableLayout
                    {
                        Padding = new Padding(0, 10, 0, 0),
                        Spacing = new Size(5, 5),
                        Rows =
                        {
                            new TableRow(null, _calculate, _copy, w_close, null)
                        }
                    })
                }
            };
        }

        /// <summary>
        /// Right-aligned so the captions line up against their controls in the first column.
        /// </summary>
        private static Label Caption(string s_text)
        {
            return new Label { Text = s_text, VerticalAlignment = VerticalAlignment.Center, TextAlignment = TextAlignment.Right };
        }

        /// <summary>
        /// Each key maps culture names to display text. "{0}" and "{1}" are filled from the
        /// arguments passed to L.STR. "Custom mesh" and "Custom density" are separate keys even
        /// though they share some texts.
        /// </summary>
        private void Register()
        {
            L.RegSTR("Step", new (string, string)[]
            {
                ("en-US", "Step:"),
                ("ko-KR", "간격:"),
                ("ja-JP", "間隔:"),
                ("zh-CN", "间距:"),
                ("zh-TW", "間距:"),
                ("fr-FR", "Pas :"),
                ("de-DE", "Schritt:"),
                ("it-IT", "Passo:"),
                ("es-ES", "Paso:"),
                ("cs-CZ", "Krok:"),
                ("pl-PL", "Krok:"),
                ("pt-PT", "Passo:"),
                ("pt-BR", "Passo:"),
                ("ru-RU", "Шаг:")
            });
            L.RegSTR("Mesh", new (string, string)[]
            {
                ("en-US", "Mesh:"),
                ("ko-KR", "메시:"),
                ("ja-JP", "メッシュ:"),
                ("zh-CN", "网格:"),
                ("zh-TW", "網格:"),
                ("fr-FR", "Maillage :"),
                ("de-DE", "Netz:"),
                ("it-IT", "Mesh:"),
                ("es-ES", "Malla:"),
                ("cs-CZ", "Síť:"),
                ("pl-PL", "Siatka:"),
                ("pt-PT", "Malha:"),
                ("pt-BR", "Malha:"),
                ("ru-RU", "Сетка:")
            });
            L.RegSTR("Density", new (string, string)[]
            {
                ("en-US", "Density:"),
                ("ko-KR", "밀도:"),
                ("ja-JP", "密度:"),
                ("zh-CN", "密度:"),
                ("zh-TW", "密度:"),
                ("fr-FR", "Densité :"),
                ("de-DE", "Dichte:"),
                ("it-IT", "Densità:"),
                ("es-ES", "Densidad:"),
                ("cs-CZ", "Hustota:"),
                ("pl-PL", "Gęstość:"),
                ("pt-PT", "Densidade:"),
                ("pt-BR", "Densidade:"),
                ("ru-RU", "Плотность:")
            });
            L.RegSTR("Draft", new (string, string)[]
            {
                ("en-US", "Draft"),
                ("ko-KR", "거칠게"),
                ("ja-JP", "粗い"),
                ("zh-CN", "粗略"),
                ("zh-TW", "粗略"),
                ("fr-FR", "Ébauche"),
                ("de-DE", "Grob"),
                ("it-IT", "Bozza"),
                ("es-ES", "Borrador"),
                ("cs-CZ", "Hrubý"),
                ("pl-PL", "Szkic"),
                ("pt-PT", "Rascunho"),
                ("pt-BR", "Rascunho"),
                ("ru-RU", "Черновой")
            });
            L.RegSTR("Normal", new (string, string)[]
            {
                ("en-US", "Normal"),
                ("ko-KR", "보통"),
                ("ja-JP", "標準"),
                ("zh-CN", "标准"),
                ("zh-TW", "標準"),
                ("fr-FR", "Normal"),
                ("de-DE", "Normal"),
                ("it-IT", "Normale"),
                ("es-ES", "Normal"),
                ("cs-CZ", "Normální"),
                ("pl-PL", "Normalny"),
                ("pt-PT", "Normal"),
                ("pt-BR", "Normal"),
                ("ru-RU", "Обычный")
            });
            L.RegSTR("Fine", new (string, string)[]
            {
                ("en-US", "Fine"),
                ("ko-KR", "촘촘하게"),
                ("ja-JP", "細かい"),
                ("zh-CN", "精细"),
                ("zh-TW", "精細"),
                ("fr-FR", "Fin"),
                ("de-DE", "Fein"),
                ("it-IT", "Fine"),
                ("es-ES", "Fino"),
                ("cs-CZ", "Jemný"),
                ("pl-PL", "Dokładny"),
                ("pt-PT", "Fino"),
                ("pt-BR", "Fino"),
                ("ru-RU", "Точный")
            });
            L.RegSTR("Extra fine", new (string, string)[]
            {
                ("en-US", "Extra fine"),
                ("ko-KR", "아주 촘촘하게"),
                ("ja-JP", "非常に細かい"),
                ("zh-CN", "极精细"),
                ("zh-TW", "極精細"),
                ("fr-FR", "Très fin"),
                ("de-DE", "Extrafein"),
                ("it-IT", "Extra fine"),
                ("es-ES", "Extrafino"),
                ("cs-CZ", "Velmi jemný"),
                ("pl-PL", "Bardzo dokładny"),
                ("pt-PT", "Extrafino"),
                ("pt-BR", "Extrafino"),
                ("ru-RU", "Очень точный")
            });
            L.RegSTR("Custom mesh", new (string, string)[]
            {
                ("en-US", "Custom"),
                ("ko-KR", "사용자 지정"),
                ("ja-JP", "カスタム"),
                ("zh-CN", "自定义"),
                ("zh-TW", "自訂"),
                ("fr-FR", "Personnalisé"),
                ("de-DE", "Benutzerdefiniert"),
                ("it-IT", "Personalizzato"),
                ("es-ES", "Personalizado"),
                ("cs-CZ", "Vlastní"),
                ("pl-PL", "Niestandardowy"),
                ("pt-PT", "Personalizado"),
                ("pt-BR", "Personalizado"),
                ("ru-RU", "Другое")
            });
            L.RegSTR("Custom density", new (string, string)[]
            {
                ("en-US", "Custom"),
                ("ko-KR", "사용자 지정"),
                ("ja-JP", "カスタム"),
                ("zh-CN", "自定义"),
                ("zh-TW", "自訂"),
                ("fr-FR", "Personnalisé"),
                ("de-DE", "Benutzerdefiniert"),
                ("it-IT", "Personalizzato"),
                ("es-ES", "Personalizado"),
                ("cs-CZ", "Vlastní"),
                ("pl-PL", "Niestandardowy"),
                ("pt-PT", "Personalizado"),
                ("pt-BR", "Personalizado"),
                ("ru-RU", "Другое")
            });
            L.RegSTR("Adjust Mesh", new (string, string)[]
            {
                ("en-US", "Adjust Mesh"),
                ("ko-KR", "메시 조정"),
                ("ja-JP", "メッシュを調整"),
                ("zh-CN", "调整网格"),
                ("zh-TW", "調整網格"),
                ("fr-FR", "Ajuster le maillage"),
                ("de-DE", "Netz anpassen"),
                ("it-IT", "Regola mesh"),
                ("es-ES", "Ajustar malla"),
                ("cs-CZ", "Upravit síť"),
                ("pl-PL", "Dostosuj siatkę"),
                ("pt-PT", "Ajustar malha"),
                ("pt-BR", "Ajustar malha"),
                ("ru-RU", "Настроить сетку")
            });
            // Mesh tooltip and table note for a preset level. {0} gets the tolerance together with
            // the unit name.
            L.RegSTR("Deviation {0}", new (string, string)[]
            {
                ("en-US", "±{0}"),
                ("ko-KR", "±{0}"),
                ("ja-JP", "±{0}"),
                ("zh-CN", "±{0}"),
                ("zh-TW", "±{0}"),
                ("fr-FR", "±{0}"),
                ("de-DE", "±{0}"),
                ("it-IT", "±{0}"),
                ("es-ES", "±{0}"),
                ("cs-CZ", "±{0}"),
                ("pl-PL", "±{0}"),
                ("pt-PT", "±{0}"),
                ("pt-BR", "±{0}"),
                ("ru-RU", "±{0}")
            });
            L.RegSTR("Rhino density {0}", new (string, string)[]
            {
                ("en-US", "density {0}"),
                ("ko-KR", "밀도 {0}"),
                ("ja-JP", "密度 {0}"),
                ("zh-CN", "密度 {0}"),
                ("zh-TW", "密度 {0}"),
                ("fr-FR", "densité {0}"),
                ("de-DE", "Dichte {0}"),
                ("it-IT", "densità {0}"),
                ("es-ES", "densidad {0}"),
                ("cs-CZ", "hustota {0}"),
                ("pl-PL", "gęstość {0}"),
                ("pt-PT", "densidade {0}"),
                ("pt-BR", "densidade {0}"),
                ("ru-RU", "плотность {0}")
            });
            L.RegSTR("Hint", new (string, string)[]
            {
                ("en-US", "A finer mesh gives a more accurate result."),
                ("ko-KR", "메시가 촘촘할수록 정확합니다."),
                ("ja-JP", "メッシュが細かいほど結果は正確になります。"),
                ("zh-CN", "网格越精细,结果越准确。"),
                ("zh-TW", "網格越精細,結果越準確。"),
                ("fr-FR", "Un maillage plus fin donne un résultat plus précis."),
                ("de-DE", "Ein feineres Netz liefert ein genaueres Ergebnis."),
                ("it-IT", "Una mesh più fine dà un risultato più accurato."),
                ("es-ES", "Una malla más fina da un resultado más preciso."),
                ("cs-CZ", "Jemnější síť dává přesnější výsledek."),
                ("pl-PL", "Drobniejsza siatka daje dokładniejszy wynik."),
                ("pt-PT", "Uma malha mais fina dá um resultado mais preciso."),
                ("pt-BR", "Uma malha mais fina dá um resultado mais preciso."),
                ("ru-RU", "Чем мельче сетка, тем точнее результат.")
            });
            L.RegSTR("{0} layers", new (string, string)[]
            {
                ("en-US", "{0} layers"),
                ("ko-KR", "단면 {0}개"),
                ("ja-JP", "{0} 層"),
                ("zh-CN", "{0} 层"),
                ("zh-TW", "{0} 層"),
                ("fr-FR", "{0} couches"),
                ("de-DE", "{0} Schichten"),
                ("it-IT", "{0} strati"),
                ("es-ES", "{0} capas"),
                ("cs-CZ", "{0} vrstev"),
                ("pl-PL", "{0} warstw"),
                ("pt-PT", "{0} camadas"),
                ("pt-BR", "{0} camadas"),
                ("ru-RU", "Слоёв: {0}")
            });
            L.RegSTR("Calculate", new (string, string)[]
            {
                ("en-US", "Calculate"),
                ("ko-KR", "계산"),
                ("ja-JP", "計算"),
                ("zh-CN", "计算"),
                ("zh-TW", "計算"),
                ("fr-FR", "Calculer"),
                ("de-DE", "Berechnen"),
                ("it-IT", "Calcola"),
                ("es-ES", "Calcular"),
                ("cs-CZ", "Vypočítat"),
                ("pl-PL", "Oblicz"),
                ("pt-PT", "Calcular"),
                ("pt-BR", "Calcular"),
                ("ru-RU", "Расчёт")
            });
            L.RegSTR("Stop", new (string, string)[]
            {
                ("en-US", "Stop"),
                ("ko-KR", "멈춤"),
                ("ja-JP", "停止"),
                ("zh-CN", "停止"),
                ("zh-TW", "停止"),
                ("fr-FR", "Arrêter"),
                ("de-DE", "Stopp"),
                ("it-IT", "Stop"),
                ("es-ES", "Detener"),
                ("cs-CZ", "Zastavit"),
                ("pl-PL", "Zatrzymaj"),
                ("pt-PT", "Parar"),
                ("pt-BR", "Parar"),
                ("ru-RU", "Стоп")
            });
            // The label names Ctrl+C because OnKeyDown sends that key to the same Copy method.
            L.RegSTR("Copy", new (string, string)[]
            {
                ("en-US", "Copy Ctrl+C"),
                ("ko-KR", "복사 Ctrl+C"),
                ("ja-JP", "コピー Ctrl+C"),
                ("zh-CN", "复制 Ctrl+C"),
                ("zh-TW", "複製 Ctrl+C"),
                ("fr-FR", "Copier Ctrl+C"),
                ("de-DE", "Kopieren Ctrl+C"),
                ("it-IT", "Copia Ctrl+C"),
                ("es-ES", "Copiar Ctrl+C"),
                ("cs-CZ", "Kopírovat Ctrl+C"),
                ("pl-PL", "Kopiuj Ctrl+C"),
                ("pt-PT", "Copiar Ctrl+C"),
                ("pt-BR", "Copiar Ctrl+C"),
                ("ru-RU", "Копировать Ctrl+C")
            });
            L.RegSTR("Close", new (string, string)[]
            {
                ("en-US", "Close"),
                ("ko-KR", "닫기"),
                ("ja-JP", "閉じる"),
                ("zh-CN", "关闭"),
                ("zh-TW", "關閉"),
                ("fr-FR", "Fermer"),
                ("de-DE", "Schließen"),
                ("it-IT", "Chiudi"),
                ("es-ES", "Cerrar"),
                ("cs-CZ", "Zavřít"),
                ("pl-PL", "Zamknij"),
                ("pt-PT", "Fechar"),
                ("pt-BR", "Fechar"),
                ("ru-RU", "Закрыть")
            });
            L.RegSTR("Meshing", new (string, string)[]
            {
                ("en-US", "Meshing..."),
                ("ko-KR", "메시 변환중..."),
                ("ja-JP", "メッシュ化中..."),
                ("zh-CN", "正在网格化..."),
                ("zh-TW", "正在網格化..."),
                ("fr-FR", "Maillage en cours..."),
                ("de-DE", "Vernetzung..."),
                ("it-IT", "Creazione mesh..."),
                ("es-ES", "Creando malla..."),
                ("cs-CZ", "Vytváření sítě..."),
                ("pl-PL", "Siatkowanie..."),
                ("pt-PT", "A criar malha..."),
                ("pt-BR", "A criar malha..."),
                ("ru-RU", "Построение сетки...")
            });
            L.RegSTR("Calculating {0}%", new (string, string)[]
            {
                ("en-US", "Calculating... {0}%"),
                ("ko-KR", "계산중... {0}%"),
                ("ja-JP", "計算中... {0}%"),
                ("zh-CN", "计算中... {0}%"),
                ("zh-TW", "計算中... {0}%"),
                ("fr-FR", "Calcul... {0}%"),
                ("de-DE", "Berechnung... {0}%"),
                ("it-IT", "Calcolo... {0}%"),
                ("es-ES", "Calculando... {0}%"),
                ("cs-CZ", "Výpočet... {0}%"),
                ("pl-PL", "Obliczanie... {0}%"),
                ("pt-PT", "A calcular... {0}%"),
                ("pt-BR", "A calcular... {0}%"),
                ("ru-RU", "Расчёт... {0}%")
            });
            // Status after a successful run. {0} is seconds rounded to two places and {1} is the
            // triangle count from _solids.
            L.RegSTR("Done {0} s {1} triangles", new (string, string)[]
            {
                ("en-US", "Done in {0} s · {1} triangles"),
                ("ko-KR", "{0}초 걸렸습니다 · 삼각형 {1}개"),
                ("ja-JP", "{0} 秒で完了 · 三角形 {1} 個"),
                ("zh-CN", "用时 {0} 秒 · {1} 个三角形"),
                ("zh-TW", "耗時 {0} 秒 · {1} 個三角形"),
                ("fr-FR", "Terminé en {0} s · {1} triangles"),
                ("de-DE", "Fertig in {0} s · {1} Dreiecke"),
                ("it-IT", "Fatto in {0} s · {1} triangoli"),
                ("es-ES", "Hecho en {0} s · {1} triángulos"),
                ("cs-CZ", "Hotovo za {0} s · {1} trojúhelníků"),
                ("pl-PL", "Gotowe w {0} s · {1} trójkątów"),
                ("pt-PT", "Concluído em {0} s · {1} triângulos"),
                ("pt-BR", "Concluído em {0} s · {1} triângulos"),
                ("ru-RU", "Готово за {0} с · треугольников: {1}")
            });
            L.RegSTR("Stopped", new (string, string)[]
            {
                ("en-US", "Stopped."),
                ("ko-KR", "멈췄습니다."),
                ("ja-JP", "停止しました。"),
                ("zh-CN", "已停止。"),
                ("zh-TW", "已停止。"),
                ("fr-FR", "Arrêté."),
                ("de-DE", "Gestoppt."),
                ("it-IT", "Interrotto."),
                ("es-ES", "Detenido."),
                ("cs-CZ", "Zastaveno."),
                ("pl-PL", "Zatrzymano."),
                ("pt-PT", "Parado."),
                ("pt-BR", "Parado."),
                ("ru-RU", "Остановлено.")
            });
            // Shown when Measure returns NaN or fails for a reason other than cancellation.
            L.RegSTR("No mesh", new (string, string)[]
            {
                ("en-US", "Could not mesh the selected objects."),
                ("ko-KR", "선택한 개체를 메시로 바꾸지 못했습니다."),
                ("ja-JP", "選択したオブジェクトをメッシュ化できませんでした。"),
                ("zh-CN", "无法为所选物件创建网格。"),
                ("zh-TW", "無法為所選物件建立網格。"),
                ("fr-FR", "Impossible de mailler les objets sélectionnés."),
                ("de-DE", "Die gewählten Objekte konnten nicht vernetzt werden."),
                ("it-IT", "Impossibile creare la mesh degli oggetti selezionati."),
                ("es-ES", "No se pudo crear la malla de los objetos seleccionados."),
                ("cs-CZ", "Vybrané objekty se nepodařilo převést na síť."),
                ("pl-PL", "Nie udało się utworzyć siatki z wybranych obiektów."),
                ("pt-PT", "Não foi possível criar a malha dos objetos selecionados."),
                ("pt-BR", "Não foi possível criar a malha dos objetos selecionados."),
                ("ru-RU", "Не удалось построить сетку для выбранных объектов.")
            });
            // Shown by Stale when the step or mesh no longer matches the stored result.
            L.RegSTR("Changed", new (string, string)[]
            {
                ("en-US", "Settings changed — press Calculate."),
                ("ko-KR", "설정이 바뀌었습니다 — 계산을 누르세요."),
                ("ja-JP", "設定が変更されました — 計算を押してください。"),
                ("zh-CN", "设置已更改 — 请按“计算”。"),
                ("zh-TW", "設定已變更 — 請按「計算」。"),
                ("fr-FR", "Paramètres modifiés — cliquez sur Calculer."),
                ("de-DE", "Einstellungen geändert — auf Berechnen klicken."),
                ("it-IT", "Impostazioni modificate — premere Calcola."),
                ("es-ES", "Ajustes modificados — pulse Calcular."),
                ("cs-CZ", "Nastavení se změnilo — stiskněte Vypočítat."),
                ("pl-PL", "Ustawienia zmieniono — naciśnij Oblicz."),
                ("pt-PT", "Definições alteradas — prima Calcular."),
                ("pt-BR", "Definições alteradas — prima Calcular."),
                ("ru-RU", "Настройки изменены — нажмите «Расчёт».")
            });
            L.RegSTR("Objects", new (string, string)[]
            {
                ("en-US", "Objects"),
                ("ko-KR", "개체 수"),
                ("ja-JP", "オブジェクト数"),
                ("zh-CN", "物件数"),
                ("zh-TW", "物件數"),
                ("fr-FR", "Objets"),
                ("de-DE", "Objekte"),
                ("it-IT", "Oggetti"),
                ("es-ES", "Objetos"),
                ("cs-CZ", "Objekty"),
                ("pl-PL", "Obiekty"),
                ("pt-PT", "Objetos"),
                ("pt-BR", "Objetos"),
                ("ru-RU", "Объекты")
            });
            L.RegSTR("Step used", new (string, string)[]
            {
                ("en-US", "Step"),
                ("ko-KR", "간격"),
                ("ja-JP", "間隔"),
                ("zh-CN", "间距"),
                ("zh-TW", "間距"),
                ("fr-FR", "Pas"),
                ("de-DE", "Schritt"),
                ("it-IT", "Passo"),
                ("es-ES", "Paso"),
                ("cs-CZ", "Krok"),
                ("pl-PL", "Krok"),
                ("pt-PT", "Passo"),
                ("pt-BR", "Passo"),
                ("ru-RU", "Шаг")
            });
            L.RegSTR("Mesh used", new (string, string)[]
            {
                ("en-US", "Mesh"),
                ("ko-KR", "메시"),
                ("ja-JP", "メッシュ"),
                ("zh-CN", "网格"),
                ("zh-TW", "網格"),
                ("fr-FR", "Maillage"),
                ("de-DE", "Netz"),
                ("it-IT", "Mesh"),
                ("es-ES", "Malla"),
                ("cs-CZ", "Síť"),
                ("pl-PL", "Siatka"),
                ("pt-PT", "Malha"),
                ("pt-BR", "Malha"),
                ("ru-RU", "Сетка")
            });
            L.RegSTR("Volume", new (string, string)[]
            {
                ("en-US", "Volume"),
                ("ko-KR", "부피"),
                ("ja-JP", "体積"),
                ("zh-CN", "体积"),
                ("zh-TW", "體積"),
                ("fr-FR", "Volume"),
                ("de-DE", "Volumen"),
                ("it-IT", "Volume"),
                ("es-ES", "Volumen"),
                ("cs-CZ", "Objem"),
                ("pl-PL", "Objętość"),
                ("pt-PT", "Volume"),
                ("pt-BR", "Volume"),
                ("ru-RU", "Объём")
            });
            L.RegSTR("Density used", new (string, string)[]
            {
                ("en-US", "Density"),
                ("ko-KR", "밀도"),
                ("ja-JP", "密度"),
                ("zh-CN", "密度"),
                ("zh-TW", "密度"),
                ("fr-FR", "Densité"),
                ("de-DE", "Dichte"),
                ("it-IT", "Densità"),
                ("es-ES", "Densidad"),
                ("cs-CZ", "Hustota"),
                ("pl-PL", "Gęstość"),
                ("pt-PT", "Densidade"),
                ("pt-BR", "Densidade"),
                ("ru-RU", "Плотность")
            });
            L.RegSTR("Weight", new (string, string)[]
            {
                ("en-US", "Weight"),
                ("ko-KR", "무게"),
                ("ja-JP", "重量"),
                ("zh-CN", "重量"),
                ("zh-TW", "重量"),
                ("fr-FR", "Poids"),
                ("de-DE", "Gewicht"),
                ("it-IT", "Peso"),
                ("es-ES", "Peso"),
                ("cs-CZ", "Hmotnost"),
                ("pl-PL", "Waga"),
                ("pt-PT", "Peso"),
                ("pt-BR", "Peso"),
                ("ru-RU", "Вес")
            });
            // Written to the Rhino command line by Finish, with the unit name in plural,
            // unabbreviated form.
            L.RegSTR("Volume = {0} cubic {1}", new (string, string)[]
            {
                ("en-US", "Volume = {0} cubic {1}"),
                ("ko-KR", "부피 = {0} cubic {1}"),
                ("ja-JP", "体積 = {0} 立方{1}"),
                ("zh-CN", "体积 = {0} 立方{1}"),
                ("zh-TW", "體積 = {0} 立方{1}"),
                ("fr-FR", "Volume = {0} {1} cubes"),
                ("de-DE", "Volumen = {0} {1} kubisch"),
                ("it-IT", "Volume = {0} {1} cubici"),
                ("es-ES", "Volumen = {0} {1} cúbicos"),
                ("cs-CZ", "Objem = {0} {1} krychlových"),
                ("pl-PL", "Objętość = {0} {1} sześciennych"),
                ("pt-PT", "Volume = {0} {1} cúbicos"),
                ("pt-BR", "Volume = {0} {1} cúbicos"),
                ("ru-RU", "Объём = {0} кубических {1}")
            });
            L.RegSTR("Weight = {0} {1}", new (string, string)[]
            {
                ("en-US", "Weight = {0} {1}"),
                ("ko-KR", "무게 = {0} {1}"),
                ("ja-JP", "重量 = {0} {1}"),
                ("zh-CN", "重量 = {0} {1}"),
                ("zh-TW", "重量 = {0} {1}"),
                ("fr-FR", "Poids = {0} {1}"),
                ("de-DE", "Gewicht = {0} {1}"),
                ("it-IT", "Peso = {0} {1}"),
                ("es-ES", "Peso = {0} {1}"),
                ("cs-CZ", "Hmotnost = {0} {1}"),
                ("pl-PL", "Masa = {0} {1}"),
                ("pt-PT", "Peso = {0} {1}"),
                ("pt-BR", "Peso = {0} {1}"),
                ("ru-RU", "Вес = {0} {1}")
            });
            // Shown by OnAdjust when another command is active, in which case the mesh adjustment
            // is not opened.
            L.RegSTR("Command running", new (string, string)[]
            {
                ("en-US", "Finish the running command first."),
                ("ko-KR", "실행 중인 명령을 먼저 끝내세요."),
                ("ja-JP", "実行中のコマンドを先に終了してください。"),
                ("zh-CN", "请先结束正在运行的命令。"),
                ("zh-TW", "請先結束執行中的指令。"),
                ("fr-FR", "Terminez d'abord la commande en cours."),
                ("de-DE", "Zuerst den laufenden Befehl beenden."),
                ("it-IT", "Terminare prima il comando in esecuzione."),
                ("es-ES", "Termine primero el comando en ejecución."),
                ("cs-CZ", "Nejprve dokončete spuštěný příkaz."),
                ("pl-PL", "Najpierw zakończ uruchomione polecenie."),
                ("pt-PT", "Termine primeiro o comando em execução."),
                ("pt-BR", "Termine primeiro o comando em execução."),
                ("ru-RU", "Сначала завершите выполняемую команду.")
            });
        }

        // ── counting ──────────────────────────────────────────

        private void Count()
        {
            // Passes the objects' height and the current step to LayerCount. The label updates on
            // every step change, even before any calculation.
            _layers.Text = L.STR("{0} layers", OverlapVolume.LayerCount(_solids.Height, _step.Value));
        }

        // ── mesh ──────────────────────────────────────────────

        // The list holds four fixed levels, then this document's analysis mesh (last).
        private int Level
        {
            // SelectedIndex is -1 when nothing is selected. That case is treated as the first
            // level, so Items[Level] and Preset(Level) get a valid index.
            get { return Math.Max(0, _mesh.SelectedIndex); }
        }

        private bool CustomMesh
        {
            // Only the last drop-down item matches OverlapVolume.MESH_CUSTOM. Every other index is
            // a preset taken from _solids.
            get { return Level == OverlapVolume.MESH_CUSTOM; }
        }

        private OverlapVolume.MeshRecipe Recipe()
        {
            // The custom recipe reads the document's analysis meshing settings each time, so
            // changing them through Adjust Mesh changes the Key that Stale compares.
            return CustomMesh ? OverlapVolume.Custom(_doc) : _solids.Preset(Level);
        }

        private void Note()
        {
            _mesh.ToolTip = MeshNote();
        }

        // What the current mesh level is, for the tooltip and the table.
        private string MeshNote()
        {
            // For the custom level, shows the document's analysis relative tolerance to two
            // decimals, or "-" when the document returns no parameters.
            if (CustomMesh)
            {
                MeshingParameters analysis = _doc.GetAnalysisMeshingParameters();
                return L.STR("Rhino density {0}", analysis == null ? "-" : Number(analysis.RelativeTolerance, 2));
            }
            // For a preset, the level's tolerance is rounded to four decimals and followed by the
            // model unit name. For example, 0.012345 becomes "0.0123".
            return L.STR("Deviation {0}", Number(_solids.Tolerance(Level), 4) + " " + _doc.GetUnitSystemName(true, false, true, true));
        }

        private void OnAdjust()
        {
            // AdjustAnalysisMeshes is not opened while another command is running. The status line
            // says so and the selection is left as it was.
            if (Rhino.Commands.Command.InCommand())
            {
                _status.Text = L.STR("Command running");
                return;
            }
            Rhino.Display.VisualAnalysisMode.AdjustAnalysisMeshes(_doc, Rhino.Display.VisualAnalysisMode.RhinoCurvatureColorAnalyisModeId);
            // If custom was already selected, setting the index raises no change event. The
            // explicit Note and Stale calls refresh the tooltip and the stale check for the new
            // settings.
            _mesh.SelectedIndex = OverlapVolume.MESH_CUSTOM;
            Note();
            Stale();
        }

        // ── density ───────────────────────────────────────────

        // The library, then a last line of "Custom", which keeps the number the user typed.
        private void Densities()
        {
            // Library entries keep their order. "Custom" is added last, at index _library.Count,
            // which is the index CustomDensity tests for.
            foreach (DensityEntry w_entry in _library)
                _density.Items.Add(w_entry.Name + " (" + w_entry.Text + ")");
            _density.Items.Add(L.STR("Custom density"));

            string s_ini = DensityLibrary.IniPath;
            // Settings default to the library, using the first entry's name, or an empty name when
            // the library is empty.
            bool b_fromlibrary = ZensaVan.Utilities.UTL.GetSetting(s_ini, DENSITY_SECTION, "fromlibrary", true);
            string s_name = ZensaVan.Utilities.UTL.GetSetting(s_ini, DENSITY_SECTION, "comboselect", _library.Count == 0 ? "" : _library[0].Name);
            int n_index = IndexOf(s_name);

            // Loaded before Pick, which replaces it with the library density whenever a library
            // entry is selected. The value is raised to at least 0.0001.
            _densityValue.Value = Math.Max(0.0001, ZensaVan.Utilities.UTL.GetSetting(s_ini, DENSITY_SECTION, "customvalue", 1.0));
            // A saved name that is missing from the library, or a saved custom choice, selects the
            // last item. For example, with three entries and an unknown name, index 3 ("Custom")
            // is chosen.
            _density.SelectedIndex = b_fromlibrary && n_index >= 0 ? n_index : _library.Count;
            Pick();

            // The handlers are attached only after the initial selection. Fill must not run yet,
            // because _table is created later in the constructor.
            _density.SelectedIndexChanged += delegate
            {
                Pick();
                Fill();
            };
            _densityValue.ValueChanged += delegate { Fill(); };
        }

        private int IndexOf(string s_name)
        {
            // Names are compared case-insensitively and the first match wins. The result is -1
            // when none matches.
            for (int w = 0; w < _library.Count; w++)
                if (string.Equals(_library[w].Name, s_name, StringComparison.OrdinalIgnoreCase)) return w;
            return -1;
        }

        private bool CustomDensity
        {
            // True for "Custom" and also for no selection (-1). The two cases behave the same
            // everywhere.
            get { return _density.SelectedIndex < 0 || _density.SelectedIndex >= _library.Count; }
        }

        private void Pick()
        {
            // For a library entry the stepper is locked and shows that entry's density. Setting
            // the value also fires ValueChanged, which refills the table.
            _densityValue.Enabled = CustomDensity;
            if (!CustomDensity) _densityValue.Value = _library[_density.SelectedIndex].Density;
        }

        private double Density
        {
            // Zero when not weighing, so any weight computed from it would also be zero.
            get { return _weigh ? _densityValue.Value : 0; }
        }

        /// <summary>
        /// Runs only from OnClosed. "customvalue" is written only while Custom is selected, so a
        /// library choice leaves the earlier custom number in the file.
        /// </summary>
        private void RememberDensity()
        {
            if (!_weigh) return;
            string s_ini = DensityLibrary.IniPath;
            ZensaVan.Utilities.UTL.SaveSetting(s_ini, DENSITY_SECTION, "fromlibrary", !CustomDensity);
            ZensaVan.Utilities.UTL.SaveSetting(s_ini, DENSITY_SECTION, "custom", CustomDensity);
            if (CustomDensity)
                ZensaVan.Utilities.UTL.SaveSetting(s_ini, DENSITY_SECTION, "customvalue", _densityValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            else
                ZensaVan.Utilities.UTL.SaveSetting(s_ini, DENSITY_SECTION, "comboselect", _library[_density.SelectedIndex].Name);
        }

        // ── calculation ───────────────────────────────────────

        private void Stale()
        {
            // Does nothing before the first result and during a run, while the step and mesh
            // controls are disabled.
            if (double.IsNaN(_measuredVolume) || _running != null) return;
            // The step is compared with a 1e-12 tolerance and the mesh by recipe key. Density is
            // not checked, because Fill recomputes the weight from the stored volume.
            bool b_stale = Math.Abs(_step.Value - _measuredStep) > 1e-12 || Recipe().Key != _measuredMesh;
            // Greys the table while it shows a result for other settings, and enables it again
            // once the step and mesh match again.
            _table.Enabled = !b_stale;
            if (b_stale) _status.Text = L.STR("Changed");
        }

        private void OnCalculate()
        {
            // While running, the same button acts as Stop. It only cancels, and Finish restores
            // the controls when the task ends.
            if (_running != null)
            {
                _running.Cancel();
                return;
            }
            double f_step = _step.Value;
            // The stepper's minimum normally keeps the step above zero. This check stops a zero
            // step from ever reaching Measure.
            if (f_step <= 0) return;

            // Recipe, name and note are captured here on the UI thread, so Finish records what was
            // actually measured even though it runs later.
            OverlapVolume.MeshRecipe recipe = Recipe();
            string s_name = _mesh.Items[Level].Text;
            string s_note = MeshNote();

            // Step and level are saved at the start of every run as well as on close.
            OverlapVolume.RememberStep(f_step);
            OverlapVolume.RememberMeshLevel(Level);

            // A fresh token source and tally for each run, so a late Finish from an earlier run
            // cannot share them.
            CancellationTokenSource cancel = new CancellationTokenSource();
            OverlapVolume.Tally w_tally = new OverlapVolume.Tally();
            _running = cancel;
            _tally = w_tally;
            _calculate.Text = L.STR("Stop");
            // The density controls stay enabled during a run, since changing them only refills the
            // table.
            _step.Enabled = _mesh.Enabled = _adjust.Enabled = false;
            _copy.Enabled = false;
            _status.Text = L.STR("Meshing");
            _timer.Start();
            Stopwatch w_watch = Stopwatch.StartNew();

            // Measure runs on the thread pool. ContinueWith fires whether the task succeeds, fails
            // or is cancelled, and AsyncInvoke moves Finish back onto the UI thread with this
            // run's captured values.
            System.Threading.Tasks.Task.Run(() => _solids.Measure(f_step, recipe, cancel.Token, w_tally), cancel.Token)
                .ContinueWith(task => Application.Instance.AsyncInvoke(() => Finish(task, f_step, recipe.Key, s_name, s_note, w_watch)));
        }

        private void Progress()
        {
            // Reads the field once into a local because Finish may set it to null between ticks.
            OverlapVolume.Tally w_tally = _tally;
            if (w_tally == null) return;
            // The worker updates these counters, so Volatile reads are used. A Total of 0 or less
            // means meshing has not finished yet.
            int n_total = Volatile.Read(in w_tally.Total);
            // Integer division: with Done 37 and Total 120, the status shows 100 * 37 / 120 = 30%.
            _status.Text = n_total <= 0 ? L.STR("Meshing") : L.STR("Calculating {0}%", 100 * Volatile.Read(in w_tally.Done) / n_total);
        }

        private void Finish(System.Threading.Tasks.Task<double> task, double f_step, string s_key, string s_name, string s_note, Stopwatch w_watch)
        {
            // Run state is cleared before the _closed check, so the timer is stopped and _running
            // is released even after the window has closed.
            _timer.Stop();
            _running = null;
            _tally = null;
            if (_closed) return;
            _calculate.Text = L.STR("Calculate");
            _step.Enabled = _mesh.Enabled = _adjust.Enabled = true;

            // Cancellation can come back as a Canceled task or as a fault wrapping
            // OperationCanceledException. Both keep the earlier result, and Stale checks it
            // against the current controls again.
            if (task.IsCanceled || (task.IsFaulted && task.Exception?.GetBaseException() is OperationCanceledException))
            {
                _status.Text = L.STR("Stopped");
                Stale();
                return;
            }
            // Any other fault is treated like a NaN volume. The earlier result and the table state
            // are left unchanged.
            double f_volume = task.IsFaulted ? double.NaN : task.Result;
            if (double.IsNaN(f_volume))
            {
                _status.Text = L.STR("No mesh");
                return;
            }

            // The new result replaces the stored one only on success. Fill then shows it with the
            // step and mesh that were captured when the run started.
            _measuredStep = f_step;
            _measuredVolume = f_volume;
            _measuredMesh = s_key;
            _measuredMeshName = s_name;
            _measuredMeshNote = s_note;
            Fill();

            _table.Enabled = true;
            _copy.Enabled = true;
            // Elapsed seconds are rounded to two places. The triangle count uses group separators,
            // so 12345 shows as "12,345".
            _status.Text = L.STR("Done {0} s {1} triangles", Math.Round(w_watch.Elapsed.TotalSeconds, 2).ToString(System.Globalization.CultureInfo.InvariantCulture), _solids.Triangles.ToString("N0", System.Globalization.CultureInfo.InvariantCulture));
            // Called after the status is set, so a result that already differs from the current
            // controls is flagged at once.
            Stale();

            RhinoApp.WriteLine(L.STR("Volume = {0} cubic {1}", Number(f_volume, Digits), _doc.GetUnitSystemName(true, false, false, false)));
            if (_weigh)
                RhinoApp.WriteLine(L.STR("Weight = {0} {1}", _rows[_rows.Count - 1][1], _rows[_rows.Count - 1][2]));
        }

        private int Digits
        {
            // One more decimal than ToleranceDigits gives. If that returns 3, values show 4
            // decimals.
            get { return ToleranceDigits.Of(_doc) + 1; }
        }

        /// <summary>
        /// Rebuilds every row string from the stored result and the current density. Rows with no
        /// result show "-".
        /// </summary>
        private void Fill()
        {
            int n_digits = Digits;
            string s_unit = _doc.GetUnitSystemName(true, false, true, true);
            bool b_done = !double.IsNaN(_measuredVolume);

            _rows.Clear();
            // The object count is shown even before any calculation.
            _rows.Add(new[] { L.STR("Objects"), _solids.Count.ToString(System.Globalization.CultureInfo.InvariantCulture), "" });
            _rows.Add(new[] { L.STR("Step used"), b_done ? Number(_measuredStep, n_digits) : "-", s_unit });
            _rows.Add(new[] { L.STR("Mesh used"), b_done ? _measuredMeshName : "-", b_done ? _measuredMeshNote : "" });
            _rows.Add(new[] { L.STR("Volume"), b_done ? Number(_measuredVolume, n_digits) : "-", s_unit + "³" });
            if (_weigh)
            {
                // The weight works in cubic centimetres, whatever the document's unit.
                double f_cm = SolidVolume.ToCentimetres(_doc);
                // The stored volume is in cubed document units, so the length factor is cubed.
                // With a factor of 0.1, a volume of 2500 gives 2500 × 0.001 = 2.5 cc.
                double f_cc = _measuredVolume * f_cm * f_cm * f_cm;
                // Grams are cubic centimetres times g/cc. Before any result the volume is NaN, so
                // the weight is NaN too and its row shows "-".
                double f_weight = f_cc * Density;
                // Values above 1000 g switch to kilograms. 2500 g shows as 2.5 Kg, while exactly
                // 1000 stays in grams.
                bool b_kg = f_weight > 1000;

                _rows.Add(new[] { L.STR("Volume"), b_done ? Number(f_cc, n_digits) : "-", "cc" });
                // The density row always shows the current density, with or without a result.
                _rows.Add(new[] { L.STR("Density used"), Number(Density, 4), "g/cc" });
                _rows.Add(new[] { L.STR("Weight"), b_done ? Number(b_kg ? f_weight / 1000 : f_weight, n_digits) : "-", b_done && b_kg ? "Kg" : "g" });
            }

            // Labels and captions are created once, from the rows of the first call. Later calls
            // update only the value and unit texts.
            if (_values.Count == 0)
                foreach (string[] w_row in _rows)
                {
                    Label w_value = new Label { TextAlignment = TextAlignment.Right, Width = 120 };
                    Label w_unit = new Label { Width = 90 };
                    _values.Add(w_value);
                    _units.Add(w_unit);
                    _table.Rows.Add(new TableRow(new Label { Text = w_row[0] }, w_value, w_unit, null));
                }
            // Both counts are checked, so a longer row list can never index past the labels.
            for (int w = 0; w < _rows.Count && w < _values.Count; w++)
            {
                _values[w].Text = _rows[w][1];
                _units[w].Text = _rows[w][2];
            }
        }

        private static string Number(double f_value, int n_digits)
        {
            // Math.Round accepts only 0 to 15 decimals, so the count is clamped into that range
            // first.
            int n_clamped = Math.Max(0, Math.Min(15, n_digits));
            // Invariant culture always writes a dot as the decimal separator, which keeps the
            // commas in Copy's output unambiguous. Math.Round(1.23456, 2) gives "1.23".
            string s_number = Math.Round(f_value, n_clamped).ToString(System.Globalization.CultureInfo.InvariantCulture);
            return s_number;
        }

        private void Copy()
        {
            // Nothing is copied before the first result, though the Copy button and Ctrl+C both
            // reach here.
            if (double.IsNaN(_measuredVolume)) return;
            System.Text.StringBuilder w_text = new System.Text.StringBuilder();
            foreach (string[] w_row in _rows)
                w_text.AppendLine(string.Join(",", w_row));
            Clipboard.Instance.Text = w_text.ToString();
        }

        // F6 stops a running count, or else closes the form; Ctrl+C copies the result.
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Keys.F6)
            {
                e.Handled = true;
                if (_running != null) _running.Cancel();
                else Close();
                return;
            }
            // Only Ctrl alone counts. Ctrl+Shift+C falls through to the base handler.
            if (e.Key == Keys.C && e.Modifiers == Keys.Control)
            {
                e.Handled = true;
                Copy();
                return;
            }
            base.OnKeyDown(e);
        }

        // ── lifecycle ─────────────────────────────────────────

        private void OnDocumentClosed(object sender, DocumentEventArgs e)
        {
            // Other documents closing are ignored. Only the document these objects belong to
            // closes the form.
            if (ReferenceEquals(e.Document, _doc)) Close();
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            // The saved position is restored first and then checked against the screens that exist
            // now.
            this.RestorePosition();
            KeepOnScreen();
        }

        // A restored position may lie outside every screen; then the form is centred on its owner.
        private void KeepOnScreen()
        {
            // The form counts as reachable if at least 80 by 30 pixels of it lie inside some
            // screen's working area.
            RectangleF w_ours = new RectangleF(Location, Size);
            foreach (Screen w_screen in Screen.Screens)
            {
                RectangleF w_part = w_screen.WorkingArea;
                w_part.Intersect(w_ours);
                // For example, a form at x = -500 with width 400 on a single screen starting at 0
                // overlaps by width 0, so it gets centred.
                if (w_part.Width >= 80F && w_part.Height >= 30F) return;
            }
            Window w_owner = Owner ?? RhinoEtoApp.MainWindow;
            RectangleF w_area = w_owner != null ? new RectangleF(w_owner.Location, w_owner.Size) : Screen.PrimaryScreen.WorkingArea;
            // An owner at (100, 100) sized 1200×800 and a form sized 400×300 give a location of
            // (500, 350).
            Location = new Eto.Drawing.Point((int)(w_area.X + (w_area.Width - Width) / 2), (int)(w_area.Y + (w_area.Height - Height) / 2));
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Saved in OnClosing, before the window is torn down, so the current location is still
            // readable.
            this.SavePosition();
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // The handler is removed first so the static event no longer reaches this form.
            RhinoDoc.CloseDocument -= OnDocumentClosed;
            // _closed is set before cancelling, so a Finish queued by the cancelled run returns
            // without touching controls.
            _closed = true;
            _running?.Cancel();
            _timer.Stop();
            // Step, level and density are saved whether or not any calculation ran.
            OverlapVolume.RememberStep(_step.Value);
            OverlapVolume.RememberMeshLevel(Level);
            RememberDensity();
            base.OnClosed(e);
        }
    }
}
