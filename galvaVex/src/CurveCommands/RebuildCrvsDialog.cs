/*
 * Previews and produces rebuilt copies of a list of curves, where each curve gets a point count
 * scaled from a count-per-length ratio. The constructor loads the saved settings from an ini file,
 * wires every geometry-affecting control to Refresh and enables a display conduit. Refresh runs
 * Make and hands the result to that conduit, so the viewports show the curves that accepting would
 * produce. Pick lets the user set the length by measuring between two points. Accepting runs Make
 * once more to fill Rebuilt and saves the settings, cancelling saves them too, and closing
 * disables the preview.
 */
using System.Collections.Generic;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using ZensaVan.Utilities;
using galvaVex.UI;

namespace galvaVex.CurveCommands
{
    /// <summary>
    /// An Eto dialog that rebuilds curves with a point count proportional to their length:
    ///   - curves:       the source curves to rebuild (kept, not modified).
    ///   - count/length: each curve gets round(count / length * curve length) points, at least 2.
    ///   - degree:       the degree of the rebuilt curves.
    /// </summary>
    internal class RebuildCrvsDialog : GadgetDialog<bool>
    {
        /// <summary>
        /// Section name for all six settings; the constructor reads and Remember writes the same
        /// keys under it, so renaming a key on one side only would stop that value from reloading.
        /// </summary>
        private const string SECTION = "rebuildcrv_cnt_length";

        /// <summary>
        /// Holds the caller's list by reference, not a copy. Every Make call walks it, so it must
        /// be non-null and stay filled for the dialog's lifetime.
        /// </summary>
        private readonly List<Curve> _sources;
        /// <summary>
        /// Stays null until Accepted runs. After that it holds the curves from the final Make,
        /// which can be fewer than the sources because failed rebuilds are dropped.
        /// </summary>
        public  List<Curve> Rebuilt { get; private set; }

        /// <summary>
        /// Read by the caller once the dialog returns. An indeterminate (null) check state reads as
        /// false.
        /// </summary>
        public bool DeleteInput   => _deleteInput.Checked.GetValueOrDefault();
        public bool OnCurrentLayer => _onCurrentLayer.Checked.GetValueOrDefault();

        /// <summary>
        /// Created with the dialog, enabled at the end of the constructor and disabled in OnClosed.
        /// It only draws; the curves in it are replaced by each Refresh.
        /// </summary>
        private readonly Preview      _preview       = new Preview();
        /// <summary>
        /// MinValue 1 keeps the target count positive. A short curve can still compute a per-curve
        /// count below 2, which Make clamps.
        /// </summary>
        private readonly NumericStepper _count       = new NumericStepper { DecimalPlaces = 0, Increment = 1, MinValue = 1,  Width = 70 };
        /// <summary>
        /// Limits the degree to 2 through 11; Make passes the value straight to Rebuild.
        /// </summary>
        private readonly NumericStepper _degree      = new NumericStepper { DecimalPlaces = 0, Increment = 1, MinValue = 2,  MaxValue = 11, Width = 70 };
        /// <summary>
        /// No range or precision here, because the constructor sets DecimalPlaces and MinValue from
        /// its arguments.
        /// </summary>
        private readonly NumericStepper _length      = new NumericStepper { Increment = 1,   Width = 70 };
        private readonly CheckBox       _deleteInput = new CheckBox();
        private readonly CheckBox       _onCurrentLayer = new CheckBox();
        private readonly CheckBox       _keepTangents = new CheckBox();

        /// <summary>
        /// tol becomes the smallest length the stepper and Pick accept, and n_digits sets the
        /// length's displayed decimals.
        /// </summary>
        public RebuildCrvsDialog(List<Curve> v_sources, double tol, int n_digits)
        {
            L.RegSTR("Title",          ("en-US", "Rebuild point count / length"),
                                       ("ko-KR", "재생성 점 개수 / 길이"),
                                       ("ja-JP", "再構築の点数 / 長さ"),
                                       ("zh-CN", "重建点数 / 长度"),
                                       ("zh-TW", "重建點數 / 長度"),
                                       ("fr-FR", "Nombre de points / longueur de reconstruction"),
                                       ("de-DE", "Rekonstruktion: Punktanzahl / Länge"),
                                       ("it-IT", "Numero punti / lunghezza di ricostruzione"),
                                       ("es-ES", "Número de puntos / longitud de reconstrucción"),
                                       ("cs-CZ", "Počet bodů / délka přestavby"),
                                       ("pl-PL", "Liczba punktów / długość przebudowy"),
                                       ("pt-PT", "Número de pontos / comprimento da reconstrução"),
                                       ("pt-BR", "Número de pontos / comprimento da reconstrução"),
                                       ("ru-RU", "Число точек / длина перестроения"));
            L.RegSTR("Point counts",   ("en-US", "Point counts:"),
                                       ("ko-KR", "점 개수:"),
                                       ("ja-JP", "点数:"),
                                       ("zh-CN", "点数:"),
                                       ("zh-TW", "點數:"),
                                       ("fr-FR", "Nombre de points :"),
                                       ("de-DE", "Punktanzahl:"),
                                       ("it-IT", "Numero di punti:"),
                                       ("es-ES", "Número de puntos:"),
                                       ("cs-CZ", "Počet bodů:"),
                                       ("pl-PL", "Liczba punktów:"),
                                       ("pt-PT", "Número de pontos:"),
                                       ("pt-BR", "Número de pontos:"),
                                       ("ru-RU", "Число точек:"));
            L.RegSTR("Length",         ("en-US", "Length:"),
                                       ("ko-KR", "길이:"),
                                       ("ja-JP", "長さ:"),
                                       ("zh-CN", "长度:"),
                                       ("zh-TW", "長度:"),
                                       ("fr-FR", "Longueur :"),
                                       ("de-DE", "Länge:"),
                                       ("it-IT", "Lunghezza:"),
                                       ("es-ES", "Longitud:"),
                                       ("cs-CZ", "Délka:"),
                                       ("pl-PL", "Długość:"),
                                       ("pt-PT", "Comprimento:"),
                                       ("pt-BR", "Comprimento:"),
                                       ("ru-RU", "Длина:"));
            L.RegSTR("Degree",         ("en-US", "Degree:"),
                                       ("ko-KR", "차수:"),
                                       ("ja-JP", "次数:"),
                                       ("zh-CN", "阶数:"),
                                       ("zh-TW", "階數:"),
                                       ("fr-FR", "Degré :"),
                                       ("de-DE", "Grad:"),
                                       ("it-IT", "Grado:"),
                                       ("es-ES", "Grado:"),
                                       ("cs-CZ", "Stupeň:"),
                                       ("pl-PL", "Stopień:"),
                                       ("pt-PT", "Grau:"),
                                       ("pt-BR", "Grau:"),
                                       ("ru-RU", "Степень:"));
            L.RegSTR("Pick",           ("en-US", "Pick"),
                                       ("ko-KR", "길이입력"),
                                       ("ja-JP", "指定"),
                                       ("zh-CN", "拾取"),
                                       ("zh-TW", "選取"),
                                       ("fr-FR", "Pointer"),
                                       ("de-DE", "Wählen"),
                                       ("it-IT", "Indica"),
                                       ("es-ES", "Designar"),
                                       ("cs-CZ", "Zvolit"),
                                       ("pl-PL", "Wskaż"),
                                       ("pt-PT", "Indicar"),
                                       ("pt-BR", "Indicar"),
                                       ("ru-RU", "Указать"));
            L.RegSTR("Delete input",   ("en-US", "Delete input"),
                                       ("ko-KR", "입력 삭제"),
                                       ("ja-JP", "入力を削除"),
                                       ("zh-CN", "删除输入物件"),
                                       ("zh-TW", "刪除輸入物件"),
                                       ("fr-FR", "Supprimer l'entrée"),
                                       ("de-DE", "Eingabe löschen"),
                                       ("it-IT", "Elimina input"),
                                       ("es-ES", "Eliminar entrada"),
                                       ("cs-CZ", "Smazat vstup"),
                                       ("pl-PL", "Usuń dane wejściowe"),
                                       ("pt-PT", "Eliminar entrada"),
                                       ("pt-BR", "Eliminar entrada"),
                                       ("ru-RU", "Удалить исходные"));
            L.RegSTR("Current layer",  ("en-US", "Create new object on current layer"),
                                       ("ko-KR", "현재 레이어에 새 개체 만들기"),
                                       ("ja-JP", "現在のレイヤに新しいオブジェクトを作成"),
                                       ("zh-CN", "在当前图层创建新物件"),
                                       ("zh-TW", "在目前圖層建立新物件"),
                                       ("fr-FR", "Créer un nouvel objet sur le calque courant"),
                                       ("de-DE", "Neues Objekt auf aktueller Ebene erstellen"),
                                       ("it-IT", "Crea nuovo oggetto sul livello corrente"),
                                       ("es-ES", "Crear nuevo objeto en la capa actual"),
                                       ("cs-CZ", "Vytvořit nový objekt na aktuální hladině"),
                                       ("pl-PL", "Utwórz nowy obiekt na bieżącej warstwie"),
                                       ("pt-PT", "Criar novo objeto na camada atual"),
                                       ("pt-BR", "Criar novo objeto na camada atual"),
                                       ("ru-RU", "Создать новый объект на текущем слое"));
            L.RegSTR("Keep tangents",  ("en-US", "Preserve end tangent directions"),
                                       ("ko-KR", "끝 접선 방향 유지"),
                                       ("ja-JP", "端点の接線方向を保持"),
                                       ("zh-CN", "保持末端切线方向"),
                                       ("zh-TW", "保持端點切線方向"),
                                       ("fr-FR", "Conserver les directions des tangentes d'extrémité"),
                                       ("de-DE", "Endtangentenrichtungen beibehalten"),
                                       ("it-IT", "Mantieni direzioni tangenti finali"),
                                       ("es-ES", "Conservar direcciones de tangentes finales"),
                                       ("cs-CZ", "Zachovat směry koncových tečen"),
                                       ("pl-PL", "Zachowaj kierunki stycznych końcowych"),
                                       ("pt-PT", "Preservar direções das tangentes finais"),
                                       ("pt-BR", "Preservar direções das tangentes finais"),
                                       ("ru-RU", "Сохранить направления концевых касательных"));
            L.RegSTR("First point",    ("en-US", "1st point"),
                                       ("ko-KR", "길이 기준점1"),
                                       ("ja-JP", "1点目"),
                                       ("zh-CN", "第 1 点"),
                                       ("zh-TW", "第 1 點"),
                                       ("fr-FR", "1er point"),
                                       ("de-DE", "1. Punkt"),
                                       ("it-IT", "1° punto"),
                                       ("es-ES", "1er punto"),
                                       ("cs-CZ", "1. bod"),
                                       ("pl-PL", "1. punkt"),
                                       ("pt-PT", "1.º ponto"),
                                       ("pt-BR", "1.º ponto"),
                                       ("ru-RU", "1-я точка"));
            L.RegSTR("Second point",   ("en-US", "2nd point"),
                                       ("ko-KR", "길이 기준점2"),
                                       ("ja-JP", "2点目"),
                                       ("zh-CN", "第 2 点"),
                                       ("zh-TW", "第 2 點"),
                                       ("fr-FR", "2e point"),
                                       ("de-DE", "2. Punkt"),
                                       ("it-IT", "2° punto"),
                                       ("es-ES", "2.º punto"),
                                       ("cs-CZ", "2. bod"),
                                       ("pl-PL", "2. punkt"),
                                       ("pt-PT", "2.º ponto"),
                                       ("pt-BR", "2.º ponto"),
                                       ("ru-RU", "2-я точка"));
            L.RegSTR("Length is {0}",  ("en-US", "Length is {0}"),
                                       ("ko-KR", "입력길이 : {0}"),
                                       ("ja-JP", "長さ: {0}"),
                                       ("zh-CN", "长度为 {0}"),
                                       ("zh-TW", "長度為 {0}"),
                                       ("fr-FR", "Longueur : {0}"),
                                       ("de-DE", "Länge: {0}"),
                                       ("it-IT", "Lunghezza: {0}"),
                                       ("es-ES", "Longitud: {0}"),
                                       ("cs-CZ", "Délka: {0}"),
                                       ("pl-PL", "Długość: {0}"),
                                       ("pt-PT", "Comprimento: {0}"),
                                       ("pt-BR", "Comprimento: {0}"),
                                       ("ru-RU", "Длина: {0}"));
            L.RegSTR("Cancelled",      ("en-US", "Length input canceled."),
                                       ("ko-KR", "길이 입력이 취소되었습니다."),
                                       ("ja-JP", "長さの入力がキャンセルされました。"),
                                       ("zh-CN", "已取消长度输入。"),
                                       ("zh-TW", "已取消長度輸入。"),
                                       ("fr-FR", "Saisie de la longueur annulée."),
                                       ("de-DE", "Längeneingabe abgebrochen."),
                                       ("it-IT", "Input della lunghezza annullato."),
                                       ("es-ES", "Entrada de longitud cancelada."),
                                       ("cs-CZ", "Zadání délky bylo zrušeno."),
                                       ("pl-PL", "Anulowano wprowadzanie długości."),
                                       ("pt-PT", "Introdução do comprimento cancelada."),
                                       ("pt-BR", "Introdução do comprimento cancelada."),
                                       ("ru-RU", "Ввод длины отменён."));

            Title     = L.STR("Title");
            _sources  = v_sources;

            // Keys here mirror those written in Remember, so the dialog reopens with the last
            // values used, whether it was accepted or cancelled.
            string path = IniPath;
            _count.Value          = UTL.GetSetting(path, SECTION, "pointcounts",     16);
            _degree.Value         = UTL.GetSetting(path, SECTION, "intdegree",       3);
            // The precision and lower bound are set before the value is assigned, so the stored
            // length appears with n_digits places.
            _length.DecimalPlaces = n_digits;
            _length.MinValue      = tol;
            // Math.Max keeps a stored length below tol from being applied, for example tol 0.01
            // with a stored 0 yields 0.01. This also keeps Make's division away from zero whenever
            // tol is positive.
            _length.Value         = System.Math.Max(tol, UTL.GetSetting(path, SECTION, "length", 12.0));
            _deleteInput.Checked      = UTL.GetSetting(path, SECTION, "deleteinput",     true);
            _onCurrentLayer.Checked   = UTL.GetSetting(path, SECTION, "currentlayer",    true);
            _keepTangents.Checked     = UTL.GetSetting(path, SECTION, "tangentdirection", true);

            // Each change rebuilds every source curve for the preview. The delete-input and
            // current-layer boxes are not wired because they do not change the geometry.
            _count.ValueChanged  += (sender, e) => Refresh();
            _degree.ValueChanged += (sender, e) => Refresh();
            _length.ValueChanged += (sender, e) => Refresh();
            _keepTangents.CheckedChanged += (sender, e) => Refresh();

            // Pick measures a length in the viewport and writes it into the length stepper.
            var pick = new Button { Text = L.STR("Pick") };
            pick.Click += OnPick;

            // The top grid puts count, "/" and length on one row so the ratio reads as a fraction,
            // with degree and Pick below; null cells are empty spacers. The lower grid holds the
            // three checkboxes, each with its own label.
            Build(new TableLayout
            {
                Spacing = new Eto.Drawing.Size(5, 5),
                Rows =
                {
                    new TableRow(new TableCell(new TableLayout
                    {
                        Spacing = new Eto.Drawing.Size(5, 5),
                        Rows =
                        {
                            new TableRow(new Label { Text = L.STR("Point counts") }, _count, new Label { Text = "/" }, new Label { Text = L.STR("Length") }, _length),
                            new TableRow(new Label { Text = L.STR("Degree") }, _degree, null, null, pick),
                        }
                    })),
                    new TableRow(new TableCell(new TableLayout
                    {
                        Padding = new Eto.Drawing.Padding(0, 8, 0, 0),
                        Spacing = new Eto.Drawing.Size(5, 3),
                        Rows =
                        {
                            new TableRow(_deleteInput, new Label { Text = L.STR("Delete input") }, null),
                            new TableRow(_onCurrentLayer, new Label { Text = L.STR("Current layer") }, null),
                            new TableRow(_keepTangents, new Label { Text = L.STR("Keep tangents") }, null),
                        }
                    }))
                }
            });

            // Enabled before the first Refresh, so the initial rebuild is visible as soon as the
            // dialog opens.
            _preview.Enabled = true;
            Refresh();
        }

        /// <summary>
        /// Loading and saving both go through this property, so they always target the same file.
        /// </summary>
        private static string IniPath => System.IO.Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        /// <summary>
        /// Replaces the conduit's curves with a fresh Make result, then redraws. With no active
        /// document the curves are still swapped but nothing is redrawn.
        /// </summary>
        private void Refresh()
        {
            _preview.Curves.Clear();
            _preview.Curves.AddRange(Make());
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }

        /// <summary>
        /// The point count formula, applied per curve:
        ///   pointcount = round(point counts / length * curve length), at least 2.
        /// </summary>
        private List<Curve> Make()
        {
            // Capacity is sized for one result per source, but the list can end up shorter.
            var output = new List<Curve>(_sources.Count);
            double length = _length.Value;
            // A non-positive length returns an empty list. Accepted then reports failure instead
            // of dividing by zero.
            if (length <= 0) return output;

            int target   = (int)_count.Value;
            int degree   = (int)_degree.Value;
            bool tangent = _keepTangents.Checked.GetValueOrDefault();

            foreach (var crv in _sources)
            {
                // The int target divided by the double length gives a floating ratio. Example:
                // target 16, length 12, curve length 30 gives 16/12*30 = 40 points. A curve of
                // length 1 gives 1.33, which rounds to 1. Math.Round uses round-half-to-even by
                // default, so 2.5 becomes 2.
                int pointcount = (int)System.Math.Round(target / length * crv.GetLength());
                // Clamps to two points so even very short curves still get a rebuild count of at
                // least 2.
                if (pointcount < 2) pointcount = 2;

                // Rebuild returns a new NurbsCurve, or null when it fails. Null results are
                // skipped, so output indices need not line up with _sources.
                NurbsCurve rebuilt = crv.Rebuild(pointcount, degree, tangent);
                if (rebuilt != null) output.Add(rebuilt);
            }

            return output;
        }

        /// <summary>
        /// The second prompt only runs if the first succeeded, because || short-circuits.
        /// Cancelling either prompt prints the cancel message and leaves the length unchanged.
        /// </summary>
        private void OnPick(object sender, System.EventArgs e)
        {
            if (RhinoGet.GetPoint(L.STR("First point"), false, out Point3d a) != Rhino.Commands.Result.Success
                || RhinoGet.GetPoint(L.STR("Second point"), false, out Point3d b) != Rhino.Commands.Result.Success)
            {
                RhinoApp.WriteLine(L.STR("Cancelled"));
                return;
            }

            // A distance below the stepper minimum (tol) is rejected with the same message, such
            // as when both picks land on one spot and give 0.
            double dist = a.DistanceTo(b);
            if (dist < _length.MinValue)
            {
                RhinoApp.WriteLine(L.STR("Cancelled"));
                return;
            }

            // Assigning the value fires the stepper's ValueChanged handler wired in the
            // constructor, and the measured length is echoed to the command line.
            _length.Value = dist;
            RhinoApp.WriteLine(L.STR("Length is {0}", dist));
            Refresh();
        }

        /// <summary>
        /// Recomputes from the current control values instead of reusing the preview list. It
        /// returns false when no curve could be rebuilt, even though the dialog was accepted.
        /// </summary>
        protected override bool Accepted()
        {
            Rebuilt = Make();
            // Settings are saved even when the result is empty.
            Remember();
            return Rebuilt.Count > 0;
        }

        /// <summary>
        /// Cancelling still stores the control values, so the next opening restores them, and it
        /// always reports false.
        /// </summary>
        protected override bool Cancelled()
        {
            Remember();
            return false;
        }

        /// <summary>
        /// Count and degree are stored as int, length as a double, and the three boxes as bool,
        /// with null check states saved as false. The keys must match those read in the
        /// constructor.
        /// </summary>
        private void Remember()
        {
            string path = IniPath;
            UTL.SaveSetting(path, SECTION, "pointcounts",     (int)_count.Value);
            UTL.SaveSetting(path, SECTION, "intdegree",       (int)_degree.Value);
            UTL.SaveSetting(path, SECTION, "length",          _length.Value);
            UTL.SaveSetting(path, SECTION, "deleteinput",     _deleteInput.Checked.GetValueOrDefault());
            UTL.SaveSetting(path, SECTION, "currentlayer",    _onCurrentLayer.Checked.GetValueOrDefault());
            UTL.SaveSetting(path, SECTION, "tangentdirection", _keepTangents.Checked.GetValueOrDefault());
        }

        /// <summary>
        /// Disables the conduit and redraws so the preview curves leave the viewports once the
        /// dialog closes. Without this the last preview would keep drawing.
        /// </summary>
        protected override void OnClosed(System.EventArgs e)
        {
            _preview.Enabled = false;
            RhinoDoc.ActiveDoc?.Views.Redraw();
            base.OnClosed(e);
        }

        /// <summary>Display conduit — the candidate rebuilt curves in the feedback
        /// colour, each with its control points marked over it.</summary>
        private class Preview : DisplayConduit
        {
            /// <summary>
            /// Filled only by Refresh, which clears it and adds a whole new Make result each time.
            /// </summary>
            public readonly List<Curve> Curves = new List<Curve>();

            /// <summary>
            /// Extends the view's bounding box with each preview curve so curves outside the
            /// document's objects are not clipped. GetBoundingBox(false) asks for the quicker,
            /// non-tight box.
            /// </summary>
            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                base.CalculateBoundingBox(e);
                foreach (var crv in Curves)
                    e.IncludeBoundingBox(crv.GetBoundingBox(false));
            }

            /// <summary>
            /// The feedback colour is read on every draw, so the preview follows the current
            /// appearance setting. Curves draw 2 pixels wide and control points at size 4, all in
            /// that colour.
            /// </summary>
            protected override void DrawOverlay(DrawEventArgs e)
            {
                System.Drawing.Color c = Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor;
                foreach (var crv in Curves)
                {
                    e.Display.DrawCurve(crv, c, 2);

                    // Every curve Refresh puts here comes from Rebuild and so is a NurbsCurve. The
                    // type test only gives typed access to its control points.
                    if (crv is NurbsCurve nurbs)
                    {
                        for (int i = 0; i < nurbs.Points.Count; i++)
                            e.Display.DrawPoint(nurbs.Points[i].Location, PointStyle.ControlPoint, 4, c);
                    }
                }
            }
        }
    }
}
