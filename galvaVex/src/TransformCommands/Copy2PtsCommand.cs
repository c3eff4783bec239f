/*
 * Copies the picked objects onto each picked point object, moving every copy by the vector from a
 * chosen base point to that point. The prompts run in a fixed order: the objects to copy, then the
 * base point, then the target point objects. A cancelled or failed prompt ends the command with
 * that prompt's result. Object ids and target locations are collected into lists first, and then
 * every copy is made in one pass with redraw switched off.
 */
using System;
using System.Collections.Generic;
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;

namespace galvaVex.TransformCommands
{
    public class Copy2PtsCommand : Command
    {
        void RegisterLocalization()
        {
            // Each RegSTR call binds a key to its texts for each culture. RunCommand looks the
            // prompts up by these same keys through L.STR, so a key renamed here must be renamed
            // there too.
            L.RegSTR("Select objects to copy", new[]
            {
                ("en-US", "Select objects to copy"), ("ko-KR", "복사할 개체를 선택"), ("ja-JP", "コピーするオブジェクトを選択"), ("zh-CN", "选取要复制的物件"),
                ("zh-TW", "選取要複製的物件"), ("fr-FR", "Sélectionnez les objets à copier"), ("de-DE", "Zu kopierende Objekte wählen"),
                ("it-IT", "Selezionare gli oggetti da copiare"), ("es-ES", "Seleccione los objetos que copiar"), ("cs-CZ", "Vyberte objekty ke kopírování"),
                ("pl-PL", "Wybierz obiekty do skopiowania"), ("pt-PT", "Selecione os objetos a copiar"), ("pt-BR", "Selecione os objetos a copiar"), ("ru-RU", "Выберите объекты для копирования")
            });
            L.RegSTR("Base point", new[]
            {
                ("en-US", "Base point"), ("ko-KR", "복사의 기준점"), ("ja-JP", "基点"), ("zh-CN", "基点"), ("zh-TW", "基準點"),
                ("fr-FR", "Point de base"), ("de-DE", "Basispunkt"), ("it-IT", "Punto base"), ("es-ES", "Punto base"), ("cs-CZ", "Základní bod"),
                ("pl-PL", "Punkt bazowy"), ("pt-PT", "Ponto base"), ("pt-BR", "Ponto base"), ("ru-RU", "Базовая точка")
            });
            L.RegSTR("Select point objects", new[]
            {
                ("en-US", "Select point objects to copy"), ("ko-KR", "개체를 복사할 점 개체 선택"), ("ja-JP", "コピー先のポイントオブジェクトを選択"),
                ("zh-CN", "选取要复制到的点物件"), ("zh-TW", "選取要複製到的點物件"), ("fr-FR", "Sélectionnez les points objets où copier"),
                ("de-DE", "Punktobjekte als Kopierziel wählen"), ("it-IT", "Selezionare gli oggetti punto su cui copiare"),
                ("es-ES", "Seleccione los objetos punto donde copiar"), ("cs-CZ", "Vyberte bodové objekty, kam kopírovat"),
                ("pl-PL", "Wybierz obiekty punktowe, do których kopiować"), ("pt-PT", "Selecione os objetos ponto para onde copiar"),
                ("pt-BR", "Selecione os objetos ponto para onde copiar"), ("ru-RU", "Выберите точечные объекты для копирования")
            });
        }

        readonly Localizer L = Localizer.Create();

        public Copy2PtsCommand() { Instance = this; RegisterLocalization(); }

        public static Copy2PtsCommand Instance { get; private set; }

        public override string EnglishName => "Copy2Pts";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Without a valid licence the command stops here as cancelled, before any prompt is
            // shown.
            if (!LicenseValidator.ValidateOrPromptUser())
            {
                return Result.Cancel;
            }

            var var_objectsGetObject = new GetObject();
            var_objectsGetObject.SetCommandPrompt(L.STR("Select objects to copy"));
            var_objectsGetObject.GetMultiple(1, 0);
            if (var_objectsGetObject.CommandResult() != Result.Success)
            {
                return var_objectsGetObject.CommandResult();
            }
            var n_movedObjects = new List<Guid>();
            foreach (var var_objectRef in var_objectsGetObject.Objects())
            {
                var uuid_id = var_objectRef.ObjectId;
                // Empty ids are skipped, so an empty list below means nothing usable was picked.
                if (uuid_id != Guid.Empty)
                {
                    n_movedObjects.Add(uuid_id);
                }
            }

            if (n_movedObjects.Count == 0)
            {
                return Result.Nothing;
            }

            var var_basePointGetPoint = new GetPoint();
            var_basePointGetPoint.SetCommandPrompt(L.STR("Base point"));
            // Anything other than a picked point, such as Esc, cancels the command.
            if (var_basePointGetPoint.Get() != GetResult.Point)
            {
                return Result.Cancel;
            }

            var var_point3d_basePoint = var_basePointGetPoint.Point();
            var var_pointsGetObject = new GetObject();
            var_pointsGetObject.SetCommandPrompt(L.STR("Select point objects"));
            // Only point objects can be picked as targets, and the copies are aimed at their
            // locations rather than their ids.
            var_pointsGetObject.GeometryFilter = ObjectType.Point;
            // Pre-selection is off so that objects still selected from the first prompt are not
            // taken as targets; the points must be picked afresh.
            var_pointsGetObject.EnablePreSelect(false, true);
            var_pointsGetObject.GetMultiple(1, 0);
            if (var_pointsGetObject.CommandResult() != Result.Success)
            {
                return var_pointsGetObject.CommandResult();
            }

            var n_point3d_targets = new List<Rhino.Geometry.Point3d>();
            foreach (var var_objectRef in var_pointsGetObject.Objects())
            {
                // Point() gives the reference's point geometry or null, and null entries are
                // dropped.
                var var_pointRhinoObject = var_objectRef.Point();
                if (var_pointRhinoObject != null)
                {
                    n_point3d_targets.Add(var_pointRhinoObject.Location);
                }
            }

            // Redraw stays off while the copies are added, so the views are not redrawn after each
            // one, and one redraw follows at the end.
            doc.Views.RedrawEnabled = false;
            foreach (var var_point3d_target in n_point3d_targets)
            {
                // The offset is target minus base. With the base at (0,0,0) and a target at
                // (5,2,0), each copy moves by (5,2,0).
                Rhino.Geometry.Transform var_xform_moveTransform = Rhino.Geometry.Transform.Translation(var_point3d_target - var_point3d_basePoint);
                foreach (var uuid_id in n_movedObjects)
                {
                    // Passing false keeps the original, so each call adds a transformed copy of
                    // the untouched original. For example, 3 objects and 2 points make 6 copies.
                    doc.Objects.Transform(uuid_id, var_xform_moveTransform, false);
                }
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
