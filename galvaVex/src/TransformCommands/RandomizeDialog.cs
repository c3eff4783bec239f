/*
 * Randomly alters a set of Rhino objects in one of three modes. The first transforms each whole
 * object by a random move, rotation and scale about its bounding-box centre. The second passes
 * each object's geometry through PointJitter with an offset vector. The third gives each object a
 * random display colour. The constructor snapshots every object's geometry and colour into _home,
 * loads the last-used values from an ini file, and wires the sync checkboxes and mode radios
 * before building the layout. Apply works on the objects as they currently are, so repeated
 * presses add up; Reset and cancelling write the snapshot back, and every close saves the control
 * values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;

using galvaVex.UI;
using galvaVex.Utilities;
using ZensaVan.Utilities;

namespace galvaVex.TransformCommands;
/// <summary>
/// Dialog whose result is true when accepted and false when cancelled; scene changes are made live
/// by Apply and Reset while it is open.
/// </summary>
internal class RandomizeDialog : GadgetDialog<bool>
{
    /// <summary>
    /// Ini section shared by the constructor's reads and Remember's writes; a key changed in one
    /// place must change in the other.
    /// </summary>
    const string SECTION = "randomize";
    /// <summary>
    /// Column widths in pixels; Axes adds them up so that rows with and without a toggle line up.
    /// </summary>
    const int TOGGLE_WIDTH = 18;
    const int LABEL_WIDTH  = 64;
    const int CELL_GAP     = 5;

    readonly RadioButton             _points, _colour;
    /// <summary>
    /// Created at field initialisation because the constructor hands it to the other two radios as
    /// their group controller.
    /// </summary>
    readonly RadioButton             _whole   = new();
    readonly CheckBox                _moveOn  = new(), _turnOn  = new(), _sizeOn = new();
    readonly CheckBox                _moveSame = new(), _turnSame = new(), _sizeSame = new();
    readonly CheckBox                _sizeEven = new(), _jitterSame = new(), _colourSame = new();
    readonly NumericStepper          _moveX, _moveY, _moveZ;
    readonly NumericStepper          _turnX, _turnY, _turnZ;
    readonly NumericStepper          _sizeLowX, _sizeLowY, _sizeLowZ;
    readonly NumericStepper          _sizeHighX, _sizeHighY, _sizeHighZ;
    readonly NumericStepper          _jitterX, _jitterY, _jitterZ;
    readonly NumericStepper          _redLow, _greenLow, _blueLow;
    readonly NumericStepper          _redHigh, _greenHigh, _blueHigh;
    /// <summary>
    /// Chooses the arrow-step size for the fifteen non-colour steppers; see Pace.
    /// </summary>
    readonly DropDown                _step = new() { Width = 85 };
    /// <summary>
    /// One snapshot per usable object, filled once in the constructor and used as the work list by
    /// Apply and as the restore source by Restore.
    /// </summary>
    readonly List<Home>              _home = new();
    /// <summary>
    /// One generator shared by every random draw, so each draw advances the same sequence.
    /// </summary>
    readonly Random                  _dice = new();
    /// <summary>
    /// Set while a Follow handler copies values, so a handler that starts during the copy returns
    /// at once.
    /// </summary>
    bool                             _busy;

    /// <summary>
    /// Parsed with the invariant culture in Pace; index 1 ("0.1") is the initial choice and matches
    /// the Increment that Spin sets.
    /// </summary>
    static readonly string[] STEPS = { "0.01", "0.1", "1", "10" };

    /// <summary>
    /// State captured before any randomizing, used by Restore to undo every Apply.
    /// </summary>
    class Home
    {
        /// <summary>
        /// Not readonly: Shuffle replaces it with the id returned after each transform so later
        /// lookups still find the object.
        /// </summary>
        public Guid              Id;
        /// <summary>
        /// A duplicate, so later edits to the document object leave this copy untouched.
        /// </summary>
        public GeometryBase      Geometry;
        public System.Drawing.Color Colour;
        public Rhino.DocObjects.ObjectColorSource Source;
    }

    /// <summary>
    /// n_digits sets the decimal places shown by the non-colour steppers; doc is not read here, as
    /// Apply and Restore use RhinoDoc.ActiveDoc.
    /// </summary>
    public RandomizeDialog(RhinoDoc doc, List<Rhino.DocObjects.RhinoObject> v_objects, int n_digits)
    {
        // Each key registered here is the same one passed to L.STR below, for example "Title" for
        // the dialog title and "Apply" for the button.
        L.RegSTR("Title",      new (string v_loc, string v_value)[] { ("en-US", "Randomize"), ("ko-KR", "무작위화"), ("ja-JP", "ランダム化"), ("zh-CN", "随机化"), ("zh-TW", "隨機化"), ("fr-FR", "Randomiser"), ("de-DE", "Randomisieren"), ("it-IT", "Randomizza"), ("es-ES", "Aleatorizar"), ("cs-CZ", "Náhodně"), ("pl-PL", "Losuj"), ("pt-PT", "Aleatorizar"), ("pt-BR", "Aleatorizar"), ("ru-RU", "Рандомизация") });
        L.RegSTR("Whole",      new (string v_loc, string v_value)[] { ("en-US", "Object transform"), ("ko-KR", "개체 변형"), ("ja-JP", "オブジェクト変形"), ("zh-CN", "物件变换"), ("zh-TW", "物件變形"), ("fr-FR", "Transformation d'objet"), ("de-DE", "Objekt-Transformation"), ("it-IT", "Trasformazione oggetto"), ("es-ES", "Transformar objeto"), ("cs-CZ", "Transformace objektu"), ("pl-PL", "Transformacja obiektu"), ("pt-PT", "Transformação de objeto"), ("pt-BR", "Transformação de objeto"), ("ru-RU", "Трансформация объекта") });
        L.RegSTR("Points",     new (string v_loc, string v_value)[] { ("en-US", "Points move"), ("ko-KR", "점 이동"), ("ja-JP", "点の移動"), ("zh-CN", "点移动"), ("zh-TW", "點移動"), ("fr-FR", "Déplacer les points"), ("de-DE", "Punkte verschieben"), ("it-IT", "Sposta punti"), ("es-ES", "Mover puntos"), ("cs-CZ", "Přesun bodů"), ("pl-PL", "Przesunięcie punktów"), ("pt-PT", "Mover pontos"), ("pt-BR", "Mover pontos"), ("ru-RU", "Перемещение точек") });
        L.RegSTR("Colour",     new (string v_loc, string v_value)[] { ("en-US", "Display color"), ("ko-KR", "표시 색상"), ("ja-JP", "表示色"), ("zh-CN", "显示颜色"), ("zh-TW", "顯示顏色"), ("fr-FR", "Couleur d'affichage"), ("de-DE", "Anzeigefarbe"), ("it-IT", "Colore di visualizzazione"), ("es-ES", "Color de visualización"), ("cs-CZ", "Barva zobrazení"), ("pl-PL", "Kolor wyświetlania"), ("pt-PT", "Cor de visualização"), ("pt-BR", "Cor de visualização"), ("ru-RU", "Цвет отображения") });
        L.RegSTR("Move",       new (string v_loc, string v_value)[] { ("en-US", "Move±"), ("ko-KR", "이동±"), ("ja-JP", "移動±"), ("zh-CN", "移动±"), ("zh-TW", "移動±"), ("fr-FR", "Déplacer±"), ("de-DE", "Verschieben±"), ("it-IT", "Sposta±"), ("es-ES", "Mover±"), ("cs-CZ", "Posun±"), ("pl-PL", "Przesuń±"), ("pt-PT", "Mover±"), ("pt-BR", "Mover±"), ("ru-RU", "Сдвиг±") });
        L.RegSTR("Rotate",     new (string v_loc, string v_value)[] { ("en-US", "Rotate°±"), ("ko-KR", "회전°±"), ("ja-JP", "回転°±"), ("zh-CN", "旋转°±"), ("zh-TW", "旋轉°±"), ("fr-FR", "Rotation°±"), ("de-DE", "Drehen°±"), ("it-IT", "Ruota°±"), ("es-ES", "Girar°±"), ("cs-CZ", "Otočit°±"), ("pl-PL", "Obróć°±"), ("pt-PT", "Rotação°±"), ("pt-BR", "Rotação°±"), ("ru-RU", "Поворот°±") });
        L.RegSTR("Scale",      new (string v_loc, string v_value)[] { ("en-US", "Scale"), ("ko-KR", "크기"), ("ja-JP", "スケール"), ("zh-CN", "缩放"), ("zh-TW", "縮放"), ("fr-FR", "Échelle"), ("de-DE", "Skalieren"), ("it-IT", "Scala"), ("es-ES", "Escala"), ("cs-CZ", "Měřítko"), ("pl-PL", "Skala"), ("pt-PT", "Escala"), ("pt-BR", "Escala"), ("ru-RU", "Масштаб") });
        L.RegSTR("Point move", new (string v_loc, string v_value)[] { ("en-US", "Move Pts ±"), ("ko-KR", "점 이동 ±"), ("ja-JP", "点移動 ±"), ("zh-CN", "点移动 ±"), ("zh-TW", "點移動 ±"), ("fr-FR", "Déplacer pts ±"), ("de-DE", "Pkt. verschieben ±"), ("it-IT", "Sposta pt ±"), ("es-ES", "Mover ptos ±"), ("cs-CZ", "Posun bodů ±"), ("pl-PL", "Przes. punktów ±"), ("pt-PT", "Mover pts ±"), ("pt-BR", "Mover pts ±"), ("ru-RU", "Сдвиг точек ±") });
        L.RegSTR("Color RGB",  new (string v_loc, string v_value)[] { ("en-US", "Color RGB"), ("ko-KR", "색상 RGB"), ("ja-JP", "色 RGB"), ("zh-CN", "颜色 RGB"), ("zh-TW", "顏色 RGB"), ("fr-FR", "Couleur RVB"), ("de-DE", "Farbe RGB"), ("it-IT", "Colore RGB"), ("es-ES", "Color RGB"), ("cs-CZ", "Barva RGB"), ("pl-PL", "Kolor RGB"), ("pt-PT", "Cor RGB"), ("pt-BR", "Cor RGB"), ("ru-RU", "Цвет RGB") });
        L.RegSTR("Kinds",      new (string v_loc, string v_value)[] { ("en-US", "(Surface, Curve, Mesh, SubD)"), ("ko-KR", "(서피스, 커브, 메시, 서브디)"), ("ja-JP", "(サーフェス、カーブ、メッシュ、SubD)"), ("zh-CN", "(曲面、曲线、网格、SubD)"), ("zh-TW", "(曲面、曲線、網格、SubD)"), ("fr-FR", "(Surface, courbe, maillage, SubD)"), ("de-DE", "(Fläche, Kurve, Netz, SubD)"), ("it-IT", "(Superficie, curva, mesh, SubD)"), ("es-ES", "(Superficie, curva, malla, SubD)"), ("cs-CZ", "(Plocha, křivka, síť, SubD)"), ("pl-PL", "(Powierzchnia, krzywa, siatka, SubD)"), ("pt-PT", "(Superfície, curva, malha, SubD)"), ("pt-BR", "(Superfície, curva, malha, SubD)"), ("ru-RU", "(Поверхность, кривая, сетка, SubD)") });
        L.RegSTR("Increment",  new (string v_loc, string v_value)[] { ("en-US", "Increment"), ("ko-KR", "증분"), ("ja-JP", "増分"), ("zh-CN", "增量"), ("zh-TW", "增量"), ("fr-FR", "Incrément"), ("de-DE", "Inkrement"), ("it-IT", "Incremento"), ("es-ES", "Incremento"), ("cs-CZ", "Přírůstek"), ("pl-PL", "Przyrost"), ("pt-PT", "Incremento"), ("pt-BR", "Incremento"), ("ru-RU", "Шаг") });
        L.RegSTR("Uniform",    new (string v_loc, string v_value)[] { ("en-US", "Uniform"), ("ko-KR", "균등"), ("ja-JP", "均等"), ("zh-CN", "等比"), ("zh-TW", "等比"), ("fr-FR", "Uniforme"), ("de-DE", "Einheitlich"), ("it-IT", "Uniforme"), ("es-ES", "Uniforme"), ("cs-CZ", "Rovnoměrně"), ("pl-PL", "Jednolicie"), ("pt-PT", "Uniforme"), ("pt-BR", "Uniforme"), ("ru-RU", "Равномерно") });
        L.RegSTR("Apply",      new (string v_loc, string v_value)[] { ("en-US", "Apply"), ("ko-KR", "적용"), ("ja-JP", "適用"), ("zh-CN", "应用"), ("zh-TW", "套用"), ("fr-FR", "Appliquer"), ("de-DE", "Anwenden"), ("it-IT", "Applica"), ("es-ES", "Aplicar"), ("cs-CZ", "Použít"), ("pl-PL", "Zastosuj"), ("pt-PT", "Aplicar"), ("pt-BR", "Aplicar"), ("ru-RU", "Применить") });
        L.RegSTR("Reset",      new (string v_loc, string v_value)[] { ("en-US", "Reset"), ("ko-KR", "초기화"), ("ja-JP", "リセット"), ("zh-CN", "重置"), ("zh-TW", "重設"), ("fr-FR", "Réinitialiser"), ("de-DE", "Zurücksetzen"), ("it-IT", "Reimposta"), ("es-ES", "Restablecer"), ("cs-CZ", "Obnovit"), ("pl-PL", "Resetuj"), ("pt-PT", "Reiniciar"), ("pt-BR", "Reiniciar"), ("ru-RU", "Сбросить") });

        Title    = L.STR("Title");
        // Both radios join the group led by _whole, so at most one of the three modes is checked.
        _points  = new RadioButton(_whole);
        _colour  = new RadioButton(_whole);

        foreach (var value in v_objects)
        {
            // Null entries and objects without geometry are skipped, so _home can hold fewer
            // entries than v_objects and can be empty.
            if (value == null) continue;
            if (value.Geometry == null) continue;

            _home.Add(new Home {
                Id       = value.Id,
                Geometry = value.Geometry.Duplicate(),
                Colour   = value.Attributes.ObjectColor,
                Source   = value.Attributes.ColorSource
            });
        }

        var ini = IniPath;

        // This is the static Spin overload that builds a stepper, not the instance Spin that draws
        // a random offset.
        _moveX = Spin(n_digits, UTL.GetSetting(ini, SECTION, "transx",   10.0));
        _moveY = Spin(n_digits, UTL.GetSetting(ini, SECTION, "transy",   10.0));
        _moveZ = Spin(n_digits, UTL.GetSetting(ini, SECTION, "transz",   10.0));
        _turnX = Spin(n_digits, UTL.GetSetting(ini, SECTION, "rotatex",   0.0));
        _turnY = Spin(n_digits, UTL.GetSetting(ini, SECTION, "rotatey",   0.0));
        _turnZ = Spin(n_digits, UTL.GetSetting(ini, SECTION, "rotatez",   0.0));
        _sizeLowX = Spin(n_digits, UTL.GetSetting(ini, SECTION, "scalex0", 0.5));
        _sizeLowY = Spin(n_digits, UTL.GetSetting(ini, SECTION, "scaley0", 0.5));
        _sizeLowZ = Spin(n_digits, UTL.GetSetting(ini, SECTION, "scalez0", 0.5));
        _sizeHighX = Spin(n_digits, UTL.GetSetting(ini, SECTION, "scalex1", 2.0));
        _sizeHighY = Spin(n_digits, UTL.GetSetting(ini, SECTION, "scaley1", 2.0));
        _sizeHighZ = Spin(n_digits, UTL.GetSetting(ini, SECTION, "scalez1", 2.0));
        _jitterX = Spin(n_digits, UTL.GetSetting(ini, SECTION, "cptransx", 10.0));
        _jitterY = Spin(n_digits, UTL.GetSetting(ini, SECTION, "cptransy", 10.0));
        _jitterZ = Spin(n_digits, UTL.GetSetting(ini, SECTION, "cptransz", 10.0));

        // Channel clamps each stored value to 0..255, so a saved 300 shows as 255 and -5 shows as
        // 0.
        _redLow   = Channel(UTL.GetSetting(ini, SECTION, "colorr0", 0));
        _greenLow = Channel(UTL.GetSetting(ini, SECTION, "colorg0", 0));
        _blueLow  = Channel(UTL.GetSetting(ini, SECTION, "colorb0", 0));
        _redHigh   = Channel(UTL.GetSetting(ini, SECTION, "colorr1", 255));
        _greenHigh = Channel(UTL.GetSetting(ini, SECTION, "colorg1", 255));
        _blueHigh  = Channel(UTL.GetSetting(ini, SECTION, "colorb1", 255));

        _moveOn.Checked  = UTL.GetSetting(ini, SECTION, "translation", true);
        _turnOn.Checked  = UTL.GetSetting(ini, SECTION, "rotate", false);
        _sizeOn.Checked  = UTL.GetSetting(ini, SECTION, "scale", false);
        _moveSame.Checked = UTL.GetSetting(ini, SECTION, "t_sync", true);
        _turnSame.Checked = UTL.GetSetting(ini, SECTION, "r_sync", false);
        _sizeSame.Checked = UTL.GetSetting(ini, SECTION, "s_sync", false);
        _sizeEven.Checked = UTL.GetSetting(ini, SECTION, "s_uniform", false);
        _jitterSame.Checked = UTL.GetSetting(ini, SECTION, "cp_sync", false);
        _colourSame.Checked = UTL.GetSetting(ini, SECTION, "col_sync", false);

        // Only radio2 and radio3 are read; points wins if both are true, and whole is chosen only
        // when neither is.
        var b_points = UTL.GetSetting(ini, SECTION, "radio2", false);
        var b_colour = UTL.GetSetting(ini, SECTION, "radio3", false);

        _points.Checked = b_points;
        _colour.Checked = b_colour && !b_points;
        _whole.Checked  = !b_points && !b_colour;

        foreach (var value in STEPS) _step.Items.Add(value);
        _step.SelectedIndex = 1;
        // Pace runs once directly because setting SelectedIndex happens before the handler is
        // attached.
        _step.SelectedIndexChanged += (sender, e) => Pace();
        Pace();

        // Each call ties the Y and Z steppers to X while the checkbox is checked; only changes to
        // the first stepper spread to the others.
        Follow(_moveSame, _moveX, _moveY, _moveZ);
        Follow(_turnSame, _turnX, _turnY, _turnZ);
        Follow(_sizeSame, _sizeLowX, _sizeLowY, _sizeLowZ);
        // Both scale rows use _sizeSame, so that checkbox gets two handlers, one per row.
        Follow(_sizeSame, _sizeHighX, _sizeHighY, _sizeHighZ);
        Follow(_jitterSame, _jitterX, _jitterY, _jitterZ);
        Follow(_colourSame, _redLow, _greenLow, _blueLow);
        Follow(_colourSame, _redHigh, _greenHigh, _blueHigh);

        _whole.CheckedChanged  += (sender, e) => Sync();
        _points.CheckedChanged += (sender, e) => Sync();
        _colour.CheckedChanged += (sender, e) => Sync();
        _sizeEven.CheckedChanged += (sender, e) => Sync();
        // Sync runs once here so the enabled state matches the mode restored from the ini before
        // the dialog is shown.
        Sync();

        Build(Layout());
    }

    /// <summary>
    /// Recomputed on each access from UTL.GalvaVexDirectory.
    /// </summary>
    static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

    static NumericStepper Spin(int n_digits, double f_value) =>
        new() { DecimalPlaces = n_digits, Increment = 0.1, Value = f_value, Width = 70 };

    /// <summary>
    /// Colour channels are whole numbers limited to 0..255, with a fixed step of 1 that Pace leaves
    /// alone.
    /// </summary>
    static NumericStepper Channel(int n_value) =>
        new() { DecimalPlaces = 0, Increment = 1, MinValue = 0, MaxValue = 255, Value = Math.Max(0, Math.Min(255, n_value)), Width = 70 };

    /// <summary>
    /// Sets the step of every move, rotate, scale and point-move stepper to the chosen STEPS value.
    /// </summary>
    void Pace()
    {
        // Math.Max guards against SelectedIndex being -1 when nothing is selected, falling back to
        // "0.01".
        var f_step = double.Parse(STEPS[Math.Max(0, _step.SelectedIndex)], CultureInfo.InvariantCulture);

        foreach (var value in new[] { _moveX, _moveY, _moveZ, _turnX, _turnY, _turnZ,
            _sizeLowX, _sizeLowY, _sizeLowZ, _sizeHighX, _sizeHighY, _sizeHighZ,
            _jitterX, _jitterY, _jitterZ }) value.Increment = f_step;
    }

    /// <summary>
    /// Sets up one-way syncing from first to second and third, run both when the checkbox is ticked
    /// and whenever first changes.
    /// </summary>
    void Follow(CheckBox same, NumericStepper first, NumericStepper second, NumericStepper third)
    {
        EventHandler<EventArgs> harmonize = (sender, e) =>
        {
            // Does nothing when unchecked or when another copy is in progress; a null Checked
            // counts as unchecked.
            if (_busy || !(same.Checked ?? false)) return;
            _busy = true;
            second.Value = first.Value;
            third.Value  = first.Value;
            _busy = false;
        };
        same.CheckedChanged += harmonize;
        first.ValueChanged  += harmonize;
    }

    /// <summary>
    /// Enables only the controls of the checked mode; labels, radios and the increment drop-down
    /// always stay enabled.
    /// </summary>
    void Sync()
    {
        var b_whole  = _whole.Checked;
        var b_points = _points.Checked;
        var b_colour = _colour.Checked;

        foreach (var value in new Control[] { _moveOn, _moveX, _moveY, _moveZ, _moveSame,
            _turnOn, _turnX, _turnY, _turnZ, _turnSame, _sizeOn, _sizeLowX, _sizeHighX, _sizeSame, _sizeEven })
            value.Enabled = b_whole;

        // With uniform scaling only the X low and high steppers matter, because Shuffle then reads
        // the X range for all three axes.
        var b_nonuniform = b_whole && !(_sizeEven.Checked ?? false);
        foreach (var value in new Control[] { _sizeLowY, _sizeLowZ, _sizeHighY, _sizeHighZ })
            value.Enabled = b_nonuniform;

        foreach (var value in new Control[] { _jitterX, _jitterY, _jitterZ, _jitterSame })
            value.Enabled = b_points;

        foreach (var value in new Control[] { _redLow, _greenLow, _blueLow, _redHigh, _greenHigh, _blueHigh, _colourSame })
            value.Enabled = b_colour;
    }

    /// <summary>
    /// Builds three sections, one per mode: a heading row with the mode radio followed by its value
    /// rows, with a spacer between sections.
    /// </summary>
    Control Layout()
    {
        var page = new TableLayout { Spacing = new Size(CELL_GAP, 3) };

        page.Rows.Add(Heading(_whole, L.STR("Whole"), null, new Label { Text = L.STR("Increment") }, _step));
        page.Rows.Add(Axes(_moveOn, L.STR("Move"),   "X:", _moveX, "Y:", _moveY, "Z:", _moveZ, "X=Y=Z", _moveSame));
        page.Rows.Add(Axes(_turnOn, L.STR("Rotate"), "X:", _turnX, "Y:", _turnY, "Z:", _turnZ, "X=Y=Z", _turnSame));
        page.Rows.Add(Axes(_sizeOn, L.STR("Scale"),  "X:", _sizeLowX, "Y:", _sizeLowY, "Z:", _sizeLowZ, "X=Y=Z", _sizeSame));
        // Second scale row holds the upper bounds; the low row above and this one give each axis a
        // min~max range.
        page.Rows.Add(Axes(null, "", "~", _sizeHighX, "~", _sizeHighY, "~", _sizeHighZ, L.STR("Uniform"), _sizeEven));

        page.Rows.Add(Gap());
        page.Rows.Add(Heading(_points, L.STR("Points"), new Label { Text = L.STR("Kinds") }, null, null));
        page.Rows.Add(Axes(null, L.STR("Point move"), "X:", _jitterX, "Y:", _jitterY, "Z:", _jitterZ, "X=Y=Z", _jitterSame));

        page.Rows.Add(Gap());
        page.Rows.Add(Heading(_colour, L.STR("Colour"), null, null, null));
        page.Rows.Add(Axes(null, L.STR("Color RGB"), "R:", _redLow, "G:", _greenLow, "B:", _blueLow, "R=G=B", _colourSame));
        // Upper colour bounds; no sync checkbox here because _colourSame already drives this row
        // through Follow.
        page.Rows.Add(Axes(null, "", "~", _redHigh, "~", _greenHigh, "~", _blueHigh, "", null));

        return page;
    }

    /// <summary>
    /// Adds Apply and Reset ahead of the dialog's own buttons; each button is created when the
    /// sequence is enumerated.
    /// </summary>
    protected override IEnumerable<Button> ButtonsBefore()
    {
        var apply = new Button { Text = L.STR("Apply") };
        apply.Click += (sender, e) => Apply();
        yield return apply;

        var reset = new Button { Text = L.STR("Reset") };
        reset.Click += (sender, e) => Restore();
        yield return reset;
    }

    /// <summary>
    /// Puts the radio and bold title on the left and, through an empty cell that takes the spare
    /// width, pushes label and step to the right edge.
    /// </summary>
    static TableRow Heading(RadioButton radio, string s_title, Control note, Control label, Control step) =>
        new(new TableCell(new TableLayout
            {
                Spacing = new Size(CELL_GAP, 0),
                Rows =
                {
                    new TableRow(radio, Bold(s_title), note, new TableCell(null, true), label, step)
                }
            }, true));

    /// <summary>
    /// Fixed 6-pixel spacer between mode sections.
    /// </summary>
    static TableRow Gap() => new(new TableCell(new Panel { Height = 6 }));

    static Label Bold(string s_text) => new() { Text = s_text, Font = new Font(SystemFont.Bold) };

    /// <summary>
    /// Builds one value row of label, three tagged controls and an optional sync checkbox; null
    /// toggle or same gives a row without those parts.
    /// </summary>
    static TableRow Axes(Control toggle, string s_label, string s_x, Control x, string s_y, Control y,
        string s_z, Control z, string s_same, Control same)
    {
        var head = new TableRow();
        if (toggle != null)
        {
            toggle.Width = TOGGLE_WIDTH;
            head.Cells.Add(toggle);
            head.Cells.Add(Name(s_label, LABEL_WIDTH));
        }
        else
        {
            // Without a toggle the label takes the toggle's width plus the gap as well, 18 + 64 +
            // 5 = 87, so the steppers still line up.
            head.Cells.Add(Name(s_label, TOGGLE_WIDTH + LABEL_WIDTH + CELL_GAP));
        }

        // A null same gets an empty panel of toggle width, so the last column keeps its place in
        // every row.
        var stack = new TableLayout
        {
            Padding = new Padding(20, 0, 0, 0),
            Spacing = new Size(CELL_GAP, 0),
            Rows = {
                new TableRow(
                    new TableCell(new TableLayout { Spacing = new Size(CELL_GAP, 0), Rows = { head } }, false),
                    Tag(s_x), x, Tag(s_y), y, Tag(s_z), z,
                    Name(s_same, 55),
                    same ?? new Panel { Width = TOGGLE_WIDTH })
            }
        };

        return new TableRow(stack);
    }

    static Label Name(string s_text, int n_width) => new() { Text = s_text, Width = n_width, Wrap = WrapMode.None, VerticalAlignment = VerticalAlignment.Center };
    static Label Tag(string s_text)               => new() { Text = s_text, Width = 16, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };

    /// <summary>
    /// Runs the checked mode once on the active document; if no radio is checked the final else
    /// still calls Paint.
    /// </summary>
    void Apply()
    {
        var doc = RhinoDoc.ActiveDoc;
        if (doc == null) return;

        // Redraw is paused so that changing many objects repaints the views once, at the end.
        doc.Views.RedrawEnabled = false;

        if (_whole.Checked) Shuffle(doc);
        else if (_points.Checked) Jitter(doc);
        else Paint(doc);

        doc.Views.RedrawEnabled = true;
        doc.Views.Redraw();
    }

    /// <summary>
    /// Builds one random transform per object from the enabled parts and applies it about that
    /// object's own centre.
    /// </summary>
    void Shuffle(RhinoDoc doc)
    {
        var b_moving = _moveOn.Checked ?? false;
        var b_turning = _turnOn.Checked ?? false;
        var b_scaling = _sizeOn.Checked ?? false;
        // Returns with no changes when move, rotate and scale are all unchecked.
        if (!b_moving && !b_turning && !b_scaling) return;

        foreach (var value in _home)
        {
            var obj = doc.Objects.FindId(value.Id);
            if (obj == null || obj.Geometry == null) continue;

            // Objects with an invalid bounding box are left alone, since they have no usable
            // centre.
            var bbox = obj.Geometry.GetBoundingBox(true);
            if (!bbox.IsValid) continue;

            var origin = bbox.Center;
            var move = Transform.Identity;

            // Each axis draws its own offset in [-spread, spread); with a spread of 10 a draw of
            // 0.75 gives +5.
            if (b_moving) move = Transform.Translation(
                Spin(_moveX.Value), Spin(_moveY.Value), Spin(_moveZ.Value));

            // Rhino applies the right-hand factor of a product first, so the final matrix scales,
            // then turns about Z, Y and X in that order, and moves last, with every turn and the
            // scale pivoting on the centre taken before moving.
            if (b_turning)
            {
                move = move * Transform.Rotation(RhinoMath.ToRadians(Spin(_turnX.Value)), Vector3d.XAxis, origin);
                move = move * Transform.Rotation(RhinoMath.ToRadians(Spin(_turnY.Value)), Vector3d.YAxis, origin);
                move = move * Transform.Rotation(RhinoMath.ToRadians(Spin(_turnZ.Value)), Vector3d.ZAxis, origin);
            }

            if (b_scaling)
            {
                var s_uniform = Between(_sizeLowX.Value, _sizeHighX.Value);
                var s_x = s_uniform;
                // Uniform mode reuses the X factor on every axis; otherwise each axis draws from
                // its own range.
                var s_y = (_sizeEven.Checked ?? false) ? s_uniform : Between(_sizeLowY.Value, _sizeHighY.Value);
                var s_z = (_sizeEven.Checked ?? false) ? s_uniform : Between(_sizeLowZ.Value, _sizeHighZ.Value);

                // Scales in a plane through the centre whose normal is world Z.
                move = move * Transform.Scale(new Plane(origin, Vector3d.ZAxis), s_x, s_y, s_z);
            }

            // The transform replaces the original object; a non-empty returned id is stored so
            // Restore and later presses find the new object.
            var id = doc.Objects.Transform(value.Id, move, true);
            if (id != Guid.Empty) value.Id = id;
        }
    }

    /// <summary>
    /// Passes each object's current geometry and the point-move vector to PointJitter.Shaken and,
    /// when a result comes back, puts it in the document in place of the old one.
    /// </summary>
    void Jitter(RhinoDoc doc)
    {
        // The raw stepper values are passed on unchanged; any random drawing happens inside
        // PointJitter.Shaken with the shared generator.
        var nudge = new Vector3d(_jitterX.Value, _jitterY.Value, _jitterZ.Value);

        foreach (var value in _home)
        {
            var obj = doc.Objects.FindId(value.Id);
            if (obj == null) continue;

            var geometry = PointJitter.Shaken(obj.Geometry, nudge, _dice);
            if (geometry != null) doc.Objects.Replace(value.Id, geometry, true);
        }
    }

    /// <summary>
    /// Gives every object its own colour, each channel drawn separately from its low..high range.
    /// </summary>
    void Paint(RhinoDoc doc)
    {
        foreach (var value in _home)
        {
            var obj = doc.Objects.FindId(value.Id);
            if (obj == null) continue;

            // With ranges R 0..255, G 100..100 and B 0..0 every result has green 100 and blue 0,
            // with red varying per object.
            var sRGB = System.Drawing.Color.FromArgb(Pick(_redLow.Value, _redHigh.Value), Pick(_greenLow.Value, _greenHigh.Value), Pick(_blueLow.Value, _blueHigh.Value));
            var att = obj.Attributes.Duplicate();
            // The source is set to the object so the new colour is the one shown, whatever the
            // source was before.
            att.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromObject;
            att.ObjectColor = sRGB;
            doc.Objects.ModifyAttributes(obj, att, true);
        }
    }

    /// <summary>
    /// Maps NextDouble's [0,1) to [-1,1) and scales it; a negative spread just mirrors the range.
    /// </summary>
    double Spin(double f_spread) => (_dice.NextDouble() * 2.0 - 1.0) * f_spread;
    /// <summary>
    /// Uniform value between the bounds in either order; low 0.5, high 2 and a draw of 0.5 give 0.5
    /// + 0.5 × 1.5 = 1.25.
    /// </summary>
    double Between(double f_low, double f_high)
    {
        if (f_high < f_low) (f_low, f_high) = (f_high, f_low);
        return f_low + _dice.NextDouble() * (f_high - f_low);
    }
    /// <summary>
    /// Rounds both bounds to whole numbers and orders them, then adds one to the upper bound
    /// because Random.Next excludes it.
    /// </summary>
    int Pick(double f_low, double f_high)
    {
        var n_low = (int)Math.Round(Math.Min(f_low, f_high));
        var n_high = (int)Math.Round(Math.Max(f_low, f_high));
        // For 0..255 this calls Next(0, 256), which yields 0 to 255 inclusive; equal bounds always
        // give that one value.
        return _dice.Next(n_low, n_high + 1);
    }

    /// <summary>
    /// Writes every snapshot back onto its object and restores colour and colour source, undoing
    /// any number of Apply presses.
    /// </summary>
    void Restore()
    {
        var doc = RhinoDoc.ActiveDoc;
        if (doc == null) return;

        doc.Views.RedrawEnabled = false;

        foreach (var value in _home)
        {
            var obj = doc.Objects.FindId(value.Id);
            if (obj == null) continue;

            // A fresh duplicate goes into the document so the snapshot stays intact for any later
            // reset.
            doc.Objects.Replace(value.Id, value.Geometry.Duplicate(), true);

            // The object is looked up again by id so its attributes are changed on the object as
            // it is after replacement.
            obj = doc.Objects.FindId(value.Id);
            if (obj == null) continue;

            var att = obj.Attributes.Duplicate();
            att.ColorSource = value.Source;
            att.ObjectColor = value.Colour;
            doc.Objects.ModifyAttributes(obj, att, true);
        }

        doc.Views.RedrawEnabled = true;
        doc.Views.Redraw();
    }

    /// <summary>
    /// Closing with OK keeps the randomized scene and saves the settings.
    /// </summary>
    protected override bool Accepted() { Remember(); return true;  }
    /// <summary>
    /// Cancelling restores the scene first, but still saves the control values for next time.
    /// </summary>
    protected override bool Cancelled() { Restore(); Remember(); return false; }

    /// <summary>
    /// Writes every stepper, checkbox and radio under the keys the constructor reads; radio1 is
    /// written here as well.
    /// </summary>
    void Remember()
    {
        var ini = IniPath;

        UTL.SaveSetting(ini, SECTION, "transx",    _moveX.Value);
        UTL.SaveSetting(ini, SECTION, "transy",    _moveY.Value);
        UTL.SaveSetting(ini, SECTION, "transz",    _moveZ.Value);
        UTL.SaveSetting(ini, SECTION, "rotatex",   _turnX.Value);
        UTL.SaveSetting(ini, SECTION, "rotatey",   _turnY.Value);
        UTL.SaveSetting(ini, SECTION, "rotatez",   _turnZ.Value);
        UTL.SaveSetting(ini, SECTION, "scalex0",   _sizeLowX.Value);
        UTL.SaveSetting(ini, SECTION, "scaley0",   _sizeLowY.Value);
        UTL.SaveSetting(ini, SECTION, "scalez0",   _sizeLowZ.Value);
        UTL.SaveSetting(ini, SECTION, "scalex1",   _sizeHighX.Value);
        UTL.SaveSetting(ini, SECTION, "scaley1",   _sizeHighY.Value);
        UTL.SaveSetting(ini, SECTION, "scalez1",   _sizeHighZ.Value);
        UTL.SaveSetting(ini, SECTION, "cptransx",  _jitterX.Value);
        UTL.SaveSetting(ini, SECTION, "cptransy",  _jitterY.Value);
        UTL.SaveSetting(ini, SECTION, "cptransz",  _jitterZ.Value);
        // Colour values are cast to int to match the integer reads in the constructor; the
        // steppers hold whole numbers, so nothing is lost.
        UTL.SaveSetting(ini, SECTION, "colorr0",   (int)_redLow.Value);
        UTL.SaveSetting(ini, SECTION, "colorg0",   (int)_greenLow.Value);
        UTL.SaveSetting(ini, SECTION, "colorb0",   (int)_blueLow.Value);
        UTL.SaveSetting(ini, SECTION, "colorr1",   (int)_redHigh.Value);
        UTL.SaveSetting(ini, SECTION, "colorg1",   (int)_greenHigh.Value);
        UTL.SaveSetting(ini, SECTION, "colorb1",   (int)_blueHigh.Value);
        UTL.SaveSetting(ini, SECTION, "radio1",    _whole.Checked);
        UTL.SaveSetting(ini, SECTION, "radio2",    _points.Checked);
        UTL.SaveSetting(ini, SECTION, "radio3",    _colour.Checked);
        UTL.SaveSetting(ini, SECTION, "translation", _moveOn.Checked ?? false);
        UTL.SaveSetting(ini, SECTION, "rotate",    _turnOn.Checked ?? false);
        UTL.SaveSetting(ini, SECTION, "scale",     _sizeOn.Checked ?? false);
        UTL.SaveSetting(ini, SECTION, "t_sync",    _moveSame.Checked ?? false);
        UTL.SaveSetting(ini, SECTION, "r_sync",    _turnSame.Checked ?? false);
        UTL.SaveSetting(ini, SECTION, "s_sync",    _sizeSame.Checked ?? false);
        UTL.SaveSetting(ini, SECTION, "s_uniform", _sizeEven.Checked ?? false);
        UTL.SaveSetting(ini, SECTION, "cp_sync",   _jitterSame.Checked ?? false);
        UTL.SaveSetting(ini, SECTION, "col_sync",  _colourSame.Checked ?? false);
    }
}
