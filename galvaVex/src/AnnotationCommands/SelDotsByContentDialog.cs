/*
 * Builds the dialog that edits a dot query and reports every edit back to a counting function
 * supplied by the caller. The constructor loads the starting query into a text box and two check
 * boxes and lays them out. It then hooks the change events and runs a first refresh. Each refresh
 * packs the controls into a fresh DotQuery, passes it to that function and writes the returned
 * count into the label under the controls. On OK, the dialog returns the query read from the
 * controls at that moment.
 */
using ZensaVan.Localization;
using galvaVex.UI;
using Eto.Forms;
using System;

namespace galvaVex.AnnotationCommands
{
    // What the Select dots by content dialog hands back.
    internal class DotQuery
    {
        /// <summary>
        /// Empty by default, and an empty Text matches no dot at all, so a fresh query selects
        /// nothing.
        /// </summary>
        public string Text = "";
        /// <summary>
        /// False makes the command compare with OrdinalIgnoreCase, and true makes it compare with
        /// Ordinal.
        /// </summary>
        public bool MatchCase;
        /// <summary>
        /// False asks for the whole dot text to equal the query. For example, the query A1 then
        /// matches a dot A1 but not A12, whereas true matches both.
        /// </summary>
        public bool Include = true;   // true: the dot contains the text
    }

    // The dialog for SelDotsByContent. Everything about the match lives on
    // it - the text box and the two switches - and every change is reported
    // straight away, so the dots already selected in the viewport follow the
    // dialog as it is edited rather than waiting for OK.
    //
    // `_show` is the command's handler: it re-judges the whole document
    // against the query and returns the count. It is called once up front,
    // on each edit of the text box, and again on each switch.
    internal class SelDotsByContentDialog : GadgetDialog<DotQuery>
    {
        /// <summary>
        /// Supplied by the caller and may be null, in which case Refresh does nothing and the count
        /// label stays empty.
        /// </summary>
        private readonly Func<DotQuery, int> _show;

        private readonly TextBox  _text      = new TextBox { Width = 140 };
        private readonly CheckBox _matchCase = new CheckBox();
        private readonly CheckBox _include   = new CheckBox();
        /// <summary>
        /// Holds the count from the latest call to _show.
        /// </summary>
        private readonly Label    _count     = new Label();

        public SelDotsByContentDialog(DotQuery start, Func<DotQuery, int> show)
        {
            _show = show;
            RegisterLocalization();

            Title = L.STR("Title");
            // The start values are set before the change handlers are attached below, so loading
            // them fires no refresh of its own.
            _text.Text      = start.Text;
            _matchCase.Checked = start.MatchCase;
            _include.Checked   = start.Include;

            TableLayout layout = new TableLayout();
            layout.Spacing = new Eto.Drawing.Size(5, 8);
            layout.Rows.Add(new TableRow(
                new Label { Text = L.STR("Content") }, _text));
            layout.Rows.Add(new TableRow(
                new Label { Text = L.STR("Match case") }, _matchCase));
            layout.Rows.Add(new TableRow(
                new Label { Text = L.STR("Include") }, _include));
            // The null second cell leaves the count alone in its row, under the labels.
            layout.Rows.Add(new TableRow(_count, null));

            Build(layout);

            // Re-judge on every edit, the text box included - each keystroke
            // re-selects, which is the point: the result shows as you type.
            _text.TextChanged  += (sender, e) => Refresh();
            // Each switch change runs the whole document match again, just as a text edit does.
            _matchCase.CheckedChanged += (sender, e) => Refresh();
            _include.CheckedChanged   += (sender, e) => Refresh();

            // This one refresh after setup makes the viewport and the count reflect the remembered
            // query as soon as the dialog appears.
            Refresh();
        }

        /// <summary>
        /// Registers the title, label and count texts for each listed culture, keyed by the names
        /// that the constructor and Refresh look up.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Title", new (string, string)[] {
                ("en-US","Select dots by content"),
                ("ko-KR","Dot 내용으로 선택"),
                ("ja-JP","内容でテキストドットを選択"),
                ("zh-CN","按内容选取文字点"),
                ("zh-TW","依內容選取文字點"),
                ("fr-FR","Sélectionner les points texte par contenu"),
                ("de-DE","Textpunkte nach Inhalt wählen"),
                ("it-IT","Seleziona punti testo per contenuto"),
                ("es-ES","Seleccionar puntos de texto por contenido"),
                ("cs-CZ","Vybrat textové body podle obsahu"),
                ("pl-PL","Wybierz punkty tekstowe według zawartości"),
                ("pt-PT","Selecionar pontos de texto por conteúdo"),
                ("pt-BR","Selecionar pontos de texto por conteúdo"),
                ("ru-RU","Выбор текстовых точек по содержимому") });
            L.RegSTR("Content", new (string, string)[] {
                ("en-US","Content:"),
                ("ko-KR","내용:"),
                ("ja-JP","内容:"),
                ("zh-CN","内容:"),
                ("zh-TW","內容:"),
                ("fr-FR","Contenu :"),
                ("de-DE","Inhalt:"),
                ("it-IT","Contenuto:"),
                ("es-ES","Contenido:"),
                ("cs-CZ","Obsah:"),
                ("pl-PL","Zawartość:"),
                ("pt-PT","Conteúdo:"),
                ("pt-BR","Conteúdo:"),
                ("ru-RU","Содержимое:") });
            L.RegSTR("Match case", new (string, string)[] {
                ("en-US","Match case:"),
                ("ko-KR","대소문 일치:"),
                ("ja-JP","大文字小文字を区別:"),
                ("zh-CN","区分大小写:"),
                ("zh-TW","區分大小寫:"),
                ("fr-FR","Respecter la casse :"),
                ("de-DE","Groß-/Kleinschreibung:"),
                ("it-IT","Maiuscole/minuscole:"),
                ("es-ES","Distinguir mayúsculas:"),
                ("cs-CZ","Rozlišovat velikost:"),
                ("pl-PL","Uwzględnij wielkość liter:"),
                ("pt-PT","Diferenciar maiúsculas:"),
                ("pt-BR","Diferenciar maiúsculas:"),
                ("ru-RU","Учитывать регистр:") });
            L.RegSTR("Include", new (string, string)[] {
                ("en-US","Include:"),
                ("ko-KR","포함:"),
                ("ja-JP","含む:"),
                ("zh-CN","包含:"),
                ("zh-TW","包含:"),
                ("fr-FR","Inclure :"),
                ("de-DE","Einschließen:"),
                ("it-IT","Includi:"),
                ("es-ES","Incluir:"),
                ("cs-CZ","Zahrnout:"),
                ("pl-PL","Uwzględnij:"),
                ("pt-PT","Incluir:"),
                ("pt-BR","Incluir:"),
                ("ru-RU","Включить:") });
            L.RegSTR("{0} matched", new (string, string)[] {
                ("en-US","{0} dots matched"),
                ("ko-KR","맞는 Dot {0}개"),
                ("ja-JP","一致したテキストドット {0} 個"),
                ("zh-CN","匹配 {0} 个文字点"),
                ("zh-TW","符合 {0} 個文字點"),
                ("fr-FR","{0} points texte correspondants"),
                ("de-DE","{0} Textpunkte gefunden"),
                ("it-IT","{0} punti testo corrispondenti"),
                ("es-ES","{0} puntos de texto coincidentes"),
                ("cs-CZ","Odpovídajících textových bodů: {0}"),
                ("pl-PL","Pasujących punktów tekstowych: {0}"),
                ("pt-PT","{0} pontos de texto correspondentes"),
                ("pt-BR","{0} pontos de texto correspondentes"),
                ("ru-RU","Найдено текстовых точек: {0}") });
        }

        /// <summary>
        /// Reads the controls into a new query on each call, so each callback gets its own object.
        /// Checked is a nullable bool, so an unset box reads as false, and an unset Include switch
        /// therefore means an exact match.
        /// </summary>
        DotQuery Current()
        {
            return new DotQuery
            {
                Text = _text.Text ?? "",
                MatchCase = _matchCase.Checked.GetValueOrDefault(),
                Include = _include.Checked.GetValueOrDefault(),
            };
        }

        void Refresh()
        {
            // Without a handler there is nothing to count.
            if (_show == null)
                return;
            // The label shows what _show returns, which is the number of matching dots. For
            // example, 3 gives the English text "3 dots matched".
            _count.Text = L.STR("{0} matched", _show(Current()));
        }

        /// <summary>
        /// OK returns a fresh read of the controls, which the command then applies once more and
        /// saves.
        /// </summary>
        protected override DotQuery Accepted() => Current();
    }
}
