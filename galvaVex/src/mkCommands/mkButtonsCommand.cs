/*
 * Cuts button shapes out of solid bodies, with one pass per closed curve along a chosen direction.
 * After the licence check, RunCommand asks for the closed curves and then the target bodies. An
 * on-screen arrow preview lets the user adjust the direction, the move distance and the offset.
 * For each body, each curve is projected onto the body and extruded into two cutters. The plain
 * cutter intersects the body to make a loose button, which is moved along the direction. The
 * outward-offset cutter subtracts a slightly larger hole. The cut body then replaces the original,
 * and the two numeric options are stored in plugin settings between runs.
 */
using System;
using System.Linq;

using System.Collections.Generic;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

using galvaVex.Utilities;

namespace galvaVex.mkCommands
{

  /// <summary>
  /// Creates buttons from closed curves in the specified direction.
  /// </summary>
  public class mkButtonsCommand : Command
  {
    /// <summary>
    /// Translation table keyed by the English text; RegisterLocalization fills it and RunCommand
    /// looks strings up with the same English keys, so a key must match exactly in both places.
    /// </summary>
    private readonly ZensaVan.Localization.Localizer L = ZensaVan.Localization.Localizer.Create();
    public mkButtonsCommand()
    {
      // Publishes the single command instance through the static Instance property as soon as the
      // command is constructed.
      Instance = this;
      RegisterLocalization();
    }

    /// <summary>
    /// Registers one entry per prompt, each with fourteen locale variants; a new prompt needs both
    /// an entry here and an STR call using the identical key.
    /// </summary>
    private void RegisterLocalization()
    {
      L.RegSTR("Select closed button curves", new[] {
        ("en-US", "Select closed button curves"),
        ("ko-KR", "버튼을 생성할 닫힌 커브들을 선택하세요"),
        ("ja-JP", "ボタンにする閉じたカーブを選択"),
        ("zh-CN", "选择用于按钮的封闭曲线"),
        ("zh-TW", "選擇用於按鈕的封閉曲線"),
        ("fr-FR", "Sélectionnez les courbes fermées du bouton"),
        ("de-DE", "Geschlossene Kurven für Knöpfe wählen"),
        ("it-IT", "Seleziona le curve chiuse del pulsante"),
        ("es-ES", "Seleccione las curvas cerradas del botón"),
        ("cs-CZ", "Vyberte uzavřené křivky tlačítka"),
        ("pl-PL", "Wybierz zamknięte krzywe przycisku"),
        ("pt-PT", "Selecione as curvas fechadas do botão"),
        ("pt-BR", "Selecione as curvas fechadas do botão"),
        ("ru-RU", "Выберите замкнутые кривые кнопки")
      });

      L.RegSTR("Selected curves are not closed", new[] {
        ("en-US", "Selected curves are not closed"),
        ("ko-KR", "선택한 커브가 폐곡선이 아닙니다"),
        ("ja-JP", "選択したカーブは閉じていません"),
        ("zh-CN", "所选曲线不是封闭的"),
        ("zh-TW", "所選曲線不是封閉的"),
        ("fr-FR", "Les courbes sélectionnées ne sont pas fermées"),
        ("de-DE", "Die gewählten Kurven sind nicht geschlossen"),
        ("it-IT", "Le curve selezionate non sono chiuse"),
        ("es-ES", "Las curvas seleccionadas no están cerradas"),
        ("cs-CZ", "Vybrané křivky nejsou uzavřené"),
        ("pl-PL", "Wybrane krzywe nie są zamknięte"),
        ("pt-PT", "As curvas selecionadas não estão fechadas"),
        ("pt-BR", "As curvas selecionadas não estão fechadas"),
        ("ru-RU", "Выбранные кривые не замкнуты")
      });

      L.RegSTR("Select body surfaces or polysurfaces", new[] {
        ("en-US", "Select body surfaces or polysurfaces"),
        ("ko-KR", "바디 서피스나 폴리서피스를 선택하세요"),
        ("ja-JP", "ボディのサーフェスまたはポリサーフェスを選択"),
        ("zh-CN", "选择主体曲面或多重曲面"),
        ("zh-TW", "選擇主體曲面或多重曲面"),
        ("fr-FR", "Sélectionnez les surfaces ou polysurfaces du corps"),
        ("de-DE", "Körperflächen oder Polyflächen wählen"),
        ("it-IT", "Seleziona le superfici o polisuperfici del corpo"),
        ("es-ES", "Seleccione las superficies o polisuperficies del cuerpo"),
        ("cs-CZ", "Vyberte plochy nebo sdružené plochy těla"),
        ("pl-PL", "Wybierz powierzchnie lub polipowierzchnie korpusu"),
        ("pt-PT", "Selecione as superfícies ou polissuperfícies do corpo"),
        ("pt-BR", "Selecione as superfícies ou polissuperfícies do corpo"),
        ("ru-RU", "Выберите поверхности или полиповерхности тела")
      });

      L.RegSTR("Button options", new[] {
        ("en-US", "Button options"),
        ("ko-KR", "버튼 옵션"),
        ("ja-JP", "ボタンオプション"),
        ("zh-CN", "按钮选项"),
        ("zh-TW", "按鈕選項"),
        ("fr-FR", "Options du bouton"),
        ("de-DE", "Knopfoptionen"),
        ("it-IT", "Opzioni pulsante"),
        ("es-ES", "Opciones del botón"),
        ("cs-CZ", "Možnosti tlačítka"),
        ("pl-PL", "Opcje przycisku"),
        ("pt-PT", "Opções do botão"),
        ("pt-BR", "Opções do botão"),
        ("ru-RU", "Параметры кнопки")
      });

      L.RegSTR("Base point for direction", new[] {
        ("en-US", "Base point for direction"),
        ("ko-KR", "방향 설정을 위한 기준점"),
        ("ja-JP", "方向の基点"),
        ("zh-CN", "方向基点"),
        ("zh-TW", "方向基點"),
        ("fr-FR", "Point de base pour la direction"),
        ("de-DE", "Basispunkt für die Richtung"),
        ("it-IT", "Punto base per la direzione"),
        ("es-ES", "Punto base para la dirección"),
        ("cs-CZ", "Základní bod pro směr"),
        ("pl-PL", "Punkt bazowy kierunku"),
        ("pt-PT", "Ponto base para a direção"),
        ("pt-BR", "Ponto base para a direção"),
        ("ru-RU", "Базовая точка направления")
      });

      L.RegSTR("Second direction point", new[] {
        ("en-US", "Second direction point"),
        ("ko-KR", "방향 설정 두 번째 점"),
        ("ja-JP", "方向の2点目"),
        ("zh-CN", "方向第二点"),
        ("zh-TW", "方向第二點"),
        ("fr-FR", "Deuxième point de direction"),
        ("de-DE", "Zweiter Richtungspunkt"),
        ("it-IT", "Secondo punto di direzione"),
        ("es-ES", "Segundo punto de dirección"),
        ("cs-CZ", "Druhý bod směru"),
        ("pl-PL", "Drugi punkt kierunku"),
        ("pt-PT", "Segundo ponto de direção"),
        ("pt-BR", "Segundo ponto de direção"),
        ("ru-RU", "Вторая точка направления")
      });
    }

    public static mkButtonsCommand Instance { get; private set; }
    public override string EnglishName => "mkButtons";
    /// <summary>
    /// Any prompt cancellation before the option loop returns that prompt's result with nothing
    /// changed; the document is only modified after the option loop ends with Enter.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!LicenseValidator.ValidateOrPromptUser())
        return Result.Cancel;

      string selectCurvePrompt = L.STR("Select closed button curves");
      string notClosedCurveMessage = L.STR("Selected curves are not closed");
      string selectBodyPrompt = L.STR("Select body surfaces or polysurfaces");
      string setOptionPrompt = L.STR("Button options");
      string basePointPrompt = L.STR("Base point for direction");
      string directionPointPrompt = L.STR("Second direction point");

      // Stored values win over the defaults of 1.0 and 0.2; both are written back only after the
      // option loop finishes normally.
      double moveDistance = galvaVex_Plugin.Instance.Settings.GetDouble("mkbutton_move", 1.0);
      double offsetVal = galvaVex_Plugin.Instance.Settings.GetDouble("mkbutton_offset", 0.2);

      GetObject getCurves = new GetObject();
      getCurves.SetCommandPrompt(selectCurvePrompt);
      getCurves.GeometryFilter = ObjectType.Curve;
      // At least one curve is required and there is no upper limit.
      getCurves.GetMultiple(1, 0);
      if (getCurves.CommandResult() != Result.Success)
        return getCurves.CommandResult();

      List<Curve> curves = new List<Curve>();
      // Invalid or open curves are reported one message each but do not stop the command; only an
      // empty result cancels it.
      foreach (ObjRef objRef in getCurves.Objects())
      {
        Curve c = objRef.Curve();
        if (c != null && c.IsClosed)
          curves.Add(c);
        else
          RhinoApp.WriteLine(notClosedCurveMessage);
      }
      if (curves.Count == 0)
        return Result.Cancel;

      // 2. Select Target Bodies
      GetObject getBodies = new GetObject();
      getBodies.SetCommandPrompt(selectBodyPrompt);
      // SubD objects are allowed here; EnsureBrep later turns each pick into a Brep, and picks it
      // cannot convert are skipped.
      getBodies.GeometryFilter = ObjectType.Surface | ObjectType.PolysrfFilter | ObjectType.SubD;
      getBodies.GetMultiple(1, 0);
      if (getBodies.CommandResult() != Result.Success)
        return getBodies.CommandResult();

      // 3. Determine Direction & Visualize via Conduit

      curves[0].TryGetPlane(out Plane pl);
      // The initial direction is the normal of the first curve's plane, applied to every curve.
      Vector3d direction = pl.ZAxis;
      GadgetUtilities.GetCurvesCenterPoint(curves, out Point3d commonCenter, out List<Point3d> curveCenters);
      // Arrow length for the preview is a third of the mean curve length, for example lengths 6
      // and 12 give (18 / 2) / 3 = 3.
      double averageCurveSize = curves.Sum(c => c.GetLength()) / curves.Count / 3.0;
      direction.Unitize();
      direction *= averageCurveSize;

      // One preview arrow per curve center, all sharing the same direction vector.
      List<Line> dirLines = curveCenters.Select(pt => new Line(pt, pt + direction)).ToList();
      DirectionArrowConduit conduit = new DirectionArrowConduit(dirLines);
      conduit.Enabled = true;
      doc.Views.Redraw();

      // 4. Set Command Options
      OptionDouble movOpt = new OptionDouble(moveDistance);
      // The offset has a lower limit of 0, so the hole can only be the same size as the button or
      // larger.
      OptionDouble offsetOpt = new OptionDouble(offsetVal, true, 0.0);

      GetOption goSetOption = new GetOption();
      goSetOption.SetCommandPrompt(setOptionPrompt);
      // Accepting nothing makes Enter return GetResult.Nothing, which is the only way out of the
      // loop that goes on to cut the bodies.
      goSetOption.AcceptNothing(true);
      goSetOption.AddOptionDouble("MoveButtons", ref movOpt);
      goSetOption.AddOptionDouble("Offset", ref offsetOpt);
      int indexDirection = goSetOption.AddOption("Direction");
      int indexFlip = goSetOption.AddOption("Flip");

      while (true)
      {
        // The numeric options update movOpt and offsetOpt in place; only Direction and Flip change
        // the vector, yet every option redraws the arrows.
        GetResult getResult = goSetOption.Get();
        if (getResult == GetResult.Nothing)
          break;
        else if (getResult == GetResult.Cancel)
        {
          // Cancelling hides the preview before returning, so no arrows stay on screen and
          // settings are not saved.
          conduit.Enabled = false;
          doc.Views.Redraw();
          return Result.Cancel;
        }
        else if (getResult == GetResult.Option)
        {
          if (goSetOption.Option().Index == indexDirection)
          {
            GetPoint basePointGetter = new GetPoint();
            basePointGetter.SetCommandPrompt(basePointPrompt);
            if (basePointGetter.Get() == GetResult.Point)
            {
              GetPoint directionPointGetter = new GetPoint();
              directionPointGetter.SetCommandPrompt(directionPointPrompt);
              directionPointGetter.SetBasePoint(basePointGetter.Point(), true);
              directionPointGetter.DrawLineFromPoint(basePointGetter.Point(), true);
              if (directionPointGetter.Get() == GetResult.Point)
              {
                Line dirLine = new Line(basePointGetter.Point(), directionPointGetter.Point());
                // A zero-length pick is ignored and the previous direction is kept.
                if (dirLine.IsValid && dirLine.Length > 0)
                {
                  direction = dirLine.Direction;
                  direction.Unitize();
                  // Rescaling keeps the arrow length equal to averageCurveSize whatever the
                  // distance between the picked points.
                  direction *= averageCurveSize;
                }
              }
            }
          }
          else if (goSetOption.Option().Index == indexFlip)
          {
            direction = -direction;
          }

          dirLines = curveCenters.Select(pt => new Line(pt, pt + direction)).ToList();
          conduit.Lines = dirLines;
          doc.Views.Redraw();
        }
      }

      // 5. Retrieve Final Option Values
      moveDistance = movOpt.CurrentValue;
      offsetVal = offsetOpt.CurrentValue;

      conduit.Enabled = false;
      doc.Views.Redraw();

      galvaVex_Plugin.Instance.Settings.SetDouble("mkbutton_move", moveDistance);
      galvaVex_Plugin.Instance.Settings.SetDouble("mkbutton_offset", offsetVal);

      // 6. Perform Boolean Difference on Each Target Body
      foreach (ObjRef bodObjRef in getBodies.Objects())
      {
        // Bodies that cannot be turned into a Brep are left untouched.
        Brep bodyBrep = GadgetUtilities.EnsureBrep(bodObjRef);
        if (bodyBrep == null)
          continue;

        // Work is done on a copy, and resultBrep accumulates every curve's cut, so later curves
        // project onto and cut the already-cut body.
        Brep resultBrep = bodyBrep.DuplicateBrep();
        for (int ci = 0; ci < curves.Count; ci++)
        {
          Curve curv = curves[ci];
          curv.TryGetPlane(out Plane curvPl);
          Point3d curveCenter_ci;
          // The area centroid is used as the projection origin, with the bounding-box center as
          // the fallback when the area cannot be computed.
          AreaMassProperties amp = AreaMassProperties.Compute(curv);
          if (amp != null)
            curveCenter_ci = amp.Centroid;
          else
            curveCenter_ci = curv.GetBoundingBox(true).Center;

          // Project from curve center along the direction to find the target point
          Point3d[] shrinkPts = Intersection.ProjectPointsToBreps(new Brep[] { resultBrep }, new Point3d[] { curveCenter_ci }, direction, doc.ModelAbsoluteTolerance);
          // With no hit along the direction, this curve produces no button and no hole.
          if (shrinkPts != null && shrinkPts.Length > 0)
          {
            Point3d targetPoint = shrinkPts[0];
            // With several hits, the last one whose unit vector from the center lies within about
            // 25.8 degrees of the direction (dot product above 0.9) is taken; if none qualifies,
            // the first hit stays.
            if (shrinkPts.Length > 1)
            {
              foreach (Point3d ip in shrinkPts)
              {
                Vector3d v1 = ip - curveCenter_ci;
                Vector3d uDirection = direction;
                uDirection.Unitize();
                Vector3d v2 = v1;
                v2.Unitize();
                if (Vector3d.Multiply(uDirection, v2) > 0.9)
                  targetPoint = ip;
              }
            }

            BoundingBox bbox = curv.GetBoundingBox(true);
            // The curve's bounding-box diagonal is added to the projection distance so the cutters
            // reach past the body even for thin or distant targets.
            double bboxDiag = bbox.Diagonal.Length;
            double projSize = curveCenter_ci.DistanceTo(targetPoint);
            Vector3d brepDir = targetPoint - curveCenter_ci;
            if (projSize <= doc.ModelAbsoluteTolerance)
            {
              brepDir = direction;
              projSize = brepDir.Length;
            }
            // Scales the vector so its length is (projSize + bboxDiag) * 5. Example: projSize 2
            // and bboxDiag 4 give an extrusion length of 30, so the cutters pass well through the
            // body. If the target point coincides with the curve center, the chosen direction is
            // used in its place.
            brepDir *= ((projSize + bboxDiag) / projSize) * 5.0;

            Curve offsetCurve = curv;
            // Offsets at or below model tolerance are treated as zero, so both cutters come from
            // the same curve.
            if (Math.Abs(offsetVal) > doc.ModelAbsoluteTolerance)
            {
              offsetCurve = GadgetUtilities.GetOutwardOffset(curv, offsetVal, curvPl, doc.ModelAbsoluteTolerance);
              // If the outward offset fails, the hole falls back to the button outline with no
              // clearance.
              if (offsetCurve == null)
                offsetCurve = curv;
            }

            // Only the first planar Brep from each curve is extruded; if either conversion fails,
            // this curve is skipped.
            Brep[] curveBreps = Brep.CreatePlanarBreps(curv, doc.ModelAbsoluteTolerance);
            Brep[] offsetBreps = Brep.CreatePlanarBreps(offsetCurve, doc.ModelAbsoluteTolerance);
            if (curveBreps != null && curveBreps.Length > 0 && offsetBreps != null && offsetBreps.Length > 0)
            {
              Brep brepCurveExt = GadgetUtilities.ExtrudePlanarBrep(curveBreps[0], brepDir, doc.ModelAbsoluteTolerance);
              Brep brepOffsetExt = GadgetUtilities.ExtrudePlanarBrep(offsetBreps[0], brepDir, doc.ModelAbsoluteTolerance);
              if (brepCurveExt != null && brepOffsetExt != null)
              {
                // The button is cut from resultBrep before the hole is subtracted, so it keeps the
                // body's material inside the plain outline.
                Brep[] intSolids = Brep.CreateBooleanIntersection(resultBrep, brepCurveExt, doc.ModelAbsoluteTolerance);
                if (intSolids != null && intSolids.Length > 0)
                {
                  Brep intSolid = GadgetUtilities.ShrinkTrimmedPolySurface(intSolids[0]);
                  // Subtracting the larger offset cutter leaves a gap equal to the offset around
                  // the button; if the difference fails, resultBrep is kept and the button is
                  // still added.
                  Brep[] diffs = Brep.CreateBooleanDifference(resultBrep, brepOffsetExt, doc.ModelAbsoluteTolerance);
                  if (diffs != null && diffs.Length > 0)
                  {
                    resultBrep = diffs[0];
                  }

                  Vector3d extVec = direction;
                  extVec.Unitize();
                  // The move uses the unit direction, so the button travels exactly moveDistance
                  // units; a negative value moves it against the arrow, since this option has no
                  // lower limit.
                  Vector3d moveVec = extVec * moveDistance;
                  intSolid.Transform(Transform.Translation(moveVec));
                  // The button is added as a new object with default attributes, not the body's.
                  doc.Objects.AddBrep(intSolid);
                }
              }
            }
          }
        }

        // Replace the original body with the result
        if (resultBrep != null && resultBrep.IsValid)
        {
          // The cut body keeps the original object's attributes; if the result is invalid, the
          // original stays in place and only the buttons are added.
          doc.Objects.AddBrep(resultBrep, bodObjRef.Object().Attributes);
          doc.Objects.Delete(bodObjRef.ObjectId, true);
        }
      }
      // A final redraw shows the new buttons and replaced bodies even when some curves were
      // skipped.
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
