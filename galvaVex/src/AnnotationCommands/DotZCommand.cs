/*
 * Labels picked points with their world Z coordinate as text dots, one per pick, until the user
 * ends the prompt. A single digit-count option lives across all prompts and can be changed through
 * the ndigits option or by typing a number, and the new count applies to every later dot.
 */
using System;
using System.IO;
using System.Globalization;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

using ZensaVan.Localization;
using galvaVex.Utilities;

namespace galvaVex.AnnotationCommands
{
    public class DotZCommand : Command
    {
        void RegisterLocalization()
        {
            L.RegSTR("Point to evaluate",       ("en-US", "Point to evaluate Z level"), ("ko-KR", "Z 높이를 확인할 점"), ("ja-JP", "Zレベルを確認する点"), ("zh-CN", "要检查 Z 高度的点"), ("zh-TW", "要檢查 Z 高度的點"), ("fr-FR", "Point dont évaluer le niveau Z"), ("de-DE", "Punkt zur Ermittlung der Z-Höhe"), ("it-IT", "Punto di cui valutare il livello Z"), ("es-ES", "Punto para evaluar el nivel Z"), ("cs-CZ", "Bod pro zjištění úrovně Z"), ("pl-PL", "Punkt do sprawdzenia poziomu Z"), ("pt-PT", "Ponto para avaliar o nível Z"), ("pt-BR", "Ponto para avaliar o nível Z"), ("ru-RU", "Точка для определения уровня Z"));
            L.RegSTR("Z level {0}",             ("en-US", "Z level in world coordinates= {0}"), ("ko-KR", "절대좌표 Z 높이= {0}"), ("ja-JP", "ワールド座標のZレベル= {0}"), ("zh-CN", "世界坐标 Z 高度= {0}"), ("zh-TW", "世界座標 Z 高度= {0}"), ("fr-FR", "Niveau Z en coordonnées universelles= {0}"), ("de-DE", "Z-Höhe in Weltkoordinaten= {0}"), ("it-IT", "Livello Z in coordinate globali= {0}"), ("es-ES", "Nivel Z en coordenadas globales= {0}"), ("cs-CZ", "Úroveň Z ve světových souřadnicích= {0}"), ("pl-PL", "Poziom Z we współrzędnych globalnych= {0}"), ("pt-PT", "Nível Z em coordenadas globais= {0}"), ("pt-BR", "Nível Z em coordenadas globais= {0}"), ("ru-RU", "Уровень Z в мировых координатах= {0}"));
        }
        readonly Localizer L = Localizer.Create();


        public DotZCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static DotZCommand Instance { get; private set; }

        public override string EnglishName => "DotZ";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Utilities.LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            // Created once outside the loop so a changed digit count carries over to later picks;
            // the lower limit is 0.
            var optDigits = new OptionInteger(ToleranceDigits.Of(doc), true, 0);
            while (true)
            {
                // A new GetPoint is built each pass, and the option is re-added by ref so the
                // prompt shows the current count.
                var getter = new GetPoint();
                getter.SetCommandPrompt(L.STR("Point to evaluate"));
                // Number of digits via typing a number or via option
                getter.AddOptionInteger("ndigits", ref optDigits);
                // Lets a typed number, zero included, come back as Number instead of being read as
                // a coordinate.
                getter.AcceptNumber(true, true);
                var rc = getter.Get();

                if (rc == GetResult.Point)
                {
                    var pt = getter.Point();
                    // Rounding is capped at 15 because Math.Round accepts at most 15 fractional
                    // digits; with 2 digits a Z of 3.14159 shows as 3.14.
                    double z = Math.Round(pt.Z, Math.Min(optDigits.CurrentValue, 15));
                    // The dot text uses the current culture's decimal separator.
                    doc.Objects.AddTextDot(z.ToString(CultureInfo.CurrentCulture), pt);
                    doc.Views.Redraw();
                    // The command line reports the unrounded Z.
                    RhinoApp.WriteLine(L.STR("Z level {0}", pt.Z));
                }
                else if (rc == GetResult.Option) continue;

                else if (rc == GetResult.Number)
                {
                    // The cast truncates, so typing 3.7 sets 3 digits; a negative number is
                    // ignored and the count stays as it was.
                    int n_typed = (int)getter.Number();
                    if (n_typed >= 0) optDigits.CurrentValue = n_typed;
                }
                else break;
            }

            // Success is returned whenever the loop ends, even if no dot was added.
            return Result.Success;
        }
    }
}
