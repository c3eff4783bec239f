/*
 * Labels each picked curve with its measured size, as a text dot, a text entity or an aligned
 * dimension. RunCommand reads the last-used type, digit count, text height, length mode and font
 * from an ini file. It then loops a curve picker whose options change with the chosen type. Once
 * curves are picked it saves the settings back and passes the curves to Write, which measures each
 * curve and hands it to AddTextDot, Letter or Span. Letter and Span orient their objects by the
 * active construction plane, and the style list from Styles is built once per run and indexed by
 * the Style option.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using ZensaVan.Utilities;
using galvaVex.Utilities;

namespace galvaVex.CurveCommands;

public class LengthCrvsCommand : Command
{
    /// <summary>
    /// Ini section that holds all five saved settings of this command.
    /// </summary>
    private const string SECTION = "curvelength";

    /// <summary>
    /// Order matters: Write and RunCommand compare the index as 0 for Dot, 1 for Text and anything
    /// else for AlignedDim, while the ini stores the name and IndexOf maps it back.
    /// </summary>
    private static readonly string[] TYPES = { "Dot", "Text", "AlignedDim" };

    public LengthCrvsCommand()
    {
        // The static property ends up referring to the most recently constructed instance.
        Instance = this;
        RegisterLocalization();
    }

    public static LengthCrvsCommand Instance { get; private set; }

    /// <summary>
    /// Strings registered in RegisterLocalization are fetched later by the same key through L.STR.
    /// </summary>
    private readonly ZensaVan.Localization.Localizer L =
        ZensaVan.Localization.Localizer.Create();

    private void RegisterLocalization()
    {
        L.RegSTR("Select curves", new[] {
            ("en-US", "Select curves to check length"),
            ("ko-KR", "길이를 확인할 커브들을 선택하세요"),
            ("ja-JP", "長さを確認するカーブを選択"),
            ("zh-CN", "选择要查看长度的曲线"),
            ("zh-TW", "選取要查看長度的曲線"),
            ("fr-FR", "Sélectionnez les courbes dont vérifier la longueur"),
            ("de-DE", "Kurven zur Längenprüfung wählen"),
            ("it-IT", "Seleziona le curve di cui controllare la lunghezza"),
            ("es-ES", "Seleccione las curvas cuya longitud comprobar"),
            ("cs-CZ", "Vyberte křivky ke kontrole délky"),
            ("pl-PL", "Wybierz krzywe do sprawdzenia długości"),
            ("pt-PT", "Selecione as curvas para verificar o comprimento"),
            ("pt-BR", "Selecione as curvas para verificar o comprimento"),
            ("ru-RU", "Выберите кривые для проверки длины"),
        });
        L.RegSTR("Font", new[] {
            ("en-US", "Font"),
            ("ko-KR", "글꼴"),
            ("ja-JP", "フォント"),
            ("zh-CN", "字体"),
            ("zh-TW", "字型"),
            ("fr-FR", "Police"),
            ("de-DE", "Schriftart"),
            ("it-IT", "Carattere"),
            ("es-ES", "Fuente"),
            ("cs-CZ", "Písmo"),
            ("pl-PL", "Czcionka"),
            ("pt-PT", "Tipo de letra"),
            ("pt-BR", "Tipo de letra"),
            ("ru-RU", "Шрифт"),
        });
        L.RegSTR("Select font", new[] {
            ("en-US", "Select font"),
            ("ko-KR", "글꼴을 고르세요"),
            ("ja-JP", "フォントを選択"),
            ("zh-CN", "选择字体"),
            ("zh-TW", "選取字型"),
            ("fr-FR", "Sélectionnez la police"),
            ("de-DE", "Schriftart wählen"),
            ("it-IT", "Seleziona il carattere"),
            ("es-ES", "Seleccione la fuente"),
            ("cs-CZ", "Vyberte písmo"),
            ("pl-PL", "Wybierz czcionkę"),
            ("pt-PT", "Selecione o tipo de letra"),
            ("pt-BR", "Selecione o tipo de letra"),
            ("ru-RU", "Выберите шрифт"),
        });
    }

    public override string EnglishName => "LengthCrvs";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        if (!LicenseValidator.ValidateOrPromptUser())
        {
            return Result.Cancel;
        }
        double tol = doc.ModelAbsoluteTolerance;
        string path = IniPath;
        // A missing or unknown saved name gives IndexOf -1, which Math.Max turns into 0, so the
        // type falls back to Dot.
        int type_saved = Math.Max(0, Array.IndexOf(TYPES, UTL.GetSetting(path, SECTION, "type", TYPES[0])));
        // Digit count is clamped to 0..15 because Math.Round rejects a digit count outside that range;
        // the option bounds keep it there when the user edits it.
        OptionInteger op_digits = new OptionInteger(Math.Min(15, Math.Max(0, UTL.GetSetting(path, SECTION, "ndigit", 2))), 0, 15);
        // Height has the model tolerance as its floor both when loaded and when edited, e.g.
        // tolerance 0.001 and a saved 0 give 0.001.
        OptionDouble op_height = new OptionDouble(Math.Max(tol, UTL.GetSetting(path, SECTION, "height", 1.0)), true, tol);
        // True selects "Length" (arc length) and false selects "EndPtDistance" (chord); for a
        // quarter circle of radius 10 that is 15.71 against 14.14.
        OptionToggle op_length = new OptionToggle(UTL.GetSetting(path, SECTION, "value", true), "EndPtDistance", "Length");
        string font_saved = UTL.GetSetting(path, SECTION, "font", "Arial");

        List<DimensionStyle> styles = Styles(doc);
        string[] style_names = new string[styles.Count];
        for (int i = 0; i < styles.Count; i++)
        {
            // Spaces become underscores so each style name can be offered as a command-line list
            // value.
            style_names[i] = styles[i].Name.Replace(" ", "_");
        }
        // The current style is looked up in the same underscored form; if it is not found, the
        // first style is used.
        int style_saved = Math.Max(0, Array.IndexOf(style_names, doc.DimStyles.Current.Name.Replace(" ", "_")));

        List<ObjRef> v_picked = new List<ObjRef>();
        GetObject go = new GetObject();
        go.SetCommandPrompt(L.STR("Select curves"));
        go.GeometryFilter = ObjectType.Curve;
        go.SubObjectSelect = false;
        while (true)
        {
            // Options are rebuilt on every pass because the set depends on type_saved: AlignedDim
            // shows only Style, Dot shows Value and nDigits, and Text also adds TextHeight and
            // Font.
            go.ClearCommandOptions();
            int idx_type = go.AddOptionList("Type", TYPES, type_saved);

            // -1 marks an option not shown on this pass, so the comparisons below cannot match it.
            int idx_style = -1; int idx_font = -1;
            if (type_saved == 2)
            {
                idx_style = go.AddOptionList("Style", style_names, style_saved);
            }
            else
            {
                go.AddOptionToggle("Value", ref op_length);
                go.AddOptionInteger("nDigits", ref op_digits);
                if (type_saved == 1)
                {
                    go.AddOptionDouble("TextHeight", ref op_height);
                    idx_font = go.AddOption("Font", font_saved.Replace(" ", "_"));
                }
            }

            // At least one curve is required and there is no upper limit.
            GetResult res = go.GetMultiple(1, 0);
            if (res == GetResult.Object)
            {
                for (int i = 0; i < go.ObjectCount; i++)
                {
                    v_picked.Add(go.Object(i));
                }
                break;
            }
            // Cancel or any other result ends the command before the settings are saved.
            if (res != GetResult.Option)
            {
                return go.CommandResult();
            }
            // Toggle, integer and double options update themselves through their ref bindings, so
            // only list and plain options are handled here.
            if (go.OptionIndex() == idx_type)
            {
                type_saved = go.Option().CurrentListOptionIndex;
            }
            else if (idx_style > 0 && go.OptionIndex() == idx_style)
            {
                style_saved = go.Option().CurrentListOptionIndex;
            }
            else if (idx_font > 0 && go.OptionIndex() == idx_font)
            {
                font_saved = AskFont(font_saved);
            }
        }

        // Settings are saved as soon as the picker returns objects, before any geometry is added.
        UTL.SaveSetting(path, SECTION, "type", TYPES[type_saved]);
        UTL.SaveSetting(path, SECTION, "ndigit", op_digits.CurrentValue);
        UTL.SaveSetting(path, SECTION, "height", op_height.CurrentValue);
        UTL.SaveSetting(path, SECTION, "value", op_length.CurrentValue);
        UTL.SaveSetting(path, SECTION, "font", font_saved);

        if (v_picked.Count == 0)
        {
            return Result.Nothing;
        }

        // An out-of-range style index falls back to the document's current style.
        DimensionStyle style = (style_saved >= 0 && style_saved < styles.Count) ? styles[style_saved] : doc.DimStyles.Current;
        doc.Objects.UnselectAll();
        // Redraw stays off while objects are added one by one, then a single redraw shows them
        // all.
        doc.Views.RedrawEnabled = false;
        Write(doc, v_picked, type_saved, op_digits.CurrentValue, op_height.CurrentValue, op_length.CurrentValue, font_saved, style);
        doc.Views.RedrawEnabled = true;
        doc.Views.Redraw();
        return Result.Success;
    }

    /// <summary>
    /// Gathers each installed font family name once, sorts the names and shows them with the
    /// current font preselected; an empty list or a cancelled dialog returns s_font unchanged.
    /// </summary>
    private string AskFont(string s_font)
    {
        List<string> names = new List<string>();
        foreach (FontQuartet font in Font.InstalledFontsAsQuartets())
        {
            if (font != null && !names.Contains(font.QuartetName))
            {
                names.Add(font.QuartetName);
            }
        }
        names.Sort();

        return names.Count == 0 ? s_font : (Dialogs.ShowListBox(L.STR("Font"), L.STR("Select font"), names, s_font) as string) ?? s_font;
    }

    private static void Write(RhinoDoc doc, List<ObjRef> v_picked, int n_type, int n_digits, double f_height, bool b_length, string s_font, DimensionStyle style)
    {
        // Without an active view, text and dimensions are oriented on world XY.
        Plane cplane = doc.Views.ActiveView == null ? Plane.WorldXY : doc.Views.ActiveView.ActiveViewport.ConstructionPlane();
        // One regular, non-bold, non-italic font is built once and shared by every text entity.
        Font font = Font.FromQuartetProperties(s_font, false, false);
        foreach (ObjRef obj in v_picked)
        {
            Curve curve = obj.Curve();
            // References that no longer resolve to a curve are skipped.
            if (curve == null) continue;

            // The value is rounded and then formatted, so trailing zeros are dropped: 12.3456 with
            // 2 digits gives "12.35", and 12.5 stays "12.5".
            string s_len = Math.Round(b_length ? curve.GetLength() : curve.PointAtStart.DistanceTo(curve.PointAtEnd), n_digits).ToString();
            Point3d pt = Middle(curve);
            if (n_type == 0)
            {
                doc.Objects.AddTextDot(s_len, pt);
            }
            else if (n_type == 1)
            {
                Letter(doc, cplane, style, font, s_len, pt, f_height);
            }
            else
            {
                // The dimension measures its own end points, so the Value and nDigits settings do
                // not affect it.
                Span(doc, cplane, style, curve);
            }
        }
    }

    private static void Letter(RhinoDoc doc, Plane cplane, DimensionStyle style, Font font, string s_text, Point3d at, double f_height)
    {
        // The construction plane is copied and moved to the curve midpoint, so the text lies
        // parallel to that plane and is centred on the point.
        Plane plane = cplane;
        plane.Origin = at;
        TextEntity text = TextEntity.Create(s_text, plane, style, false, 0.0, 0.0);
        if (text == null) return;

        // Height is set after creation, so it overrides the height taken from the style.
        text.TextHeight = f_height;
        text.TextHorizontalAlignment = TextHorizontalAlignment.Center;
        text.TextVerticalAlignment = TextVerticalAlignment.Middle;
        if (font != null)
        {
            text.Font = font;
        }
        doc.Objects.AddText(text);
    }

    private static void Span(RhinoDoc doc, Plane cplane, DimensionStyle style, Curve curve)
    {
        Point3d a = curve.PointAtStart;
        Point3d b = curve.PointAtEnd;
        Vector3d normal = b - a;
        // A closed curve has coincident ends, which gives a tiny chord, so no dimension is made.
        if (!normal.IsValid || normal.IsTiny()) return;

        Vector3d diagonal = normal;
        // Turning the chord 90° about the plane normal gives a third point, so the dimension plane
        // has its X axis along the chord; for a=(0,0,0) and b=(10,0,0) on world XY the third point
        // is (0,10,0). A chord parallel to the normal stays unrotated, which makes the three
        // points collinear and the plane invalid.
        diagonal.Rotate(Math.PI * 0.5, cplane.ZAxis);
        Plane plane = new Plane(a, b, a + diagonal);
        if (!plane.IsValid) return;

        // The dimension line passes through the chord midpoint with zero offset, so it sits on the
        // chord.
        LinearDimension dim = LinearDimension.Create(AnnotationType.Aligned, style, plane, plane.XAxis, a, b, (a + b) * 0.5, 0.0);
        if (dim != null)
        {
            doc.Objects.AddLinearDimension(dim);
        }
    }

    /// <summary>
    /// Collects the non-deleted styles, and falls back to the current style so the list is never
    /// empty.
    /// </summary>
    private static List<DimensionStyle> Styles(RhinoDoc doc)
    {
        List<DimensionStyle> styles = new List<DimensionStyle>();
        foreach (DimensionStyle style in doc.DimStyles)
        {
            if (style != null && !style.IsDeleted)
            {
                styles.Add(style);
            }
        }
        if (styles.Count == 0)
        {
            styles.Add(doc.DimStyles.Current);
        }
        return styles;
    }

    private static Point3d Middle(Curve curve)
    {
        // Gets the point at half the arc length through its parameter, and falls back to
        // PointAtNormalizedLength when that lookup fails.
        return curve.NormalizedLengthParameter(0.5, out double t) ? curve.PointAt(t) : curve.PointAtNormalizedLength(0.5);
    }

    private static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");
}
