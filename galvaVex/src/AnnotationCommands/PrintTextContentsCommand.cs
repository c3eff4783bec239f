/*
 * Lets the user select one or more text dots, texts or dimensions and takes the plain text of
 * each. The collected strings are shown sorted in a text dialog under a localized title. Objects
 * without readable text are dropped. If none remain, the command returns Nothing and shows no
 * dialog.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using galvaVex.Utilities;
using ZensaVan.Localization;

namespace galvaVex.AnnotationCommands
{
    public class PrintTextContentsCommand : Command
    {
        /// <summary>
        /// Sets the static Instance and registers the two localized strings that RunCommand looks
        /// up by key.
        /// </summary>
        public PrintTextContentsCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static PrintTextContentsCommand Instance { get; private set; }

        public override string EnglishName => "PrintTextContents";

        private readonly Localizer L = Localizer.Create();

        void RegisterLocalization()
        {
            L.RegSTR("Select annotations", new[]
            {
                ("en-US", "Select dots,texts or dimension to extract contents"),
                ("ko-KR", "텍스트를 추출할 Dot, 텍스트 또는 치수를 선택하세요."),
                ("ja-JP", "内容を抽出するテキストドット、テキスト、または寸法を選択"),
                ("zh-CN", "选取要提取内容的文字点、文字或标注"),
                ("zh-TW", "選取要擷取內容的文字點、文字或標註"),
                ("fr-FR", "Sélectionnez les points texte, textes ou cotes dont extraire le contenu"),
                ("de-DE", "Textpunkte, Texte oder Bemaßungen zum Extrahieren des Inhalts wählen"),
                ("it-IT", "Selezionare punti testo, testi o quote di cui estrarre il contenuto"),
                ("es-ES", "Seleccione puntos de texto, textos o cotas para extraer el contenido"),
                ("cs-CZ", "Vyberte textové body, texty nebo kóty pro extrakci obsahu"),
                ("pl-PL", "Wybierz punkty tekstowe, teksty lub wymiary, aby wyodrębnić zawartość"),
                ("pt-PT", "Selecione pontos de texto, textos ou cotas para extrair o conteúdo"),
                ("pt-BR", "Selecione pontos de texto, textos ou cotas para extrair o conteúdo"),
                ("ru-RU", "Выберите текстовые точки, тексты или размеры для извлечения содержимого")
            });
            L.RegSTR("Contents", new[]
            {
                ("en-US", "Contents"),
                ("ko-KR", "내용"),
                ("ja-JP", "内容"),
                ("zh-CN", "内容"),
                ("zh-TW", "內容"),
                ("fr-FR", "Contenu"),
                ("de-DE", "Inhalt"),
                ("it-IT", "Contenuto"),
                ("es-ES", "Contenido"),
                ("cs-CZ", "Obsah"),
                ("pl-PL", "Zawartość"),
                ("pt-PT", "Conteúdo"),
                ("pt-BR", "Conteúdo"),
                ("ru-RU", "Содержимое")
            });
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            var go = new GetObject();
            go.SetCommandPrompt(L.STR("Select annotations"));
            go.GeometryFilter = ObjectType.TextDot | ObjectType.Annotation;
            // Requires at least one object with no upper limit; a cancelled or failed selection
            // returns that result unchanged.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            var contents = new System.Collections.Generic.List<string>();
            foreach (var objRef in go.Objects())
            {
                string text = TextOf(objRef);
                // Null and empty texts are skipped, including geometry TextOf does not handle;
                // duplicate texts are kept.
                if (!string.IsNullOrEmpty(text))
                    contents.Add(text);
            }

            if (contents.Count == 0)
                return Result.Nothing;

            // An ordinal sort compares character codes, so it is case-sensitive and ignores
            // culture and selection order: "B" sorts before "a".
            contents.Sort(StringComparer.Ordinal);
            Dialogs.ShowTextDialog(string.Join("\n", contents), L.STR("Contents"));

            return Result.Success;
        }

        /// <summary>
        /// Returns a dot's text, or the plain text with formatting removed for texts and
        /// dimensions; any other geometry gives null.
        /// </summary>
        static string TextOf(ObjRef objRef)
        {
            if (objRef.Geometry() is TextDot dot)
                return dot.Text;
            if (objRef.Geometry() is TextEntity text)
                return text.PlainText;
            if (objRef.Geometry() is Dimension dim)
                return dim.PlainText;
            return null;
        }
    }
}
