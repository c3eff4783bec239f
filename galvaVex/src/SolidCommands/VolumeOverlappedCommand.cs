/*
 * Runs a command that, after a license check, collects surface, polysurface, mesh, SubD or
 * extrusion objects, requires at least two, passes them to SolidVolume.OnlyClosed with localized
 * messages, clears the selection and hands the list to OverlapVolumeForm.Open. The constructor
 * registers the message keys before RunCommand looks them up, and publishes itself through
 * Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

using ZensaVan.Localization;

using galvaVex.Utilities;

namespace galvaVex.SolidCommands
{
    /// <summary>
    /// Reports the rough volume of two or more overlapping closed objects.
    /// </summary>
    public class VolumeOverlappedCommand : Command
    {
        /// <summary>
        /// The four keys registered here are the same strings RunCommand passes to STR, so renaming
        /// a key means changing it in both places; each key carries one text per listed culture.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select objects", ("en-US", "Select objects to calculate rough volume"), ("ko-KR", "중첩 부피를 계산할 솔리드나 솔리드메시 개체들을 선택하세요"), ("ja-JP", "概算体積を計算するオブジェクトを選択"), ("zh-CN", "选取要计算粗略体积的物件"), ("zh-TW", "選取要計算粗略體積的物件"), ("fr-FR", "Sélectionnez les objets pour calculer le volume approximatif"), ("de-DE", "Objekte zur Berechnung des Näherungsvolumens wählen"), ("it-IT", "Selezionare gli oggetti per calcolare il volume approssimativo"), ("es-ES", "Seleccione los objetos para calcular el volumen aproximado"), ("cs-CZ", "Vyberte objekty pro výpočet přibližného objemu"), ("pl-PL", "Wybierz obiekty do obliczenia przybliżonej objętości"), ("pt-PT", "Selecione os objetos para calcular o volume aproximado"), ("pt-BR", "Selecione os objetos para calcular o volume aproximado"), ("ru-RU", "Выберите объекты для расчёта приблизительного объёма"));
            L.RegSTR("Need 2 more", ("en-US", "Select 2 more objects, use Volume command for non-overlapped object."), ("ko-KR", "2개 이상의 개체를 선택하세요. 겹침이 없는 개체는 Volume 명령을 사용하세요."), ("ja-JP", "オブジェクトを2つ以上選択してください。重なりのないオブジェクトには Volume コマンドを使用してください。"), ("zh-CN", "请选取至少 2 个物件; 无重叠的物件请使用 Volume 命令。"), ("zh-TW", "請選取至少 2 個物件; 無重疊的物件請使用 Volume 指令。"), ("fr-FR", "Sélectionnez au moins 2 objets ; pour des objets sans chevauchement, utilisez la commande Volume."), ("de-DE", "Mindestens 2 Objekte wählen; für sich nicht überlappende Objekte den Befehl Volume verwenden."), ("it-IT", "Selezionare almeno 2 oggetti; per oggetti non sovrapposti usare il comando Volume."), ("es-ES", "Seleccione al menos 2 objetos; para objetos sin solapamiento use el comando Volume."), ("cs-CZ", "Vyberte alespoň 2 objekty; pro objekty bez překryvu použijte příkaz Volume."), ("pl-PL", "Wybierz co najmniej 2 obiekty; dla obiektów bez nakładania użyj polecenia Volume."), ("pt-PT", "Selecione pelo menos 2 objetos; para objetos sem sobreposição use o comando Volume."), ("pt-BR", "Selecione pelo menos 2 objetos; para objetos sem sobreposição use o comando Volume."), ("ru-RU", "Выберите не менее 2 объектов; для объектов без пересечения используйте команду Volume."));
            L.RegSTR("Overlapped volume", ("en-US", "Overlapped volume"), ("ko-KR", "부피 계산"), ("ja-JP", "重なり体積"), ("zh-CN", "重叠体积"), ("zh-TW", "重疊體積"), ("fr-FR", "Volume avec chevauchement"), ("de-DE", "Überlappendes Volumen"), ("it-IT", "Volume sovrapposto"), ("es-ES", "Volumen solapado"), ("cs-CZ", "Překrývající se objem"), ("pl-PL", "Objętość z nakładaniem"), ("pt-PT", "Volume sobreposto"), ("pt-BR", "Volume sobreposto"), ("ru-RU", "Объём с пересечением"));
            L.RegSTR("Not closed", ("en-US", "Selected objects are not closed."), ("ko-KR", "선택된 개체는 솔리드가 아닙니다."), ("ja-JP", "選択したオブジェクトは閉じていません。"), ("zh-CN", "所选物件不是封闭的。"), ("zh-TW", "所選物件不是封閉的。"), ("fr-FR", "Les objets sélectionnés ne sont pas fermés."), ("de-DE", "Die gewählten Objekte sind nicht geschlossen."), ("it-IT", "Gli oggetti selezionati non sono chiusi."), ("es-ES", "Los objetos seleccionados no están cerrados."), ("cs-CZ", "Vybrané objekty nejsou uzavřené."), ("pl-PL", "Wybrane obiekty nie są zamknięte."), ("pt-PT", "Os objetos selecionados não estão fechados."), ("pt-BR", "Os objetos selecionados não estão fechados."), ("ru-RU", "Выбранные объекты не замкнуты."));
        }

        private readonly Localizer L = Localizer.Create();

        public VolumeOverlappedCommand()
        {
            // Instance is set in the constructor, so it refers to the most recently constructed
            // command object.
            Instance = this;
            RegisterLocalization();
        }

        public static VolumeOverlappedCommand Instance { get; private set; }

        public override string EnglishName => "VolumeOverlapped";

        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A failed license check ends the command with Cancel before any prompt.
            if (!LicenseValidator.ValidateOrPromptUser()) return Rhino.Commands.Result.Cancel;

            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select objects"));
            go.GeometryFilter = ObjectType.Surface | ObjectType.PolysrfFilter | ObjectType.Mesh | ObjectType.SubD | ObjectType.Extrusion;
            // At least one object and no upper limit; a single pick is accepted here and turned
            // away below with its own message.
            go.GetMultiple(1, 0);

            // Escape or cancel is returned unchanged.
            if (go.CommandResult() != Rhino.Commands.Result.Success) return go.CommandResult();

            List<RhinoObject> objects = new List<RhinoObject>();
            foreach (ObjRef ori in go.Objects())
            {
                RhinoObject ro = ori.Object();
                // Objects that no longer resolve are skipped, so the count can fall below the
                // number picked.
                if (ro != null) objects.Add(ro);
            }

            // For example, picking one object prints the "Need 2 more" message and returns
            // Nothing.
            if (objects.Count < 2)
            {
                RhinoApp.WriteLine(L.STR("Need 2 more"));
                return Rhino.Commands.Result.Nothing;
            }

            // When OnlyClosed returns false the command ends with Nothing and no form opens.
            if (!SolidVolume.OnlyClosed(doc, objects, L.STR("Not closed"), L.STR("Overlapped volume")))
                return Rhino.Commands.Result.Nothing;

            // The selection is cleared before the form opens with the chosen objects.
            doc.Objects.UnselectAll();

            OverlapVolumeForm.Open(doc, objects, L.STR("Overlapped volume"), false);

            return Rhino.Commands.Result.Success;
        }
    }
}
