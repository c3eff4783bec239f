/*
 * Rebuilds one or more picked curves through RebuildCrvsDialog and adds the results to the
 * document. Picked objects without curve geometry are dropped. The rest go into two parallel
 * lists, so index i in each refers to the same pick. After OK, each rebuilt curve is added with
 * attributes copied from the source at the same index, optionally moved to the current layer. The
 * sources are optionally deleted afterwards. View redraws are suspended while objects are added
 * and are resumed once at the end.
 */
using System;
using System.Collections.Generic;
using galvaVex.CurveCommands;
using galvaVex.UI;
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using ZensaVan.Utilities;

namespace galvaVex.CurveCommands
{
  public class RebuildCrvCountByLengthCommand : Command
  {
    #region members

    readonly Localizer L = Localizer.Create();

    private void RegisterLocalization()
    {
      L.RegSTR("Select curves", new (string, string)[] {
          ("en-US", "Select curves to rebuild"),
          ("ko-KR", "재생성할 커브들을 선택하세요"),
          ("ja-JP", "再構築するカーブを選択"),
          ("zh-CN", "选择要重建的曲线"),
          ("zh-TW", "選取要重建的曲線"),
          ("fr-FR", "Sélectionnez les courbes à reconstruire"),
          ("de-DE", "Zu rekonstruierende Kurven wählen"),
          ("it-IT", "Selezionare le curve da ricostruire"),
          ("es-ES", "Seleccione las curvas a reconstruir"),
          ("cs-CZ", "Vyberte křivky k přestavbě"),
          ("pl-PL", "Wybierz krzywe do przebudowy"),
          ("pt-PT", "Selecione as curvas a reconstruir"),
          ("pt-BR", "Selecione as curvas a reconstruir"),
          ("ru-RU", "Выберите кривые для перестроения") });
    }

    #endregion


    public RebuildCrvCountByLengthCommand()
    {
      // Rhino only ever creates one instance of each command class.
      Instance = this;
      RegisterLocalization();
    }

    ///<summary>The only instance of this command.</summary>
    public static RebuildCrvCountByLengthCommand Instance
    {
      get; private set;
    }

    ///<returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName => "RebuildCrvCountByLength";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!LicenseValidator.ValidateOrPromptUser())
        return Result.Cancel;

      GetObject go = new GetObject();
      go.SetCommandPrompt(L.STR("Select curves"));
      go.GeometryFilter = ObjectType.Curve;
      // A minimum of 1 and a maximum of 0: at least one curve, with no upper limit.
      go.GetMultiple(1, 0);

      if (go.CommandResult() != Result.Success)
        return go.CommandResult();

      List<Curve> curves = new List<Curve>();
      List<ObjRef> srcRefs = new List<ObjRef>();

      // Curve and ref are appended together, so the pairing by index survives when a pick without
      // curve geometry is skipped.
      for (int i = 0; i < go.ObjectCount; i++)
      {
        Curve c = go.Object(i).Curve();
        if (c != null)
        {
          curves.Add(c);
          srcRefs.Add(go.Object(i));
        }
      }

      if (curves.Count == 0)
        return Result.Nothing;

      double tolerance = doc.ModelAbsoluteTolerance;
      int n_digits = ToleranceDigits.Of(doc);

      RebuildCrvsDialog dialog =
        new RebuildCrvsDialog(curves, tolerance, n_digits);
      if (!dialog.Ask(doc))
        return Result.Cancel;

      doc.Objects.UnselectAll();
      // Redraw once at the end instead of once per object added below,
      // which stalls badly on shaded viewports with many curves.
      doc.Views.RedrawEnabled = false;

      for (int i = 0; i < dialog.Rebuilt.Count; i++)
      {
        // Falls back to default attributes when Rebuilt holds more entries than there are sources,
        // or when the source object can no longer be found.
        ObjectAttributes attributes =
          i < srcRefs.Count && srcRefs[i].Object() != null
            ? srcRefs[i].Object().Attributes.Duplicate()
            : doc.CreateDefaultAttributes();

        if (dialog.OnCurrentLayer)
          attributes.LayerIndex = doc.Layers.CurrentLayerIndex;

        // Because everything was unselected above, only the new curves end up selected.
        Guid id = doc.Objects.AddCurve(dialog.Rebuilt[i], attributes);
        if (id != Guid.Empty)
          doc.Objects.Select(id);
      }

      if (dialog.DeleteInput)
      {
        // Runs after all the adds, so the loop above can still copy attributes from the sources.
        foreach (ObjRef srcRef in srcRefs)
          doc.Objects.Delete(srcRef, true);
      }

      // Must be turned back on before the final Redraw, or the views would stay frozen.
      doc.Views.RedrawEnabled = true;
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
