/*
 * Selects every normal, unlocked and visible text dot whose text exactly equals the text of any
 * dot the user picks. The command asks for one or more dots and collects their texts into an
 * ordinal set. It then walks the document's text dots and selects each one whose text is in that
 * set, counting the selections that succeed. A picked dot with no text stops the command before
 * anything is selected.
 */
using ZensaVan.Localization;
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;

namespace galvaVex.AnnotationCommands
{
    // Select every TextDot whose content matches the content of dot(s) the
    // user picked - the whole same-spelt set, wherever it lies in the model.
    //
    //   SelSameDots  Select dots to select same dots

    public class SelSameDotsCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        public SelSameDotsCommand()
        {
            // Instance points at the most recently constructed command.
            Instance = this;
            RegisterLocalization();
        }

        /// <summary>
        /// Registers the prompt, the empty-dot message and the count message for each listed
        /// culture.
        /// </summary>
        void RegisterLocalization()
        {
            L.RegSTR("Select dots", new (string, string)[] {
                ("en-US","Select dots to select same dots."),
                ("ko-KR","같은 내용의 Dot을 선택할 Dot를 선택 하세요."),
                ("ja-JP","同じテキストドットを選択するため、テキストドットを選択します。"),
                ("zh-CN","选取文字点以选取相同的文字点。"),
                ("zh-TW","選取文字點以選取相同的文字點。"),
                ("fr-FR","Sélectionnez des points texte pour sélectionner les mêmes points texte."),
                ("de-DE","Textpunkte wählen, um gleiche Textpunkte zu wählen."),
                ("it-IT","Selezionare punti testo per selezionare i punti testo uguali."),
                ("es-ES","Seleccione puntos de texto para seleccionar los puntos de texto iguales."),
                ("cs-CZ","Vyberte textové body pro výběr stejných textových bodů."),
                ("pl-PL","Wybierz punkty tekstowe, aby wybrać takie same punkty tekstowe."),
                ("pt-PT","Selecione pontos de texto para selecionar os pontos de texto iguais."),
                ("pt-BR","Selecione pontos de texto para selecionar os pontos de texto iguais."),
                ("ru-RU","Выберите текстовые точки, чтобы выбрать такие же текстовые точки.") });
            L.RegSTR("No text in dot", new (string, string)[] {
                ("en-US","No text in the selected dot"),
                ("ko-KR","Dot의 텍스트가 없습니다."),
                ("ja-JP","選択したテキストドットにテキストがありません"),
                ("zh-CN","所选文字点中没有文字"),
                ("zh-TW","所選文字點中沒有文字"),
                ("fr-FR","Aucun texte dans le point texte sélectionné"),
                ("de-DE","Kein Text im gewählten Textpunkt"),
                ("it-IT","Nessun testo nel punto testo selezionato"),
                ("es-ES","No hay texto en el punto de texto seleccionado"),
                ("cs-CZ","Ve vybraném textovém bodu není žádný text"),
                ("pl-PL","Brak tekstu w wybranym punkcie tekstowym"),
                ("pt-PT","Sem texto no ponto de texto selecionado"),
                ("pt-BR","Sem texto no ponto de texto selecionado"),
                ("ru-RU","В выбранной текстовой точке нет текста") });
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

        public static SelSameDotsCommand Instance { get; private set; }
        public override string EnglishName => "SelSameDots";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // Ask for the dots whose content is to be selected. At least one.
            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select dots"));
            go.GeometryFilter = ObjectType.TextDot;
            // A minimum of one and a maximum of zero means at least one dot, with no upper limit.
            go.GetMultiple(1, 0);
            // Escape or a failed pick returns that result unchanged and selects nothing.
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            // Collect the content of the selected dots. The texts are
            // compared as they stand, white space and all, so dots that
            // were typed identically - with the same blanks - match.
            HashSet<string> texts = new HashSet<string>(StringComparer.Ordinal);
            // Duplicates collapse in the set. For example, picking three dots reading A and one
            // reading B leaves two texts to look for.
            foreach (ObjRef objRef in go.Objects())
            {
                TextDot dot = objRef.Geometry() as TextDot;
                // A pick that is not a TextDot is skipped rather than treated as an error.
                if (dot == null)
                    continue;
                // One empty dot ends the whole command with Nothing, even when other picked dots
                // have text.
                if (string.IsNullOrEmpty(dot.Text))
                {
                    RhinoApp.WriteLine(L.STR("No text in dot"));
                    return Result.Nothing;
                }
                texts.Add(dot.Text);
            }
            // Reached only if no pick yielded a TextDot.
            if (texts.Count == 0)
                return Result.Nothing;

            // Select every dot in the document carrying one of those texts.
            ObjectEnumeratorSettings settings = new ObjectEnumeratorSettings();
            settings.ObjectTypeFilter = ObjectType.TextDot;
            settings.NormalObjects = true;
            settings.LockedObjects = false;
            // Only normal dots are searched, so locked and hidden ones stay unselected even when
            // their text matches.
            settings.HiddenObjects = false;
            int n = 0;
            // Redraw is held off during the loop and done once after it, instead of once for each
            // selected dot.
            doc.Views.RedrawEnabled = false;
            foreach (RhinoObject obj in doc.Objects.GetObjectList(settings))
            {
                TextDot dot = obj.Geometry as TextDot;
                // The comparison is case-sensitive, so Abc and abc differ. The picked dots
                // themselves are found here again and count towards n.
                if (dot == null || !texts.Contains(dot.Text))
                    continue;
                // n counts only the dots whose Select call reports success.
                if (obj.Select(true) > 0)
                    n++;
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            RhinoApp.WriteLine(L.STR("{0} selected", n));
            return Result.Success;
        }
    }
}
