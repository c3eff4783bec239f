using static ZensaVan.Utilities.UTL;
using ZensaVan.Localization;
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.IO;

namespace galvaVex.TransformCommands
{
  public class TransformObjectsCommand : Command
  {
    #region localization
    readonly Localizer L = Localizer.Create();
    void RegisterLocalization()
    {
      // {{ auto-generated region -----
      L.RegSTR("Select objects", new (string, string)[]
        {
          ("en-US", "Select objects to transform"),
          ("ko-KR", "변형할 개체들을 선택하세요"),
          ("ja-JP", "変形するオブジェクトを選択"),
          ("zh-CN", "选择要变换的物件"),
          ("zh-TW", "選取要變形的物件"),
          ("fr-FR", "Sélectionnez les objets à transformer"),
          ("de-DE", "Objekte zum Transformieren wählen"),
          ("it-IT", "Selezionare gli oggetti da trasformare"),
          ("es-ES", "Seleccione los objetos que desea transformar"),
          ("cs-CZ", "Vyberte objekty k transformaci"),
          ("pl-PL", "Wybierz obiekty do przekształcenia"),
          ("pt-PT", "Selecione os objetos a transformar"),
          ("pt-BR", "Selecione os objetos a transformar"),
          ("ru-RU", "Выберите объекты для трансформации"),
        });
      // }} auto-generated region -----
    }
    #endregion

    public TransformObjectsCommand()
    {
      // Rhino only creates one instance of each command class defined in a
      // plug-in, so it is safe to store a refence in a static property.
      Instance = this;
      RegisterLocalization();
    }

    ///<summary>The only instance of this command.</summary>
    public static TransformObjectsCommand Instance { get; private set; }

    ///<returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName => "TransformObjects";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // 사용자가 라이센스 정책을 준수했는지 확인. 해당 안 되면 명령어 실행하지 않음
      if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

      // Multi selection
      var go = new GetObject();
      go.SetCommandPrompt(L.STR("Select objects"));
      // Selection with a minimum of one object and no maximum. Esc or a failed selection returns
      // the getter's own result unchanged.
      go.GetMultiple(1, 0); // 0 for no maximum
      if (go.CommandResult() != Result.Success) return go.CommandResult();
      var v = new List<Guid>(); // list to be filled with objects' ids
      for (var i = 0; i < go.ObjectCount; i++)
      {
        var obj = go.Object(i).Object();
        // Only ids are passed on, so the dialog looks objects up in the document itself.
        if (obj != null) v.Add(obj.Id);
      }
      // Every pick may have resolved to a null object, in which case there is nothing to
      // transform.
      if (v.Count <= 0) return Result.Nothing;
      // The selection is cleared before the dialog opens, so the highlight does not obscure the
      // preview.
      doc.Objects.UnselectAll();

      // opens the transform dialog for the selected objects
      new TransformObjectsDialog(doc, v).Ask(doc);
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
