/*
 * Runs the WeightSolid command, which reports one combined weight for one or more closed objects.
 * The flow is a license check, an object pick, closedness and unit checks, then a density prompt
 * through DensityChoiceDialog. Each object's volume from SolidVolume.Of is summed, converted to
 * cubic centimetres and multiplied by the chosen density in g/cc. The figures are formatted into a
 * localized text block and shown in a ReportDialog. Each failed check ends the command before the
 * density dialog appears, and all strings come from the localizer L, which the constructor fills.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using galvaVex.Utilities;
using galvaVex.UI;
using ZensaVan.Localization;

namespace galvaVex.UtilityCommands
{
    /// <summary>
    /// Command registered as WeightSolid; unlike WeightOverlapped it accepts a single object and
    /// computes the weight itself.
    /// </summary>
    public class WeightSolidCommand : Command
    {
        /// <summary>
        /// Created during field initialization, so it exists before the constructor registers
        /// strings into it.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Sets Instance and registers all keys so that every STR call in RunCommand resolves.
        /// </summary>
        public WeightSolidCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        /// <summary>
        /// Holds the most recently constructed command object; only the constructor assigns it.
        /// </summary>
        public static WeightSolidCommand Instance { get; private set; }

        public override string EnglishName => "WeightSolid";

        /// <summary>
        /// Registers the prompt and check messages, whose wording matches WeightOverlapped, plus
        /// the labels of the report; each key must match its STR call exactly.
        /// </summary>
        void RegisterLocalization()
        {
            L.RegSTR("Select solids", 
                ("en-US", "Select solids or solid meshes for weight calculation"),
                ("ko-KR", "무게 계산할 솔리드나 솔리드메시 개체들을 선택하세요"),
                ("ja-JP", "重量を計算するソリッドまたはソリッドメッシュを選択"),
                ("zh-CN", "选择要计算重量的实体或实体网格"),
                ("zh-TW", "選擇要計算重量的實體或實體網格"),
                ("fr-FR", "Sélectionnez les solides ou maillages solides pour le calcul du poids"),
                ("de-DE", "Volumenkörper oder Volumennetze für die Gewichtsberechnung wählen"),
                ("it-IT", "Seleziona solidi o mesh solide per il calcolo del peso"),
                ("es-ES", "Seleccione sólidos o mallas sólidas para calcular el peso"),
                ("cs-CZ", "Vyberte tělesa nebo tělesové sítě pro výpočet hmotnosti"),
                ("pl-PL", "Wybierz bryły lub siatki bryłowe do obliczenia masy"),
                ("pt-PT", "Selecione sólidos ou malhas sólidas para o cálculo do peso"),
                ("pt-BR", "Selecione sólidos ou malhas sólidas para o cálculo do peso"),
                ("ru-RU", "Выберите тела или твердотельные сетки для расчёта массы")
            );
            
            L.RegSTR("Title", 
                ("en-US", "Weight Solids"),
                ("ko-KR", "무게 계산"),
                ("ja-JP", "ソリッドの重量"),
                ("zh-CN", "实体重量"),
                ("zh-TW", "實體重量"),
                ("fr-FR", "Poids des solides"),
                ("de-DE", "Gewicht von Volumenkörpern"),
                ("it-IT", "Peso dei solidi"),
                ("es-ES", "Peso de sólidos"),
                ("cs-CZ", "Hmotnost těles"),
                ("pl-PL", "Masa brył"),
                ("pt-PT", "Peso dos sólidos"),
                ("pt-BR", "Peso dos sólidos"),
                ("ru-RU", "Масса тел")
            );
            
            // Passed with Title to OnlyClosed as the text for objects that are not closed.
            L.RegSTR("Not closed", 
                ("en-US", "Selected object(s) are not closed."),
                ("ko-KR", "선택된 개체는 솔리드가 아닙니다."),
                ("ja-JP", "選択したオブジェクトは閉じていません。"),
                ("zh-CN", "所选物件不是封闭的。"),
                ("zh-TW", "所選物件不是封閉的。"),
                ("fr-FR", "Les objets sélectionnés ne sont pas fermés."),
                ("de-DE", "Die gewählten Objekte sind nicht geschlossen."),
                ("it-IT", "Gli oggetti selezionati non sono chiusi."),
                ("es-ES", "Los objetos seleccionados no están cerrados."),
                ("cs-CZ", "Vybrané objekty nejsou uzavřené."),
                ("pl-PL", "Wybrane obiekty nie są zamknięte."),
                ("pt-PT", "Os objetos selecionados não estão fechados."),
                ("pt-BR", "Os objetos selecionados não estão fechados."),
                ("ru-RU", "Выбранные объекты не замкнуты.")
            );
            
            // Shown together with the next entry in a single dialog when the model unit is
            // rejected.
            L.RegSTR("No unit", 
                ("en-US", "Current unit is not specified, check model unit system."),
                ("ko-KR", "단위가 지정되지 않았습니다. 모델 단위를 확인하세요."),
                ("ja-JP", "現在の単位が指定されていません。モデルの単位系を確認してください。"),
                ("zh-CN", "当前未指定单位，请检查模型单位系统。"),
                ("zh-TW", "目前未指定單位，請檢查模型單位系統。"),
                ("fr-FR", "L'unité actuelle n'est pas définie, vérifiez le système d'unités du modèle."),
                ("de-DE", "Die aktuelle Einheit ist nicht festgelegt, Einheitensystem des Modells prüfen."),
                ("it-IT", "L'unità corrente non è specificata, controlla il sistema di unità del modello."),
                ("es-ES", "La unidad actual no está especificada, compruebe el sistema de unidades del modelo."),
                ("cs-CZ", "Aktuální jednotka není zadána, zkontrolujte systém jednotek modelu."),
                ("pl-PL", "Bieżąca jednostka nie jest określona, sprawdź system jednostek modelu."),
                ("pt-PT", "A unidade atual não está especificada, verifique o sistema de unidades do modelo."),
                ("pt-BR", "A unidade atual não está especificada, verifique o sistema de unidades do modelo."),
                ("ru-RU", "Текущая единица не задана, проверьте систему единиц модели.")
            );
            
            L.RegSTR("No unit title", 
                ("en-US", "No Unit"),
                ("ko-KR", "단위 없음"),
                ("ja-JP", "単位なし"),
                ("zh-CN", "无单位"),
                ("zh-TW", "無單位"),
                ("fr-FR", "Sans unité"),
                ("de-DE", "Keine Einheit"),
                ("it-IT", "Nessuna unità"),
                ("es-ES", "Sin unidad"),
                ("cs-CZ", "Bez jednotky"),
                ("pl-PL", "Brak jednostki"),
                ("pt-PT", "Sem unidade"),
                ("pt-BR", "Sem unidade"),
                ("ru-RU", "Без единиц")
            );
            
            // From here on the keys label the report lines, in the same order in which RunCommand
            // appends them.
            L.RegSTR("Total weight", 
                ("en-US", "Total weight"),
                ("ko-KR", "전체 무게"),
                ("ja-JP", "合計重量"),
                ("zh-CN", "总重量"),
                ("zh-TW", "總重量"),
                ("fr-FR", "Poids total"),
                ("de-DE", "Gesamtgewicht"),
                ("it-IT", "Peso totale"),
                ("es-ES", "Peso total"),
                ("cs-CZ", "Celková hmotnost"),
                ("pl-PL", "Masa całkowita"),
                ("pt-PT", "Peso total"),
                ("pt-BR", "Peso total"),
                ("ru-RU", "Общая масса")
            );
            
            L.RegSTR("Object number", 
                ("en-US", "Object number"),
                ("ko-KR", "개체 수"),
                ("ja-JP", "オブジェクト数"),
                ("zh-CN", "物件数"),
                ("zh-TW", "物件數"),
                ("fr-FR", "Nombre d'objets"),
                ("de-DE", "Objektanzahl"),
                ("it-IT", "Numero oggetti"),
                ("es-ES", "Número de objetos"),
                ("cs-CZ", "Počet objektů"),
                ("pl-PL", "Liczba obiektów"),
                ("pt-PT", "Número de objetos"),
                ("pt-BR", "Número de objetos"),
                ("ru-RU", "Число объектов")
            );
            
            L.RegSTR("Volume", 
                ("en-US", "Volume"),
                ("ko-KR", "부피"),
                ("ja-JP", "体積"),
                ("zh-CN", "体积"),
                ("zh-TW", "體積"),
                ("fr-FR", "Volume"),
                ("de-DE", "Volumen"),
                ("it-IT", "Volume"),
                ("es-ES", "Volumen"),
                ("cs-CZ", "Objem"),
                ("pl-PL", "Objętość"),
                ("pt-PT", "Volume"),
                ("pt-BR", "Volume"),
                ("ru-RU", "Объём")
            );
            
            L.RegSTR("Density", 
                ("en-US", "Density"),
                ("ko-KR", "밀도"),
                ("ja-JP", "密度"),
                ("zh-CN", "密度"),
                ("zh-TW", "密度"),
                ("fr-FR", "Densité"),
                ("de-DE", "Dichte"),
                ("it-IT", "Densità"),
                ("es-ES", "Densidad"),
                ("cs-CZ", "Hustota"),
                ("pl-PL", "Gęstość"),
                ("pt-PT", "Densidade"),
                ("pt-BR", "Densidade"),
                ("ru-RU", "Плотность")
            );
            
            L.RegSTR("Weight", 
                ("en-US", "Weight"),
                ("ko-KR", "무게"),
                ("ja-JP", "重量"),
                ("zh-CN", "重量"),
                ("zh-TW", "重量"),
                ("fr-FR", "Poids"),
                ("de-DE", "Gewicht"),
                ("it-IT", "Peso"),
                ("es-ES", "Peso"),
                ("cs-CZ", "Hmotnost"),
                ("pl-PL", "Waga"),
                ("pt-PT", "Peso"),
                ("pt-BR", "Peso"),
                ("ru-RU", "Вес")
            );
        }

        /// <summary>
        /// Returns Cancel for a failed license check or a declined density dialog, the pick's own
        /// result if the pick does not succeed, Failure for an empty, open or unitless selection,
        /// and Success after the report is shown.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;
            
            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select solids"));
            // Open surfaces can pass this filter; closedness is enforced later by OnlyClosed.
            go.GeometryFilter = ObjectType.Brep | ObjectType.Extrusion | ObjectType.Mesh | ObjectType.Surface | ObjectType.PolysrfFilter;

            // Asks for at least one object with no upper limit (a maximum of 0).
            go.GetMultiple(1, 0);
            
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();
            
            List<RhinoObject> rhObjs = new List<RhinoObject>();
            
            for (int i = 0; i < go.ObjectCount; i++)
            {
                RhinoObject rhObj = go.Object(i).Object();
                // References that do not resolve are skipped, so the reported object count can be
                // lower than the number picked.
                if (rhObj != null)
                    rhObjs.Add(rhObj);
            }

            // If no pick resolved to an object, the list is empty and the command fails without
            // any message.
            if (rhObjs.Count == 0)
                return Result.Failure;
                
            // A false result from OnlyClosed ends the command before the unit check and the
            // density prompt.
            if (!SolidVolume.OnlyClosed(doc, rhObjs, L.STR("Not closed"), L.STR("Title")))
                return Result.Failure;
            
            // Check unit system
            if (doc.ModelUnitSystem == UnitSystem.None || (int)doc.ModelUnitSystem == 255)
            {
                // Both UnitSystem.None and a raw value of 255 are rejected before any volume is
                // scaled, since the cc figures below depend on the model unit.
                Dialogs.ShowMessage(L.STR("No unit"), 
                                    L.STR("No unit title"));
                return Result.Failure;
            }

            DensityChoiceDialog densityDlg = new DensityChoiceDialog();

            // A false result from Ask ends the command as Cancel; Density is read only after a
            // true result.
            if (!densityDlg.Ask(doc))
                return Result.Cancel;
            
            // This is a length factor, which is why it is applied three times below.
            double unitScale = SolidVolume.ToCentimetres(doc);
            double volume = 0;
            
            // Each object's volume is added on its own, so space shared by overlapping objects is
            // counted once per object; the other command's message sends only non-overlapped
            // objects here.
            foreach (RhinoObject rhObj in rhObjs)
                volume = volume + SolidVolume.Of(rhObj);
            
            // Volume scales with the cube of length. With a factor of 0.1, for example, 2000 cubic
            // model units become 2000 × 0.001 = 2 cc.
            volume = volume * unitScale * unitScale * unitScale;

            // Cubic centimetres times a density reported in g/cc gives grams; for example, 2 cc at
            // 7.85 gives 15.7 g.
            double weight = volume * densityDlg.Density;
            // Volume and weight get one more decimal place than ToleranceDigits returns; density
            // is rounded to a fixed four places instead.
            int decPl = ToleranceDigits.Of(doc) + 1;

            StringBuilder sb = new StringBuilder();
            
            sb.AppendLine(L.STR("Total weight"));
            sb.AppendLine(L.STR("Object number") + ": " + rhObjs.Count.ToString());
            // Math.Round is followed by a plain ToString, which uses the current culture, so the
            // decimal separator follows the user's locale, unlike DensityEntry.Text.
            sb.AppendLine(L.STR("Volume") + ": " + Math.Round(volume, decPl).ToString() + " cc");
            sb.AppendLine(L.STR("Density") + ": " + Math.Round(densityDlg.Density, 4).ToString() + " g/cc");
            
            // Above 1000 g the weight is shown in Kg: 2500 g becomes 2.5 Kg, while exactly 1000 g
            // stays 1000 g.
            if (weight > 1000)
                sb.AppendLine(L.STR("Weight") + ": " + Math.Round(weight / 1000, decPl).ToString() + " Kg");
            else
                sb.AppendLine(L.STR("Weight") + ": " + Math.Round(weight, decPl).ToString() + " g");
            
            ReportDialog myReportDialog = new ReportDialog(L.STR("Title"),
                                                           sb.ToString(),
                                                           6);
            
            // The dialog's result is not used; the command returns Success once Ask returns.
            myReportDialog.Ask(doc);

            return Result.Success;
        }
    }
}
