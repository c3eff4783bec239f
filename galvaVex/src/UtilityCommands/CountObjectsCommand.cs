/*
 * Counts the objects the user picks in a Rhino document and reports the counts as three tables:
 * block definitions, loose objects, and objects found inside block definitions. RunCommand reads
 * the output settings from an ini file and lets Ask gather the selection and options. It saves the
 * settings, then walks the picks, recursing through nested definitions with Inside. Loose and
 * in-block objects are grouped under keys built by Describe, and Tally splits those keys back into
 * table columns. The result is shown in a dialog, or drawn into the document followed by a Move.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using System;
using System.Collections.Generic;
using ZensaVan.Localization;
using System.Linq;
using ZensaVan.Utilities;
using galvaVex.Utilities;
using galvaVex.UI;
using System.IO;
namespace galvaVex.UtilityCommands
{
    /// <summary>
    /// Rhino only lets a command run other commands through scripts if it has ScriptRunner style,
    /// and the closing _Move macro is such a run.
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class CountObjectsCommand : Command
    {
        #region Registers localization strings
        /// <summary>
        /// Lookups through L.STR use the short keys registered below, not the English text; for
        /// example, the key "Title" yields "Object count".
        /// </summary>
        readonly Localizer L = Localizer.Create();
        /// <summary>
        /// Each key is paired with one text per culture; the constructor calls this, so every key
        /// exists before any L.STR call in RunCommand.
        /// </summary>
        void RegisterLocalization()
        {
            L.RegSTR("Select objects", ("en-US", "Select objects to count"), ("ko-KR", "수량 산출할 개체들을 선택하세요"), ("ja-JP", "カウントするオブジェクトを選択"), ("zh-CN", "选择要计数的物件"), ("zh-TW", "選擇要計數的物件"), ("fr-FR", "Sélectionnez les objets à compter"), ("de-DE", "Zu zählende Objekte wählen"), ("it-IT", "Seleziona gli oggetti da contare"), ("es-ES", "Seleccione los objetos que contar"), ("cs-CZ", "Vyberte objekty k spočítání"), ("pl-PL", "Wybierz obiekty do zliczenia"), ("pt-PT", "Selecione os objetos a contar"), ("pt-BR", "Selecione os objetos a contar"), ("ru-RU", "Выберите объекты для подсчёта"));
            L.RegSTR("Font", ("en-US", "Font"), ("ko-KR", "글꼴"), ("ja-JP", "フォント"), ("zh-CN", "字体"), ("zh-TW", "字型"), ("fr-FR", "Police"), ("de-DE", "Schriftart"), ("it-IT", "Carattere"), ("es-ES", "Fuente"), ("cs-CZ", "Písmo"), ("pl-PL", "Czcionka"), ("pt-PT", "Tipo de letra"), ("pt-BR", "Tipo de letra"), ("ru-RU", "Шрифт"));
            L.RegSTR("Select font", ("en-US", "Select font"), ("ko-KR", "글꼴을 고르세요"), ("ja-JP", "フォントを選択"), ("zh-CN", "选择字体"), ("zh-TW", "選取字型"), ("fr-FR", "Sélectionnez la police"), ("de-DE", "Schriftart wählen"), ("it-IT", "Seleziona il carattere"), ("es-ES", "Seleccione la fuente"), ("cs-CZ", "Vyberte písmo"), ("pl-PL", "Wybierz czcionkę"), ("pt-PT", "Selecione o tipo de letra"), ("pt-BR", "Selecione o tipo de letra"), ("ru-RU", "Выберите шрифт"));
            L.RegSTR("Title", ("en-US", "Object count"), ("ko-KR", "수량 확인"), ("ja-JP", "オブジェクト数"), ("zh-CN", "物件数量"), ("zh-TW", "物件數量"), ("fr-FR", "Nombre d'objets"), ("de-DE", "Objektanzahl"), ("it-IT", "Numero oggetti"), ("es-ES", "Recuento de objetos"), ("cs-CZ", "Počet objektů"), ("pl-PL", "Liczba obiektów"), ("pt-PT", "Contagem de objetos"), ("pt-BR", "Contagem de objetos"), ("ru-RU", "Количество объектов"));
            L.RegSTR("Block Count", ("en-US", "Block count"), ("ko-KR", "블록 개수"), ("ja-JP", "ブロック数"), ("zh-CN", "图块数量"), ("zh-TW", "圖塊數量"), ("fr-FR", "Nombre de blocs"), ("de-DE", "Blockanzahl"), ("it-IT", "Numero blocchi"), ("es-ES", "Recuento de bloques"), ("cs-CZ", "Počet bloků"), ("pl-PL", "Liczba bloków"), ("pt-PT", "Contagem de blocos"), ("pt-BR", "Contagem de blocos"), ("ru-RU", "Количество блоков"));
            L.RegSTR("Object Count", ("en-US", "Object count"), ("ko-KR", "개체 개수"), ("ja-JP", "オブジェクト数"), ("zh-CN", "物件数量"), ("zh-TW", "物件數量"), ("fr-FR", "Nombre d'objets"), ("de-DE", "Objektanzahl"), ("it-IT", "Numero oggetti"), ("es-ES", "Recuento de objetos"), ("cs-CZ", "Počet objektů"), ("pl-PL", "Liczba obiektów"), ("pt-PT", "Contagem de objetos"), ("pt-BR", "Contagem de objetos"), ("ru-RU", "Количество объектов"));
            L.RegSTR("In Block Count", ("en-US", "Objects in block count"), ("ko-KR", "블록안의 개체 개수"), ("ja-JP", "ブロック内のオブジェクト数"), ("zh-CN", "图块内物件数量"), ("zh-TW", "圖塊內物件數量"), ("fr-FR", "Nombre d'objets dans les blocs"), ("de-DE", "Objekte im Block"), ("it-IT", "Numero oggetti nei blocchi"), ("es-ES", "Objetos dentro de bloques"), ("cs-CZ", "Objekty v blocích"), ("pl-PL", "Obiekty w blokach"), ("pt-PT", "Objetos nos blocos"), ("pt-BR", "Objetos nos blocos"), ("ru-RU", "Объектов в блоках"));
            L.RegSTR("Block Name", ("en-US", "Block Name"), ("ko-KR", "블록 이름"), ("ja-JP", "ブロック名"), ("zh-CN", "图块名称"), ("zh-TW", "圖塊名稱"), ("fr-FR", "Nom du bloc"), ("de-DE", "Blockname"), ("it-IT", "Nome blocco"), ("es-ES", "Nombre del bloque"), ("cs-CZ", "Název bloku"), ("pl-PL", "Nazwa bloku"), ("pt-PT", "Nome do bloco"), ("pt-BR", "Nome do bloco"), ("ru-RU", "Имя блока"));
            L.RegSTR("Top Level", ("en-US", "Top Level"), ("ko-KR", "최상위"), ("ja-JP", "最上位"), ("zh-CN", "顶层"), ("zh-TW", "頂層"), ("fr-FR", "Niveau supérieur"), ("de-DE", "Oberste Ebene"), ("it-IT", "Livello superiore"), ("es-ES", "Nivel superior"), ("cs-CZ", "Nejvyšší úroveň"), ("pl-PL", "Najwyższy poziom"), ("pt-PT", "Nível superior"), ("pt-BR", "Nível superior"), ("ru-RU", "Верхний уровень"));
            L.RegSTR("Nested", ("en-US", "Nested"), ("ko-KR", "중첩"), ("ja-JP", "ネスト"), ("zh-CN", "嵌套"), ("zh-TW", "巢狀"), ("fr-FR", "Imbriqué"), ("de-DE", "Verschachtelt"), ("it-IT", "Nidificato"), ("es-ES", "Anidado"), ("cs-CZ", "Vnořený"), ("pl-PL", "Zagnieżdżony"), ("pt-PT", "Aninhado"), ("pt-BR", "Aninhado"), ("ru-RU", "Вложенный"));
            L.RegSTR("Object Name", ("en-US", "Object Name"), ("ko-KR", "개체 이름"), ("ja-JP", "オブジェクト名"), ("zh-CN", "物件名称"), ("zh-TW", "物件名稱"), ("fr-FR", "Nom de l'objet"), ("de-DE", "Objektname"), ("it-IT", "Nome oggetto"), ("es-ES", "Nombre del objeto"), ("cs-CZ", "Název objektu"), ("pl-PL", "Nazwa obiektu"), ("pt-PT", "Nome do objeto"), ("pt-BR", "Nome do objeto"), ("ru-RU", "Имя объекта"));
            L.RegSTR("Layer", ("en-US", "Layer"), ("ko-KR", "레이어"), ("ja-JP", "レイヤ"), ("zh-CN", "图层"), ("zh-TW", "圖層"), ("fr-FR", "Calque"), ("de-DE", "Ebene"), ("it-IT", "Livello"), ("es-ES", "Capa"), ("cs-CZ", "Hladina"), ("pl-PL", "Warstwa"), ("pt-PT", "Camada"), ("pt-BR", "Camada"), ("ru-RU", "Слой"));
            L.RegSTR("Material", ("en-US", "Material"), ("ko-KR", "재질"), ("ja-JP", "マテリアル"), ("zh-CN", "材质"), ("zh-TW", "材質"), ("fr-FR", "Matériau"), ("de-DE", "Material"), ("it-IT", "Materiale"), ("es-ES", "Material"), ("cs-CZ", "Materiál"), ("pl-PL", "Materiał"), ("pt-PT", "Material"), ("pt-BR", "Material"), ("ru-RU", "Материал"));
            L.RegSTR("Qty", ("en-US", "Qty"), ("ko-KR", "수량"), ("ja-JP", "数量"), ("zh-CN", "数量"), ("zh-TW", "數量"), ("fr-FR", "Qté"), ("de-DE", "Anz."), ("it-IT", "Q.tà"), ("es-ES", "Cant."), ("cs-CZ", "Množ."), ("pl-PL", "Ilość"), ("pt-PT", "Qtd"), ("pt-BR", "Qtd"), ("ru-RU", "Кол-во"));
            // Used by Describe for objects with an empty name, so all unnamed objects that share a
            // layer and material fall into one row.
            L.RegSTR("noname", ("en-US", "noname"), ("ko-KR", "이름없음"), ("ja-JP", "名前なし"), ("zh-CN", "无名称"), ("zh-TW", "無名稱"), ("fr-FR", "sans nom"), ("de-DE", "ohne Namen"), ("it-IT", "senza nome"), ("es-ES", "sin nombre"), ("cs-CZ", "bez názvu"), ("pl-PL", "bez nazwy"), ("pt-PT", "sem nome"), ("pt-BR", "sem nome"), ("ru-RU", "без имени"));
            L.RegSTR("Drawing table", ("en-US", "Drawing table..."), ("ko-KR", "표 생성..."), ("ja-JP", "表を作成..."), ("zh-CN", "绘制表格..."), ("zh-TW", "繪製表格..."), ("fr-FR", "Dessiner le tableau..."), ("de-DE", "Tabelle zeichnen..."), ("it-IT", "Disegna tabella..."), ("es-ES", "Dibujar tabla..."), ("cs-CZ", "Nakreslit tabulku..."), ("pl-PL", "Rysuj tabelę..."), ("pt-PT", "Desenhar tabela..."), ("pt-BR", "Desenhar tabela..."), ("ru-RU", "Начертить таблицу..."));
        }
        #endregion

        #region Command properties

        // The only instance of the CountObjectsCommand command.
        public static CountObjectsCommand Instance { get; private set; }

        /// <summary>
        /// The command name typed at the Rhino command line.
        /// </summary>
        public override string EnglishName => "CountObjects";
        #endregion
        public CountObjectsCommand()
        {
            // Instance points at the most recently constructed command object.
            Instance = this;
            RegisterLocalization();
        }

        /// <summary>
        /// The ini section that holds this command's four settings.
        /// </summary>
        const string SECTION = "count";
        /// <summary>
        /// Joins name, layer and material into a single dictionary key; Tally splits keys on every
        /// occurrence of this character to rebuild the columns.
        /// </summary>
        const string SEP = "\x01";
        /// <summary>
        /// Limits how many levels of nested block definitions Inside descends; contents below this
        /// depth are not counted.
        /// </summary>
        const int DEEPEST = 64;

        static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        /// <summary>
        /// Flow: licence check, then options and selection, then saving the settings, then counting
        /// into four dictionaries, then building the report sections, then output.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            string ini = IniPath;
            // False means GridView (dialog output) and true means DrawTable; the default when no
            // setting is stored is the dialog.
            OptionToggle draw = new OptionToggle(UTL.GetSetting(ini, SECTION, "outputtype", false), "GridView", "DrawTable");
            OptionDouble height = new OptionDouble(UTL.GetSetting(ini, SECTION, "fontheight", 3d));
            OptionDouble space = new OptionDouble(UTL.GetSetting(ini, SECTION, "linespace", 1.5));
            // Font has no Rhino option type, so it travels as a string passed by ref through Ask
            // and AskFont.
            string font = UTL.GetSetting(ini, SECTION, "font", "Arial");

            List<RhinoObject> v_picked = new List<RhinoObject>();
            // Ask returns false on cancel, and in that case the settings are not saved.
            if (!Ask(v_picked, draw, height, space, ref font))
                return Result.Cancel;

            // Settings are saved before the empty-selection check, so option changes persist even
            // when nothing is counted.
            UTL.SaveSetting(ini, SECTION, "outputtype", draw.CurrentValue);
            UTL.SaveSetting(ini, SECTION, "fontheight", height.CurrentValue);
            UTL.SaveSetting(ini, SECTION, "linespace", space.CurrentValue);
            UTL.SaveSetting(ini, SECTION, "font", font);

            if (v_picked.Count == 0)
                return Result.Nothing;

            doc.Objects.UnselectAll();

            // Loose top-level picks that are not block instances, keyed by Describe.
            Dictionary<string, int> v_objects = new Dictionary<string, int>();
            // Non-block objects found inside block definitions at any depth, keyed by Describe.
            Dictionary<string, int> v_insideBlocks = new Dictionary<string, int>();
            // Instances picked directly, per definition name.
            Dictionary<string, int> v_blockOnce = new Dictionary<string, int>();
            // Instances per definition name, counting both picked instances and those nested in
            // picked definitions.
            Dictionary<string, int> v_blockNested = new Dictionary<string, int>();

            foreach (RhinoObject obj in v_picked)
            {
                InstanceObject block = obj as InstanceObject;
                if (block == null)
                {
                    Add(v_objects, Describe(doc, obj), 1);
                    continue;
                }
                InstanceDefinition definition = block.InstanceDefinition;
                if (definition == null) continue;

                // Example: two picked instances of A, where A holds one instance of B and B holds
                // three screws. The result is once[A]=2, nested[A]=2, nested[B]=2 and 6 for the
                // screw key in v_insideBlocks.
                Add(v_blockOnce, definition.Name, 1);
                Add(v_blockNested, definition.Name, 1);
                Inside(doc, definition, 1, v_blockNested, v_insideBlocks, 0);
            }

            // Rows come from v_blockNested because it holds every definition name seen, including
            // ones only reached through nesting.
            List<string> s_sorted = new List<string>(v_blockNested.Keys);
            s_sorted.Sort(StringComparer.OrdinalIgnoreCase);

            List<string[]> v_blocks = new List<string[]>();
            foreach (string s_n in s_sorted)
            {
                // A definition reached only through nesting is missing from v_blockOnce, so once
                // keeps its default of 0.
                v_blockOnce.TryGetValue(s_n, out int once);
                v_blocks.Add(new string[] { s_n, once.ToString(), v_blockNested[s_n].ToString() });
            }

            List<ReportSection> v_sections = new List<ReportSection>
            {
                new ReportSection(L.STR("Block Count"), new string[] { L.STR("Block Name"), L.STR("Top Level"), L.STR("Nested") }, v_blocks).CenterAll(),
                new ReportSection(L.STR("Object Count"), Columns(), Tally(v_objects)).CenterAll(),
                new ReportSection(L.STR("In Block Count"), Columns(), Tally(v_insideBlocks)).CenterAll()
            };

            // With the toggle off, the sections go to a dialog and nothing is added to the
            // document.
            if (!draw.CurrentValue)
            {
                new TableReportDialog(L.STR("Title"), v_sections, true).Ask(doc);
                return Result.Success;
            }

            RhinoApp.SetCommandPrompt(L.STR("Drawing table"));
            // Redraw stays off while the tables are added and is turned back on before the final
            // Redraw.
            doc.Views.RedrawEnabled = false;

            CountTableDrawer c_drawer = new CountTableDrawer(doc, font, height.CurrentValue, space.CurrentValue);
            foreach (ReportSection v_section in v_sections)
                c_drawer.Table(v_section.Title, v_section.Headers, v_section.Rows);

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            // Starts Rhino's Move command with 0 typed as its first point, which is the origin.
            Macro.Run("_Move 0 ", false);

            return Result.Success;
        }

        /// <summary>
        /// Four headers, matching the three fields Describe joins plus the quantity that Tally
        /// appends.
        /// </summary>
        private string[] Columns()
        {
            return new string[] { L.STR("Object Name"), L.STR("Layer"), L.STR("Material"), L.STR("Qty") };
        }

        /// <summary>
        /// Loops on the prompt until objects are picked (returns true) or the prompt ends any other
        /// way (returns false). Toggle and number options update draw, height and space in place.
        /// </summary>
        private bool Ask(List<RhinoObject> v_picked, OptionToggle draw, OptionDouble height, OptionDouble space, ref string s_font)
        {
            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select objects"));
            go.SubObjectSelect = false;

            while (true)
            {
                // Options are rebuilt on each pass because the font label shows the current font,
                // and the drawing options appear only while DrawTable is on.
                go.ClearCommandOptions();
                go.AddOptionToggle("OutputType", ref draw);

                int i_font = -1;
                if (draw.CurrentValue)
                {
                    // Rhino option names cannot contain spaces, so "Times New Roman" becomes
                    // Font_Times_New_Roman.
                    i_font = go.AddOption("Font_" + s_font.Replace(" ", "_"));
                    go.AddOptionDouble("FontSize", ref height);
                    go.AddOptionDouble("LineSpace", ref space);
                }

                // At least one object is required, with no upper limit.
                GetResult res = go.GetMultiple(1, 0);

                if (res == GetResult.Object)
                {
                    for (int i = 0; i < go.ObjectCount; i++)
                    {
                        RhinoObject obj = go.Object(i).Object();
                        if (obj != null) v_picked.Add(obj);
                    }
                    return true;
                }

                // Cancel, Enter without objects, and other results all end the selection as a
                // cancel.
                if (res != GetResult.Option) return false;

                // Rhino option indices start at 1, and i_font stays -1 when the font option was
                // not added, so this matches only a real font choice.
                if (i_font > 0 && go.OptionIndex() == i_font)
                    s_font = AskFont(s_font);
            }
        }

        private string AskFont(string s_font)
        {
            var v_names = new List<string>();
            // Fonts come in quartets, and each quartet name is listed once.
            foreach (var quartet in Font.InstalledFontsAsQuartets())
                if (quartet != null && !v_names.Contains(quartet.QuartetName)) v_names.Add(quartet.QuartetName);
            v_names.Sort();

            // With no fonts installed, or when the list box is cancelled and returns null, the
            // current font is kept.
            if (v_names.Count == 0) return s_font;
            return Rhino.UI.Dialogs.ShowListBox(L.STR("Font"), L.STR("Select font"), v_names, s_font) as string ?? s_font;
        }

        /// <summary>
        /// Adds n_times to the counts for each child of the definition. Child blocks are counted in
        /// v_all and recursed into, and other objects go to v_inBlock. RunCommand always passes 1
        /// and the recursion passes it unchanged, so repeated nesting is counted once per path
        /// walked.
        /// </summary>
        private void Inside(RhinoDoc doc, InstanceDefinition definition, int n_times, Dictionary<string, int> v_all, Dictionary<string, int> v_inBlock, int n_depth)
        {
            // Depth starts at 0 for a picked instance's definition, so definitions up to 63 levels
            // below it are read.
            if (n_depth >= DEEPEST) return;
            RhinoObject[] v_children = definition.GetObjects();
            // A definition with no object list adds nothing.
            if (v_children == null) return;

            foreach (RhinoObject child in v_children)
            {
                InstanceObject block = child as InstanceObject;
                if (block == null)
                {
                    Add(v_inBlock, Describe(doc, child), n_times);
                    continue;
                }
                InstanceDefinition inner = block.InstanceDefinition;
                if (inner == null) continue;

                Add(v_all, inner.Name, n_times);
                Inside(doc, inner, n_times, v_all, v_inBlock, n_depth + 1);
            }
        }

        /// <summary>
        /// Creates the key with n_more or adds to it; for example, Add(d, "A", 1) twice leaves
        /// d["A"] at 2.
        /// </summary>
        private static void Add(Dictionary<string, int> v_counts, string s_key, int n_more)
        {
            v_counts[s_key] = v_counts.TryGetValue(s_key, out int n) ? n + n_more : n_more;
        }

        /// <summary>
        /// Two objects share a row only when name, full layer path and material text all match.
        /// </summary>
        private string Describe(RhinoDoc doc, RhinoObject obj)
        {
            string s_name = obj.Attributes.Name;
            if (string.IsNullOrEmpty(s_name)) s_name = L.STR("noname");
            return s_name + SEP + LayerName(doc, obj) + SEP + Material(doc, obj);
        }

        private static string LayerName(RhinoDoc doc, RhinoObject obj)
        {
            // An index with no matching layer gives an empty layer column.
            Layer layer = doc.Layers.FindIndex(obj.Attributes.LayerIndex);
            return layer == null ? "" : layer.FullPath;
        }

        private static string Material(RhinoDoc doc, RhinoObject obj)
        {
            // Objects whose material follows the layer or the parent report that source, not a
            // material name.
            switch (obj.Attributes.MaterialSource)
            {
                case ObjectMaterialSource.MaterialFromLayer: return "byLayer";
                case ObjectMaterialSource.MaterialFromParent: return "byParent";
            }
            int n = obj.Attributes.MaterialIndex;
            // An index outside the material table, or a material with an empty name, both report
            // "Default material".
            if (n < 0 || n >= doc.Materials.Count) return "Default material";
            string s = doc.Materials[n].Name;
            return string.IsNullOrEmpty(s) ? "Default material" : s;
        }

        /// <summary>
        /// Rows are sorted by key, ignoring case. For example, the key
        /// "Bolt\x01Parts::Steel\x01byLayer" with a count of 4 becomes the row Bolt, Parts::Steel,
        /// byLayer, 4.
        /// </summary>
        private static List<string[]> Tally(Dictionary<string, int> v_counts)
        {
            List<string> s_sorted = new List<string>(v_counts.Keys);
            s_sorted.Sort(StringComparer.OrdinalIgnoreCase);

            List<string[]> rows = new List<string[]>(s_sorted.Count);
            foreach (string key in s_sorted)
            {
                List<string> s_parts = new List<string>(key.Split(new string[] { SEP }, StringSplitOptions.None));
                s_parts.Add(v_counts[key].ToString());
                rows.Add(s_parts.ToArray());
            }
            return rows;
        }
    }
}
