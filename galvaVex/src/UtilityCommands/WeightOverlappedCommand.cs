/*
 * Runs the WeightOverlapped command. After a license check it lets the user pick objects, clears
 * the document selection, then requires at least two objects, all closed, and a model with a unit
 * system. Only then does it hand the objects and the localized title to OverlapVolumeForm. It
 * computes no weight itself, and it stops once the form has been opened. All user-facing text
 * comes from the localizer L, whose keys the constructor registers before RunCommand can look them
 * up.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using galvaVex.Utilities;
using ZensaVan.Localization;

namespace galvaVex.UtilityCommands
{
    /// <summary>
    /// Command registered under the English name WeightOverlapped; its only state is the localizer
    /// and the static Instance reference.
    /// </summary>
    public class WeightOverlappedCommand : Command
    {
        /// <summary>
        /// Created during field initialization, so it already exists when the constructor calls
        /// RegisterLocalization to fill it.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Stores itself in Instance and registers every localized string, so that each STR lookup
        /// in RunCommand finds its key.
        /// </summary>
        public WeightOverlappedCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        /// <summary>
        /// Holds the most recently constructed command object; the setter is private, so only the
        /// constructor assigns it.
        /// </summary>
        public static WeightOverlappedCommand Instance { get; private set; }

        public override string EnglishName => "WeightOverlapped";

        /// <summary>
        /// Each RegSTR call maps a short key to its text in fourteen culture codes; the key strings
        /// here must match those passed to STR in RunCommand exactly.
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
            
            // The key is a short tag but its text is a full sentence; it is written to the command
            // line when fewer than two objects remain, and it points the user to WeightSolid.
            L.RegSTR("Need 2 more", 
                ("en-US", "Select 2 more objects, use WeightSolid command for non-overlapped object."),
                ("ko-KR", "2개 이상의 개체를 선택하세요. 겹침이 없는 개체는 WeightSolid 명령을 사용하세요."),
                ("ja-JP", "2つ以上のオブジェクトを選択してください。重なりのないオブジェクトには WeightSolid コマンドを使用してください。"),
                ("zh-CN", "请选择至少 2 个物件，对于没有重叠的物件请使用 WeightSolid 命令。"),
                ("zh-TW", "請選擇至少 2 個物件，對於沒有重疊的物件請使用 WeightSolid 指令。"),
                ("fr-FR", "Sélectionnez au moins 2 objets ; pour les objets qui ne se chevauchent pas, utilisez la commande WeightSolid."),
                ("de-DE", "Mindestens 2 Objekte wählen; für sich nicht überlappende Objekte den Befehl WeightSolid verwenden."),
                ("it-IT", "Seleziona almeno 2 oggetti; per gli oggetti non sovrapposti usa il comando WeightSolid."),
                ("es-ES", "Seleccione al menos 2 objetos; para objetos que no se solapan, use el comando WeightSolid."),
                ("cs-CZ", "Vyberte alespoň 2 objekty; pro objekty, které se nepřekrývají, použijte příkaz WeightSolid."),
                ("pl-PL", "Wybierz co najmniej 2 obiekty; dla obiektów, które się nie nakładają, użyj polecenia WeightSolid."),
                ("pt-PT", "Selecione pelo menos 2 objetos; para objetos que não se sobrepõem, use o comando WeightSolid."),
                ("pt-BR", "Selecione pelo menos 2 objetos; para objetos que não se sobrepõem, use o comando WeightSolid."),
                ("ru-RU", "Выберите не менее 2 объектов; для непересекающихся объектов используйте команду WeightSolid.")
            );
            
            // Shared by two calls: it goes to the closedness check as its title and to the overlap
            // form as its title.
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
            
            // Passed to OnlyClosed together with Title as the text for objects that are not
            // closed.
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
            
            // This message and the title registered next are shown together in one dialog when the
            // model unit is rejected.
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
        }

        /// <summary>
        /// Returns Cancel when the license is not validated, the pick's own result when the pick
        /// does not succeed, Failure for each rejected selection or unit state, and Success once
        /// the form has been opened.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A failed license check yields Cancel rather than Failure, before any prompt appears.
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;
            
            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select solids"));
            // Surfaces and the polysurface filter are allowed through, so open geometry can be
            // picked; closedness is enforced afterwards by OnlyClosed.
            go.GeometryFilter = ObjectType.Brep | ObjectType.Extrusion | ObjectType.Mesh | ObjectType.Surface | ObjectType.PolysrfFilter;

            // The minimum is one and a maximum of 0 means no upper limit. The two-object rule is
            // checked later, so a single pick is accepted here and then rejected with a message.
            go.GetMultiple(1, 0);
            
            // Any result other than Success, such as a cancel, is returned unchanged.
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();
            
            List<RhinoObject> rhObjs = new List<RhinoObject>();
            
            for (int i = 0; i < go.ObjectCount; i++)
            {
                RhinoObject rhObj = go.Object(i).Object();
                // References that do not resolve to an object are skipped, so rhObjs can hold
                // fewer entries than ObjectCount, and the count check below uses the filtered
                // number.
                if (rhObj != null)
                    rhObjs.Add(rhObj);
            }

            // Disable preselected objects.
            doc.Objects.UnselectAll();
            
            // The selection is already cleared at this point, so a rejected pick also leaves
            // nothing selected. For example, picking one solid prints the message and returns
            // Failure.
            if (rhObjs.Count < 2)
            {
                RhinoApp.WriteLine(L.STR("Need 2 more"));
                return Result.Failure;
            }
            
            // The localized message and title are handed to OnlyClosed; a false result ends the
            // command before the unit check.
            if (!SolidVolume.OnlyClosed(doc, rhObjs, L.STR("Not closed"), L.STR("Title")))
                return Result.Failure;
            
            // Check unit system
            if (doc.ModelUnitSystem == UnitSystem.None || (int)doc.ModelUnitSystem == 255)
            {
                // Besides UnitSystem.None, a raw enum value of 255 is also rejected here, before
                // the form is opened.
                Dialogs.ShowMessage(L.STR("No unit"), 
                                    L.STR("No unit title"));
                return Result.Failure;
            }

            // Receives the document, the filtered objects, the localized title and a true flag.
            // Nothing is read back from the form, and the command reports Success as soon as Open
            // returns.
            galvaVex.SolidCommands.OverlapVolumeForm.Open(doc, rhObjs, L.STR("Title"), true);

            return Result.Success;
        }
    }
}
