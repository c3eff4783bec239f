/*
 * Runs Rhino's Flow once per target curve on the same set of picked objects, so one base curve can
 * drive several targets in a single command. RunCommand collects the IDs of the objects to flow,
 * then PickBase and PickTargets ask for the base and target curves while sharing three option
 * toggles whose final values shape the macro text. For each target the objects are reselected and
 * a _Flow macro naming the base and that target by ID is run with copying forced on. When the Copy
 * toggle ends up off, the originals are deleted once after every target has been processed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex.Utilities;
using ZensaVan.Localization;

namespace galvaVex.TransformCommands
{
    /// <summary>
    /// ScriptRunner style lets this command drive other commands through scripted input, which the
    /// _Flow macro run inside the loop depends on.
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class FlowMultiCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        public FlowMultiCommand()
        {
            // Each construction overwrites the static Instance, so it refers to the most recently
            // created object.
            Instance = this;
            RegisterLocalization();
        }

        public static FlowMultiCommand Instance
        {
            get; private set;
        }

        public override string EnglishName =>
            "FlowMulti";

        private void RegisterLocalization()
        {
            // The keys registered here are the exact strings passed at the prompts in RunCommand,
            // so a key and its use must be changed together.
            L.RegSTR("Select objects to flow",
                ("en-US", "Select objects to flow"),
                ("ko-KR", "플로우할 개체들을 선택하세요"),
                ("ja-JP", "フローするオブジェクトを選択"),
                ("zh-CN", "选取要沿曲线流动的物件"),
                ("zh-TW", "選取要沿曲線流動的物件"),
                ("fr-FR", "Sélectionnez les objets à déformer (Flow)"),
                ("de-DE", "Objekte für Flow wählen"),
                ("it-IT", "Selezionare gli oggetti da deformare con Flow"),
                ("es-ES", "Seleccione los objetos para Flow"),
                ("cs-CZ", "Vyberte objekty pro Flow"),
                ("pl-PL", "Wybierz obiekty do Flow"),
                ("pt-PT", "Selecione os objetos para Flow"),
                ("pt-BR", "Selecione os objetos para Flow"),
                ("ru-RU", "Выберите объекты для Flow"));

            L.RegSTR("Base curve",
                ("en-US", "Base curve"),
                ("ko-KR", "기준 커브"),
                ("ja-JP", "ベースカーブ"),
                ("zh-CN", "基准曲线"),
                ("zh-TW", "基準曲線"),
                ("fr-FR", "Courbe de base"),
                ("de-DE", "Basiskurve"),
                ("it-IT", "Curva base"),
                ("es-ES", "Curva base"),
                ("cs-CZ", "Základní křivka"),
                ("pl-PL", "Krzywa bazowa"),
                ("pt-PT", "Curva base"),
                ("pt-BR", "Curva base"),
                ("ru-RU", "Базовая кривая"));

            L.RegSTR("Target curves",
                ("en-US", "Target curves"),
                ("ko-KR", "대상 커브들"),
                ("ja-JP", "対象カーブ"),
                ("zh-CN", "目标曲线"),
                ("zh-TW", "目標曲線"),
                ("fr-FR", "Courbes cibles"),
                ("de-DE", "Zielkurven"),
                ("it-IT", "Curve di destinazione"),
                ("es-ES", "Curvas de destino"),
                ("cs-CZ", "Cílové křivky"),
                ("pl-PL", "Krzywe docelowe"),
                ("pt-PT", "Curvas de destino"),
                ("pt-BR", "Curvas de destino"),
                ("ru-RU", "Целевые кривые"));
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Stops before any prompt when the license check returns false.
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;
            // 1. 플로우할 개체들 선택
            GetObject gotr = new GetObject();
            gotr.SetCommandPrompt(L.STR("Select objects to flow"));
            gotr.GeometryFilter = Rhino.DocObjects.ObjectType.PointSet
                | Rhino.DocObjects.ObjectType.Curve
                | Rhino.DocObjects.ObjectType.Surface
                | Rhino.DocObjects.ObjectType.Brep
                | Rhino.DocObjects.ObjectType.Mesh;
            // Minimum 1 with maximum 0 lets the user pick any number of objects, but at least one.
            gotr.GetMultiple(1, 0);

            if (gotr.CommandResult() != Result.Success)
                return gotr.CommandResult();

            // Only IDs are kept; they are what the loop reselects before each Flow and what the
            // optional delete step removes.
            List<Guid> selectedObjectIds = new List<Guid>();
            foreach (var objRef in gotr.Objects())
            {
                if (objRef.ObjectId != Guid.Empty)
                {
                    selectedObjectIds.Add(objRef.ObjectId);
                }
            }

            if (selectedObjectIds.Count == 0)
                return Result.Nothing;

            // 선택 해제
            doc.Objects.UnselectAll();
            doc.Views.Redraw();

            // 2. 기준 커브 및 타겟 커브 선택
            OptionToggle copyOption = new Rhino.Input.Custom.OptionToggle(true, "No", "Yes");
            OptionToggle rigidOption = new Rhino.Input.Custom.OptionToggle(false, "No", "Yes");
            OptionToggle stretchOption = new Rhino.Input.Custom.OptionToggle(true, "No", "Yes");

            // A cancelled or failed base pick ends the command with that result before any target
            // is asked for.
            Result r = PickBase(L.STR("Base curve"), copyOption, rigidOption, stretchOption, out Guid refId);
            if (r != Result.Success)
                return r;

            List<Guid> v_targets = new List<Guid>();
            // The base ID is passed so that picking the base curve again among the targets does
            // not flow onto the base itself.
            r = PickTargets(L.STR("Target curves"), copyOption, rigidOption, stretchOption, refId, v_targets);
            if (r != Result.Success)
                return r;

            // Reached when every picked target was the base curve; for example, picking only the
            // base again leaves the list empty.
            if (v_targets.Count == 0)
                return Result.Nothing;

            // 3. 각 타겟 커브에 대해 Flow 실행
            string options = "_Copy=_Yes"
                           + (rigidOption.CurrentValue ? " _Rigid=_Yes" : " _Rigid=_No")
                           + (stretchOption.CurrentValue ? " _Stretch=_Yes" : " _Stretch=_No");

            // Redraw stays off for the whole loop and is turned back on only after the optional
            // delete, so the view is not repainted once per target.
            doc.Views.RedrawEnabled = false;
            foreach (Guid targetId in v_targets)
            {
                // The selection is cleared and the originals reselected before every target, so
                // each macro acts on exactly those objects whatever the previous run left
                // selected.
                doc.Objects.UnselectAll();
                foreach (Guid selectedId in selectedObjectIds)
                {
                    doc.Objects.Select(selectedId, true);
                }
                
                // With Rigid off and Stretch on, the text reads "_Flow _Copy=_Yes _Rigid=_No
                // _Stretch=_Yes _SelID base _SelID target"; _Copy is always Yes so the originals
                // are still there to flow onto the next target.
                Macro.Run($"_Flow {options} _SelID {refId.ToString()} _SelID {targetId.ToString()}", false);
                doc.Objects.UnselectAll();
            }

            // Copy off is emulated: every Flow made a copy, so the originals are deleted once
            // after all targets rather than after the first.
            if (!copyOption.CurrentValue)
            {
                foreach (var id in selectedObjectIds)
                {
                    doc.Objects.Delete(id, true);
                }
            }
            
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// Prompts for one base curve while letting the user flip the shared toggles; returns
        /// Success with id set, or a non-Success result with id left as Guid.Empty.
        /// </summary>
        private static Result PickBase(string s_prompt, OptionToggle copy, OptionToggle rigid, OptionToggle stretch, out Guid id)
        {
            id = Guid.Empty;

            GetObject gotr = new GetObject();
            gotr.SetCommandPrompt(s_prompt);
            gotr.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            gotr.SubObjectSelect = false;
            // Preselection is refused, so the base must be picked at this prompt.
            gotr.EnablePreSelect(false, true);
            // The toggles are objects shared with RunCommand, so clicks on them here change the
            // values it later reads.
            gotr.AddOptionToggle("Copy", ref copy);
            gotr.AddOptionToggle("Rigid", ref rigid);
            gotr.AddOptionToggle("Stretch", ref stretch);

            GetResult rc;
            // Clicking an option returns GetResult.Option, so the prompt repeats until an object
            // is picked or the command result is no longer Success.
            do
            {
                rc = gotr.Get();
                if (gotr.CommandResult() != Result.Success)
                    return gotr.CommandResult();
            }
            while (rc == GetResult.Option);

            // Any result other than an object is reported as Cancel.
            if (rc != GetResult.Object)
                return Result.Cancel;

            id = gotr.Object(0).ObjectId;
            if (id == Guid.Empty)
                return Result.Cancel;

            return Result.Success;
        }

        /// <summary>
        /// Same prompt pattern as PickBase but for many curves, appending each picked ID to the
        /// caller's list except Guid.Empty and baseId; the list may stay empty even when Success is
        /// returned.
        /// </summary>
        private static Result PickTargets(string s_prompt, OptionToggle copy, OptionToggle rigid, OptionToggle stretch, Guid baseId, List<Guid> v_targets)
        {
            GetObject gotr = new GetObject();
            gotr.SetCommandPrompt(s_prompt);
            gotr.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            gotr.SubObjectSelect = false;
            gotr.EnablePreSelect(false, true);
            gotr.AddOptionToggle("Copy", ref copy);
            gotr.AddOptionToggle("Rigid", ref rigid);
            gotr.AddOptionToggle("Stretch", ref stretch);

            GetResult rc;
            do
            {
                rc = gotr.GetMultiple(1, 0);
                if (gotr.CommandResult() != Result.Success)
                    return gotr.CommandResult();
            }
            while (rc == GetResult.Option);

            if (rc != GetResult.Object)
                return Result.Cancel;

            foreach (var objRef in gotr.Objects())
            {
                if (objRef.ObjectId != Guid.Empty && objRef.ObjectId != baseId)
                {
                    v_targets.Add(objRef.ObjectId);
                }
            }

            return Result.Success;
        }
    }
}
