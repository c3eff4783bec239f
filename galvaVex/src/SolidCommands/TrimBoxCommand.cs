/*
 * Implements a Rhino command that returns Cancel unless the license check passes, then has the
 * user pick whole surface, polysurface, mesh, SubD or extrusion objects. The distinct object IDs
 * are gathered, the selection is cleared, and the user is prompted for a box. The box, converted
 * by TrimFrame.From, and the IDs are passed to TrimBoxForm.Open. The constructor registers the
 * localized prompt that RunCommand later looks up by key.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using ZensaVan.Localization;
using galvaVex.Utilities;

namespace galvaVex.SolidCommands
{
    public class TrimBoxCommand : Command
    {
        internal const ObjectType TARGETS = ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.SubD | ObjectType.Extrusion;
        /// <summary>
        /// The key "Select objects" must match the lookup in RunCommand, or the prompt text won't
        /// resolve.
        /// </summary>
        private void RegisterLocalization() => L.RegSTR("Select objects", new (string, string)[] {
            ("en-US", "Select objects to use in trim box"),
            ("ko-KR", "트림 박스에 사용할 개체들을 선택하세요."),
            ("ja-JP", "トリムボックスに使うオブジェクトを選択"),
            ("zh-CN", "选取用于修剪盒的物件"),
            ("zh-TW", "選取用於修剪盒的物件"),
            ("fr-FR", "Sélectionnez les objets à utiliser dans la boîte de découpe"),
            ("de-DE", "Objekte für die Trimmbox wählen"),
            ("it-IT", "Selezionare gli oggetti da usare nel box di taglio"),
            ("es-ES", "Seleccione los objetos para la caja de recorte"),
            ("cs-CZ", "Vyberte objekty pro ořezový box"),
            ("pl-PL", "Wybierz obiekty do pudełka przycinania"),
            ("pt-PT", "Selecione os objetos a usar na caixa de corte"),
            ("pt-BR", "Selecione os objetos a usar na caixa de corte"),
            ("ru-RU", "Выберите объекты для обрезающего бокса")
        });

        /// <summary>
        /// Field initializers run before the constructor body, so L exists when
        /// RegisterLocalization uses it.
        /// </summary>
        readonly Localizer L = Localizer.Create();
        public TrimBoxCommand() { Instance = this; RegisterLocalization(); }
        public static TrimBoxCommand Instance { get; private set; }
        public override string EnglishName => "TrimBox";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            GetObject getter = new();
            getter.SetCommandPrompt(L.STR("Select objects"));
            getter.GeometryFilter = TARGETS;
            getter.SubObjectSelect = false;
            // A minimum of 1 and a maximum of 0 asks for at least one object with no upper limit.
            getter.GetMultiple(1, 0);
            if (getter.CommandResult() != Result.Success)
                return getter.CommandResult();

            List<Guid> surfaceIds = new();
            // Skips empty IDs and repeats, so an object reported twice is added once.
            for (int i = 0; i < getter.ObjectCount; i++)
            {
                Guid objectId = getter.Object(i).ObjectId;
                if ((objectId != Guid.Empty) && (!surfaceIds.Contains(objectId)))
                {
                    surfaceIds.Add(objectId);
                }
            }

            if (surfaceIds.Count == 0)
                return Result.Nothing;

            // Clearing the selection and redrawing puts the view in an unselected state before the
            // box prompt.
            doc.Objects.UnselectAll();
            doc.Views.Redraw();
            if (RhinoGet.GetBox(out Box box) != Result.Success || (!box.IsValid))
                return Result.Cancel;
            // Success is returned as soon as the form is opened.
            TrimBoxForm.Open(doc, TrimFrame.From(box), surfaceIds);
            return Result.Success;
        }
    }
}
