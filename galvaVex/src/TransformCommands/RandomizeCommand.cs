/*
 * Lets the user pick objects of any type, then hands the list, the document and
 * ToleranceDigits.Of(doc) to RandomizeDialog, whose Ask call makes the changes. The license check,
 * the pick and the clearing of the selection all come before the dialog. A redraw follows it.
 */
using Eto.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using System;
using System.Collections.Generic;
using System.IO;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using galvaVex.Utilities;

namespace galvaVex.TransformCommands
{
    /// <summary>
    /// Picks any objects and hands them to RandomizeDialog, which does the work. The command
    /// reports Success whatever the dialog outcome is.
    /// </summary>
    public class RandomizeCommand : Command
    {
        #region Localization
        /// <summary>
        /// Each command instance holds its own Localizer, and RegisterLocalization fills it from
        /// the constructor before any L.STR lookup runs.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        private void RegisterLocalization()
        {
            // The key "Select objects" is what RunCommand passes to L.STR, and each tuple gives
            // the prompt text for one culture.
            L.RegSTR("Select objects", new[]
            {
                ("en-US", "Select objects to randomize"),
                ("ko-KR", "랜더마이즈(무작위화)할 개체들을 선택하세요"),
                ("ja-JP", "ランダム化するオブジェクトを選択"),
                ("zh-CN", "选择要随机化的物件"),
                ("zh-TW", "選取要隨機化的物件"),
                ("fr-FR", "Sélectionnez les objets à randomiser"),
                ("de-DE", "Objekte zum Randomisieren wählen"),
                ("it-IT", "Selezionare gli oggetti da randomizzare"),
                ("es-ES", "Seleccione los objetos que desea aleatorizar"),
                ("cs-CZ", "Vyberte objekty k náhodné úpravě"),
                ("pl-PL", "Wybierz obiekty do losowej zmiany"),
                ("pt-PT", "Selecione os objetos a aleatorizar"),
                ("pt-BR", "Selecione os objetos a aleatorizar"),
                ("ru-RU", "Выберите объекты для рандомизации")
            });
        }
        #endregion

        public static RandomizeCommand Instance { get; private set; }
        public override string EnglishName => "Randomize";

        public RandomizeCommand()
        {
            // As in the orient command, Instance ends up as the last command constructed.
            Instance = this;
            RegisterLocalization();
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A failed license check cancels before any prompt is shown.
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select objects"));
            // No geometry filter, so any object type can be picked, unlike the orient command.
            go.GetMultiple(1, 0);

            if (go.CommandResult() != Result.Success) return go.CommandResult();

            List<RhinoObject> picked = new List<RhinoObject>();
            for (int i = 0; i < go.ObjectCount; i++)
            {
                // References that resolve to no RhinoObject are dropped, and if none remain the
                // command returns Nothing before the dialog opens.
                RhinoObject obj = go.Object(i).Object();
                if (obj != null) picked.Add(obj);
            }

            if (picked.Count == 0) return Result.Nothing;

            // Selection is cleared before the dialog opens.
            doc.Objects.UnselectAll();

            // The dialog receives the filtered list rather than the GetObject, so a null pick
            // never reaches it.
            RandomizeDialog dialog = new RandomizeDialog(doc, picked, ToleranceDigits.Of(doc));
            dialog.Ask(doc);

            // A redraw after the dialog closes shows whatever changes it made.
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
