using galvaVex.UI;
using galvaVex.Utilities;
using ZensaVan.Localization; using ZensaVan.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace galvaVex.AnnotationCommands
{
    // Select dots (TextDot annotations) whose text matches a substring or an
    // exact phrase:
    //
    //   SelDotsByContent  Select dots by content. The dialog state (text,
    //                     match case, include/exact) is remembered, and the
    //                     selection updates live as the settings change, so
    //                     the choice is verified on screen before anything
    //                     is committed. Cancel takes back the dots this
    //                     command selected.

    public class SelDotsByContentCommand : Command
    {
        private const string SECTION = "seldotbycontent";
        private const string KEY_TEXT = "text";
        private const string KEY_MATCH_CASE = "matchcase";
        private const string KEY_INCLUDE = "include";

        private readonly Localizer L = Localizer.Create();

        public SelDotsByContentCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        void RegisterLocalization()
        {
            L.RegSTR("{0} selected", new (string, string)[] {
                ("en-US","{0} dots selected."),
                ("ko-KR","{0} 개의 Dot 이 선택되었습니다."),
                ("ja-JP","{0} 個のテキストドットが選択されました。"),
                ("zh-CN","已选取 {0} 个文字点。"),
                ("zh-TW","已選取 {0} 個文字點。"),
                ("fr-FR","{0} points texte sélectionnés."),
                ("de-DE","{0} Textpunkte gewählt."),
                ("it-IT","{0} punti testo selezionati."),
                ("es-ES","{0} puntos de texto seleccionados."),
                ("cs-CZ","Vybráno textových bodů: {0}."),
                ("pl-PL","Wybrano punktów tekstowych: {0}."),
                ("pt-PT","{0} pontos de texto selecionados."),
                ("pt-BR","{0} pontos de texto selecionados."),
                ("ru-RU","Выбрано текстовых точек: {0}.") });
        }

        public static SelDotsByContentCommand Instance { get; private set; }
        public override string EnglishName => "SelDotsByContent";

        // The shared galvaVex preferences file.
        static string IniPath =>
            Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            string ini = IniPath;

            // Remember the last settings across sessions.
            DotQuery start = new DotQuery();
            // The defaults apply on first use: empty text, case ignored, substring match.
            start.Text      = UTL.GetSetting(ini, SECTION, KEY_TEXT, "");
            start.MatchCase = UTL.GetSetting(ini, SECTION, KEY_MATCH_CASE, false);
            start.Include   = UTL.GetSetting(ini, SECTION, KEY_INCLUDE, true);

            // Live selection: the dialog asks for the match as it changes and
            // the document reacts at once. `LiveSelection` remembers only the
            // selections THIS command added, so Cancel can take them back
            // without disturbing what was already selected.
            LiveSelection live = new LiveSelection(doc);

            // The dialog calls live.Show on every edit, so the selection is already on screen
            // before OK. Null means the dialog was cancelled.
            DotQuery q = new SelDotsByContentDialog(start, live.Show).Ask(doc);
            if (q == null)
            {
                // Cancel takes back only what this run added. Dots selected before the command
                // stay selected.
                live.Undo();
                return Result.Cancel;
            }

            // Settings are saved only on OK, so a cancelled run leaves the remembered text and
            // switches as they were.
            UTL.SaveSetting(ini, SECTION, KEY_TEXT, q.Text);
            UTL.SaveSetting(ini, SECTION, KEY_MATCH_CASE, q.MatchCase);
            UTL.SaveSetting(ini, SECTION, KEY_INCLUDE, q.Include);

            // Apply the accepted choice.
            int n = live.Show(q);
            RhinoApp.WriteLine(L.STR("{0} selected", n.ToString(CultureInfo.CurrentCulture)));
            return Result.Success;
        }

        // The dots the dialog is currently showing. Each callback re-judges
        // every dot against the query, which is what makes a removed word
        // deselect as readily as an added one selects.
        private class LiveSelection
        {
            private readonly RhinoDoc _doc;
            private readonly HashSet<Guid> _added = new HashSet<Guid>();

            public LiveSelection(RhinoDoc doc) { _doc = doc; }

            // Returns how many dots match.
            public int Show(DotQuery query)
            {
                // Match case uses an ordinal comparison, so "A" and "a" differ; otherwise
                // OrdinalIgnoreCase, which folds case without regard to the current culture.
                StringComparison how = query.MatchCase
                    ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

                // Only normal dots are judged: locked and hidden ones are never selected or
                // counted, so the count shown can be lower than the number of dots in the model.
                ObjectEnumeratorSettings settings = new ObjectEnumeratorSettings();
                settings.ObjectTypeFilter = ObjectType.TextDot;
                settings.NormalObjects = true;
                settings.LockedObjects = false;
                settings.HiddenObjects = false;

                int n = 0;
                // Redraw is held off while many dots change selection, then turned back on. An
                // exception inside the loop would leave redraw off.
                _doc.Views.RedrawEnabled = false;
                foreach (RhinoObject obj in _doc.Objects.GetObjectList(settings))
                {
                    TextDot dot = obj.Geometry as TextDot;
                    if (dot == null || dot.Text == null)
                        continue;

                    if (Matches(dot.Text, query, how))
                    {
                        n++;
                        // A dot that was already selected, by the user or earlier, is counted but
                        // never recorded in _added, so Cancel and later edits never deselect it.
                        if (obj.IsSelected(false) == 0)
                        {
                            // Record the dot only when Select reports success, so Undo touches
                            // nothing it did not select.
                            if (obj.Select(true) > 0)
                                _added.Add(obj.Id);
                        }
                    }
                    else if (_added.Remove(obj.Id))
                    {
                        // We selected it, and the query no longer asks for it.
                        obj.Select(false);
                    }
                }
                _doc.Views.RedrawEnabled = true;
                _doc.Views.Redraw();
                return n;
            }

            // Cancel: everything this command selected is selected no longer.
            public void Undo()
            {
                // Objects deleted since they were selected are skipped, because FindId gives null
                // for them.
                foreach (Guid id in _added)
                {
                    RhinoObject obj = _doc.Objects.FindId(id);
                    if (obj != null) obj.Select(false);
                }
                _added.Clear();
                _doc.Views.Redraw();
            }

            private static bool Matches(string s_dot, DotQuery query, StringComparison how)
            {
                // An empty query matches nothing, so clearing the text box deselects every dot
                // this command added instead of selecting every dot.
                if (string.IsNullOrEmpty(query.Text))
                    return false;
                // Include is a substring test: "A1" matches "A10" and "BA1". Exact needs the whole
                // text to be equal under the chosen case rule.
                return query.Include
                    ? s_dot.IndexOf(query.Text, how) >= 0
                    : string.Equals(s_dot, query.Text, how);
            }
        }
    }
}
