/*
 * Places sequentially numbered text dots at picked points, each label being an optional prefix
 * followed by a number. RunCommand asks for the prefix and has HighestSerial scan the existing
 * visible dots for the largest number already used after that prefix. Numbering starts one above
 * it, so repeated runs continue the series instead of restarting at 1. Points are picked in a loop
 * until the user stops, and all dots made in this run are selected at the end.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

using ZensaVan.Localization;
using ZensaVan.Utilities;

namespace galvaVex.AnnotationCommands
{
    public class DotSerialCommand : Command
    {
        void RegisterLocalization()
        {
            L.RegSTR("Dot prefix",              ("en-US", "Dot prefix text. Press Enter for no prefix."), ("ko-KR", "접두어를 입력하세요. 사용 않을 경우 엔터를 누르세요."), ("ja-JP", "テキストドットの接頭辞を入力します。接頭辞なしの場合は Enter を押します。"), ("zh-CN", "输入文字点前缀。无前缀请按 Enter。"), ("zh-TW", "輸入文字點前綴。無前綴請按 Enter。"), ("fr-FR", "Préfixe du point texte. Appuyez sur Entrée pour aucun préfixe."), ("de-DE", "Präfix für Textpunkt. Eingabetaste für kein Präfix."), ("it-IT", "Prefisso del punto testo. Premere Invio per nessun prefisso."), ("es-ES", "Prefijo del punto de texto. Pulse Intro para no usar prefijo."), ("cs-CZ", "Předpona textového bodu. Bez předpony stiskněte Enter."), ("pl-PL", "Prefiks punktu tekstowego. Naciśnij Enter, aby nie używać prefiksu."), ("pt-PT", "Prefixo do ponto de texto. Prima Enter para nenhum prefixo."), ("pt-BR", "Prefixo do ponto de texto. Prima Enter para nenhum prefixo."), ("ru-RU", "Префикс текстовой точки. Нажмите Enter, чтобы не использовать префикс."));
            L.RegSTR("Point to add dot {0}",    ("en-US", "Point to add dot-{0}"), ("ko-KR", "Dot 을 놓을 점 -{0}"), ("ja-JP", "テキストドットを追加する点-{0}"), ("zh-CN", "添加文字点的位置-{0}"), ("zh-TW", "新增文字點的位置-{0}"), ("fr-FR", "Point où ajouter le point texte-{0}"), ("de-DE", "Punkt zum Hinzufügen von Textpunkt-{0}"), ("it-IT", "Punto per aggiungere punto testo-{0}"), ("es-ES", "Punto para añadir punto de texto-{0}"), ("cs-CZ", "Bod pro přidání textového bodu-{0}"), ("pl-PL", "Punkt dodania punktu tekstowego-{0}"), ("pt-PT", "Ponto para adicionar ponto de texto-{0}"), ("pt-BR", "Ponto para adicionar ponto de texto-{0}"), ("ru-RU", "Точка для добавления текстовой точки-{0}"));
        }
        readonly Localizer L = Localizer.Create();

        public DotSerialCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static DotSerialCommand Instance { get; private set; }

        public override string EnglishName => "DotSerial";


        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Utilities.LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            // Get prefix text
            var getPrefix = new Rhino.Input.Custom.GetString();
            getPrefix.SetCommandPrompt(L.STR("Dot prefix"));
            // Enter with no text returns Nothing rather than String, which is the no-prefix case;
            // only Cancel stops the command here.
            getPrefix.AcceptNothing(true);
            var rcPrefix = getPrefix.Get();
            if (rcPrefix == GetResult.Cancel) return Result.Cancel;

            string s_prefix = (rcPrefix == GetResult.String) ? (getPrefix.StringResult() ?? "") : "";

            // Start number is the highest existing dot number + 1
            int n_serial = HighestSerial(doc, s_prefix) + 1;

            var ids = new List<Guid>();
            // Each pass prompts with the label it is about to place; Enter, Escape or any other
            // non-point result ends the series without a further dot.
            while (true)
            {
                string s_label = s_prefix + n_serial.ToString();
                var getPoint = new GetPoint();
                getPoint.SetCommandPrompt(L.STR("Point to add dot {0}", s_label));
                var rc = getPoint.Get();
                if (rc != GetResult.Point) break;

                Guid id = doc.Objects.AddTextDot(s_label, getPoint.Point());
                if (id != Guid.Empty) ids.Add(id);

                // The number advances after every picked point, including one whose dot the
                // document did not add.
                n_serial++;
                doc.Views.Redraw();
            }

            // Nothing is returned when the loop ended before any dot was added, so the final
            // selection is skipped.
            if (ids.Count == 0) return Result.Nothing;

            // final selection
            foreach (var id in ids)
                doc.Objects.Select(id, true);
            doc.Views.Redraw();

            return Result.Success;
        }

        // Highest existing serial number following the prefix, 0 if none
        static int HighestSerial(RhinoDoc doc, string s_prefix)
        {
            // Only normal text dots are scanned, so numbers on hidden or locked dots are not seen
            // and can be reused.
            var settings = new ObjectEnumeratorSettings
            {
                ObjectTypeFilter = ObjectType.TextDot,
                NormalObjects = true,
                LockedObjects = false,
                HiddenObjects = false
            };

            int n_highest = 0;
            foreach (var obj in doc.Objects.GetObjectList(settings))
            {
                var dot = obj.Geometry as TextDot;
                if (dot == null || string.IsNullOrEmpty(dot.Text)) continue;

                string s_text = dot.Text;
                // The prefix match is ordinal and case-sensitive: with prefix "A", "A12" yields
                // 12, while "a12" and "B3" are skipped; with an empty prefix every dot's full text
                // is checked.
                if (s_prefix.Length > 0)
                {
                    // must carry prefix
                    if (!s_text.StartsWith(s_prefix, StringComparison.Ordinal)) continue;

                    s_text = s_text.Substring(s_prefix.Length);
                }
                // A dot whose text is the prefix alone leaves nothing to parse.
                if (s_text.Length == 0) continue;

                // The whole remainder must be digits, so "A1b", "A-3" and "A 4" are skipped.
                bool b_digits = true;
                foreach (char c in s_text)
                {
                    if (!char.IsDigit(c))
                    {
                        b_digits = false;
                        break;
                    }
                }
                if (!b_digits) continue;

                // char.IsDigit also admits non-ASCII digits, and int.TryParse turns down those and
                // values beyond int range such as "99999999999", so such dots are skipped.
                if (int.TryParse(s_text, out int n_value) && n_value > n_highest)
                    n_highest = n_value;
            }
            return n_highest;
        }
    }
}
