/*
 * Moves a set of picked objects vertically to a Z value the user types in. After selection, a
 * number prompt offers an Align list whose starting index comes from ZAlign.LoadAlign; option
 * clicks only change the chosen index. Entering a number hands ZAlign.Bundle of the objects, that
 * index and the number to ZAlign.MoveAll. The index is saved back through ZAlign.SaveAlign only
 * after a move, so a cancelled run leaves the stored choice unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using galvaVex.Utilities;
using ZensaVan.Localization;

namespace galvaVex.TransformCommands
{
    public class MoveToZLevelCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        public MoveToZLevelCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static MoveToZLevelCommand Instance
        {
            get; private set;
        }

        public override string EnglishName =>
            "MoveToZLevel";

        /// <summary>
        /// The keys registered here are the exact strings passed at the prompts in RunCommand, so a
        /// key and its use must be changed together.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select objects to move",
                ("en-US", "Select objects to move"),
                ("ko-KR", "수직 이동할 개체들을 선택하세요"),
                ("ja-JP", "移動するオブジェクトを選択"),
                ("zh-CN", "选择要移动的物件"),
                ("zh-TW", "選取要移動的物件"),
                ("fr-FR", "Sélectionnez les objets à déplacer"),
                ("de-DE", "Objekte zum Verschieben wählen"),
                ("it-IT", "Selezionare gli oggetti da spostare"),
                ("es-ES", "Seleccione los objetos que desea mover"),
                ("cs-CZ", "Vyberte objekty k přesunutí"),
                ("pl-PL", "Wybierz obiekty do przesunięcia"),
                ("pt-PT", "Selecione os objetos a mover"),
                ("pt-BR", "Selecione os objetos a mover"),
                ("ru-RU", "Выберите объекты для перемещения"));

            L.RegSTR("Z Level",
                ("en-US", "Z Level"),
                ("ko-KR", "Z 레벨"),
                ("ja-JP", "Zレベル"),
                ("zh-CN", "Z 高度"),
                ("zh-TW", "Z 高度"),
                ("fr-FR", "Niveau Z"),
                ("de-DE", "Z-Höhe"),
                ("it-IT", "Livello Z"),
                ("es-ES", "Nivel Z"),
                ("cs-CZ", "Úroveň Z"),
                ("pl-PL", "Poziom Z"),
                ("pt-PT", "Nível Z"),
                ("pt-BR", "Nível Z"),
                ("ru-RU", "Уровень Z"));
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;
            // No geometry filter is set, so objects of any type can be picked; at least one is
            // required.
            GetObject gotr = new GetObject();
            gotr.SetCommandPrompt(L.STR("Select objects to move"));
            gotr.GetMultiple(1, 0);

            if (gotr.CommandResult() != Result.Success)
                return gotr.CommandResult();

            List<RhinoObject> v_objs = new List<RhinoObject>();
            foreach (var objRef in gotr.Objects())
            {
                // References whose object cannot be resolved are skipped rather than failing the
                // command.
                RhinoObject rhinoObject = objRef.Object();
                if (rhinoObject != null)
                {
                    v_objs.Add(rhinoObject);
                }
            }

            if (v_objs.Count == 0)
                return Result.Nothing;

            // 옵션 로드
            int saveAlign = ZAlign.LoadAlign();

            // 숫자를 입력받는 GetNumber 생성
            GetNumber gop = new GetNumber();
            gop.SetCommandPrompt(L.STR("Z Level"));

            // 정렬 옵션 리스트
            int align_list = gop.AddOptionList("Align", ZAlign.VALUES, saveAlign);
            double target_z;

            // Loops until a number is entered or the prompt ends some other way; option clicks
            // come back here with the new index kept in saveAlign.
            while (true)
            {
                GetResult res = gop.Get();
                if (res == GetResult.Number)
                {
                    // The typed value is passed unchanged to MoveAll as the target; for example,
                    // typing 25 gives a target_z of 25.
                    target_z = gop.Number();

                    // ZAlign을 통해 각 객체 이동
                    doc.Views.RedrawEnabled = false;
                    // Redraw is off during the move, and the selection is cleared before the view
                    // is repainted once.
                    ZAlign.MoveAll(doc, ZAlign.Bundle(doc, v_objs), saveAlign, target_z);
                    doc.Objects.UnselectAll();
                    doc.Views.RedrawEnabled = true;
                    doc.Views.Redraw();

                    // 실행 후 현재 Align 옵션 저장
                    ZAlign.SaveAlign(saveAlign);
                    break;
                }
                else if (res == GetResult.Option)
                {
                    // CurrentListOptionIndex is an index into ZAlign.VALUES, the same int form
                    // LoadAlign returns and SaveAlign receives.
                    if (gop.OptionIndex() == align_list)
                        saveAlign = gop.Option().CurrentListOptionIndex;
                }
                else
                {
                    // Escape or any other result that is neither a number nor an option clears the
                    // selection and returns Cancel without saving the align choice.
                    doc.Objects.UnselectAll();
                    doc.Views.Redraw();
                    return Result.Cancel;
                }
            }

            return Result.Success;
        }
    }
}
