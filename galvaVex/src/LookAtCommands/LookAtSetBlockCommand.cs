/*
 * Turns the selected objects into a new block definition and replaces them with one instance of
 * it. RunCommand runs in a fixed order: license check, object selection, base point, and a name
 * prompt that repeats while the typed name already exists. It then copies geometry and attributes
 * and adds the definition. Only after that does it delete the originals and insert the instance at
 * the base point. Any cancel before the definition is added leaves the document unchanged.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System.Collections.Generic;
using ZensaVan.Localization;
using galvaVex.Utilities;

namespace galvaVex.LookAtCommands
{
    /// LookAt 블록 만들기
    ///  - 선택한 객체들을 하나의 인스턴스 정의(블록)로 묶고, 원본 객체는 기준점 위치의 그 블록 인스턴스로 교체한다.
    ///  - 블록 이름은 반드시 "LookAt" 으로 시작해야 하며, 이 도구가 이 규칙을 강제한다.
    public class LookAtSetBlockCommand : Command
    {
        /// <summary>
        /// UI 텍스트 번역(L.STR) 등록.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR(
              "Select objects",
              ("en-US", "Select objects to make LookAt block"),
              ("ko-KR", "룩앳 블록으로 지정할 개체들을 선택하세요."),
              ("ja-JP", "LookAt ブロックにするオブジェクトを選択"),
              ("zh-CN", "选择要制成 LookAt 图块的物件"),
              ("zh-TW", "選擇要製成 LookAt 圖塊的物件"),
              ("fr-FR", "Sélectionnez les objets pour créer le bloc LookAt"),
              ("de-DE", "Objekte für den LookAt-Block wählen"),
              ("it-IT", "Selezionare gli oggetti per creare il blocco LookAt"),
              ("es-ES", "Seleccione los objetos para crear el bloque LookAt"),
              ("cs-CZ", "Vyberte objekty pro vytvoření bloku LookAt"),
              ("pl-PL", "Wybierz obiekty do utworzenia bloku LookAt"),
              ("pt-PT", "Selecione os objetos para criar o bloco LookAt"),
              ("pt-BR", "Selecione os objetos para criar o bloco LookAt"),
              ("ru-RU", "Выберите объекты для создания блока LookAt")
            );
            L.RegSTR(
              "Block base point",
              ("en-US", "Block base point"),
              ("ko-KR", "블록 기준점"),
              ("ja-JP", "ブロック基点"),
              ("zh-CN", "图块基点"),
              ("zh-TW", "圖塊基準點"),
              ("fr-FR", "Point de base du bloc"),
              ("de-DE", "Blockbasispunkt"),
              ("it-IT", "Punto base del blocco"),
              ("es-ES", "Punto base del bloque"),
              ("cs-CZ", "Základní bod bloku"),
              ("pl-PL", "Punkt bazowy bloku"),
              ("pt-PT", "Ponto de base do bloco"),
              ("pt-BR", "Ponto de base do bloco"),
              ("ru-RU", "Базовая точка блока")
            );
            L.RegSTR(
              "Block name is empty",
              ("en-US", "Block name is empty, the command was canceled."),
              ("ko-KR", "블록 이름이 없습니다. 명령이 취소되었습니다."),
              ("ja-JP", "ブロック名が空です。コマンドをキャンセルしました。"),
              ("zh-CN", "图块名称为空，命令已取消。"),
              ("zh-TW", "圖塊名稱為空，指令已取消。"),
              ("fr-FR", "Le nom du bloc est vide, la commande a été annulée."),
              ("de-DE", "Der Blockname ist leer, der Befehl wurde abgebrochen."),
              ("it-IT", "Il nome del blocco è vuoto, comando annullato."),
              ("es-ES", "El nombre del bloque está vacío; se canceló el comando."),
              ("cs-CZ", "Název bloku je prázdný, příkaz byl zrušen."),
              ("pl-PL", "Nazwa bloku jest pusta, polecenie anulowano."),
              ("pt-PT", "O nome do bloco está vazio; o comando foi cancelado."),
              ("pt-BR", "O nome do bloco está vazio; o comando foi cancelado."),
              ("ru-RU", "Имя блока пусто, команда отменена.")
            );
            L.RegSTR(
              "Block name",
              ("en-US", "Block name"),
              ("ko-KR", "블록 이름"),
              ("ja-JP", "ブロック名"),
              ("zh-CN", "图块名称"),
              ("zh-TW", "圖塊名稱"),
              ("fr-FR", "Nom du bloc"),
              ("de-DE", "Blockname"),
              ("it-IT", "Nome del blocco"),
              ("es-ES", "Nombre del bloque"),
              ("cs-CZ", "Název bloku"),
              ("pl-PL", "Nazwa bloku"),
              ("pt-PT", "Nome do bloco"),
              ("pt-BR", "Nome do bloco"),
              ("ru-RU", "Имя блока")
            );
            // The {0} placeholder receives the trimmed name the user typed, so every translation
            // must keep it.
            L.RegSTR(
              "Name exists {0}",
              ("en-US", "The block name <{0}> is already exist, plese use other name."),
              ("ko-KR", "블록이름 <{0}>이 이미 존재하니 다른 이름을 사용하세요."),
              ("ja-JP", "ブロック名 <{0}> は既に存在します。別の名前を使用してください。"),
              ("zh-CN", "图块名称 <{0}> 已存在，请使用其他名称。"),
              ("zh-TW", "圖塊名稱 <{0}> 已存在，請使用其他名稱。"),
              ("fr-FR", "Le nom de bloc <{0}> existe déjà, utilisez un autre nom."),
              ("de-DE", "Der Blockname <{0}> existiert bereits, bitte einen anderen Namen verwenden."),
              ("it-IT", "Il nome di blocco <{0}> esiste già, usare un altro nome."),
              ("es-ES", "El nombre de bloque <{0}> ya existe; use otro nombre."),
              ("cs-CZ", "Název bloku <{0}> již existuje, použijte jiný název."),
              ("pl-PL", "Nazwa bloku <{0}> już istnieje, użyj innej nazwy."),
              ("pt-PT", "O nome de bloco <{0}> já existe; use outro nome."),
              ("pt-BR", "O nome de bloco <{0}> já existe; use outro nome."),
              ("ru-RU", "Имя блока <{0}> уже существует, используйте другое.")
            );
        }
        /// <summary>
        /// Initialized before the constructor body runs, so RegisterLocalization can already use
        /// it.
        /// </summary>
        private readonly Localizer L = Localizer.Create();
        public LookAtSetBlockCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static LookAtSetBlockCommand Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "LookAtSetBlock";

        /// <summary>
        /// Returns Cancel on a failed license check, a cancelled point or name prompt, or an empty
        /// name. A failed selection returns the object getter's own result. It returns Nothing when
        /// no selected object has geometry, Failure when the definition cannot be added, and
        /// Success otherwise.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            //객체 선택: 바뀔 객체는 먼저 모두 선택해 둔다
            var go = new GetObject();
            go.SetCommandPrompt(L.STR("Select objects"));
            // At least one object is required, and a maximum of 0 means no upper limit.
            go.GetMultiple(1, 0);
            // Passing the getter's result through keeps a user cancel reported as a cancel rather
            // than a failure.
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            //기준점 선택: 이 점이 블록의 base point 가 된다
            var gp = new GetPoint();
            gp.SetCommandPrompt(L.STR("Block base point"));
            // Anything other than a picked point, such as pressing Escape, ends the command before
            // a name is asked for.
            if (gp.Get() != Rhino.Input.GetResult.Point) return Result.Cancel;
            var basePoint = gp.Point();

            //블록 이름: 이미 있는 이름이면 입력만 다시 받고 기준점/선택은 유지한다
            string prompt = L.STR("Block name");
            string baseName;
            // Each pass builds a fresh GetString and only the prompt text carries over, so a
            // rejected name leads straight back here with the selection and base point kept.
            while (true)
            {
                var gs = new GetString();
                gs.SetCommandPrompt(prompt);
                if (gs.Get() != Rhino.Input.GetResult.String)
                {
                    RhinoApp.WriteLine(L.STR("Block name is empty"));
                    return Result.Cancel;
                }

                // A null result becomes empty and surrounding spaces are removed, so "  Tree  " is
                // checked and used as "Tree", and a blank entry is rejected just below.
                baseName = (gs.StringResult() ?? "").Trim();
                if (baseName.Length == 0)
                {
                    RhinoApp.WriteLine(L.STR("Block name is empty"));
                    return Result.Cancel;
                }
                // A taken name does not end the command; it changes the prompt to show which name
                // was rejected and asks again.
                if (!LookAtBlocks.NameExists(doc, baseName))
                    break;

                prompt = L.STR("Name exists {0}", baseName);
            }

            //선택한 객체의 형상/속성 사본을 모은다 (인스턴스 정의는 별도 사본을 저장한다)
            var geometry = new List<GeometryBase>();
            var attributes = new List<ObjectAttributes>();
            var originals = new List<RhinoObject>();
            // Geometry and attributes are duplicated because the originals are deleted later. The
            // two lists grow together, so index i in each describes the same object.
            foreach (var objRef in go.Objects())
            {
                var rhinoObject = objRef.Object();
                // Objects without geometry are skipped, and if none remain the command returns
                // Nothing before any definition is created.
                if (rhinoObject is null || rhinoObject.Geometry is null) continue;

                geometry.Add(rhinoObject.Geometry.Duplicate());
                attributes.Add(rhinoObject.Attributes.Duplicate());
                originals.Add(rhinoObject);
            }
            if (geometry.Count == 0) return Result.Nothing;

            // The definition is stored under whatever LookAtBlocks.FullName returns for the typed
            // base name.
            string fullName = LookAtBlocks.FullName(baseName);

            int definitionIndex = doc.InstanceDefinitions.Add(fullName, "", basePoint, geometry, attributes);
            // A negative index means the definition was not added. The originals are deleted only
            // after this check, so a failed add leaves them in place.
            if (definitionIndex < 0) return Result.Failure;

            //원본 객체 삭제 후 기준점에 같은 정의를 가리키는 인스턴스로 배치한다
            foreach (var original in originals)
            {
                // The second argument makes each deletion quiet.
                doc.Objects.Delete(original, true);
            }

            // Translating from the origin to the base point puts the instance's base on the picked
            // point. With a base point of (5, 2, 0) the transform moves it by (5, 2, 0), which
            // returns the block's contents to where the deleted originals were.
            doc.Objects.AddInstanceObject(definitionIndex, Transform.Translation(basePoint - Point3d.Origin));
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
