/*
 * Turns a picked curve control point into a kink by rebuilding the curve so that the point becomes
 * a corner. RunCommand accepts either a grip or a whole curve. For a curve, it turns grips on and
 * asks again for a grip, which must belong to that curve. Periodic curves are reopened as a
 * non-periodic closed curve that starts and ends at the grip. Open curves, and single segments of
 * a polycurve, are split at the control point into two curves that share it, then joined back. The
 * result replaces the original object, and every return after redraw is suspended turns redraw
 * back on.
 */
using System;
using Rhino;
using Rhino.Commands;

using Rhino.Input;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using galvaVex.Utilities;
using System.Collections.Generic;
using ZensaVan.Localization;

namespace galvaVex.EditCommands
{
  /// <summary>
  /// Instance is set by each construction, so it refers to the most recently created command
  /// object.
  /// </summary>
  public class ControlPoint2KinkCrvCommand : Command
  {
    public ControlPoint2KinkCrvCommand()
    {
      // L is already assigned here because field initializers run before the constructor body, so
      // the strings can be registered on it.
      Instance = this; RegisterLocalization();
    }

    /// <summary>
    /// Each key is registered with its translations. RunCommand later looks up these same key
    /// strings through L.STR, so a key must match exactly in both places.
    /// </summary>
    void RegisterLocalization()
    {
      L.RegSTR("Select curve control point", new[] { ("en-US", "Select curve control point"), ("ko-KR", "커브 제어점을 선택하세요"), ("ja-JP", "カーブの制御点を選択"), ("zh-CN", "选择曲线控制点"), ("zh-TW", "選取曲線控制點"), ("fr-FR", "Sélectionnez un point de contrôle de courbe"), ("de-DE", "Kurven-Kontrollpunkt wählen"), ("it-IT", "Selezionare il punto di controllo della curva"), ("es-ES", "Seleccione el punto de control de la curva"), ("cs-CZ", "Vyberte řídicí bod křivky"), ("pl-PL", "Wybierz punkt kontrolny krzywej"), ("pt-PT", "Selecione o ponto de controlo da curva"), ("pt-BR", "Selecione o ponto de controlo da curva"), ("ru-RU", "Выберите контрольную точку кривой") });
      L.RegSTR("Select control point from an curve object", new[] { ("en-US", "Select control point from an curve object"), ("ko-KR", "커브 개체의 제어점을 선택하세요"), ("ja-JP", "カーブオブジェクトの制御点を選択"), ("zh-CN", "从曲线物件中选择控制点"), ("zh-TW", "從曲線物件中選取控制點"), ("fr-FR", "Sélectionnez un point de contrôle d'une courbe"), ("de-DE", "Kontrollpunkt eines Kurvenobjekts wählen"), ("it-IT", "Selezionare un punto di controllo da una curva"), ("es-ES", "Seleccione un punto de control de una curva"), ("cs-CZ", "Vyberte řídicí bod objektu křivky"), ("pl-PL", "Wybierz punkt kontrolny obiektu krzywej"), ("pt-PT", "Selecione um ponto de controlo de uma curva"), ("pt-BR", "Selecione um ponto de controlo de uma curva"), ("ru-RU", "Выберите контрольную точку объекта-кривой") });
      L.RegSTR("Selected control point is already a kink", new[] { ("en-US", "Selected control point is already a kink"), ("ko-KR", "선택된 제어점은 이미 킹크점입니다."), ("ja-JP", "選択した制御点はすでにキンクです"), ("zh-CN", "所选控制点已经是折点"), ("zh-TW", "所選控制點已經是折點"), ("fr-FR", "Le point de contrôle sélectionné est déjà un pli"), ("de-DE", "Der gewählte Kontrollpunkt ist bereits ein Knick"), ("it-IT", "Il punto di controllo selezionato è già un kink"), ("es-ES", "El punto de control seleccionado ya es un pliegue"), ("cs-CZ", "Vybraný řídicí bod už je zlom"), ("pl-PL", "Wybrany punkt kontrolny jest już załamaniem"), ("pt-PT", "O ponto de controlo selecionado já é um vinco"), ("pt-BR", "O ponto de controlo selecionado já é um vinco"), ("ru-RU", "Выбранная контрольная точка уже является изломом") });
    }

    private readonly Localizer L = Localizer.Create();

    public static ControlPoint2KinkCrvCommand Instance { get; private set; }

    public override string EnglishName => "ControlPoint2KinkCrv";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // When the license check fails, the command ends before any selection is made.
      if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser())
        return Result.Cancel;

      var go = new GetObject();
      go.SetCommandPrompt(L.STR("Select curve control point"));
      // Both curves and grips are accepted, so the user can pick a control point directly or pick
      // the curve first.
      go.GeometryFilter = ObjectType.Curve | ObjectType.Grip;
      go.Get();
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();

      ObjRef objRef = go.Object(0);
      Guid objId = Guid.Empty;
      // A null result means the pick was not a grip. The code below then treats it as a curve pick
      // or cancels.
      GripObject grip = objRef.Object() as GripObject;
      if (grip == null)
      {
        if (objRef.Curve() != null)
        {
          objId = objRef.ObjectId;
          RhinoObject rhObj = doc.Objects.FindId(objId);
          if (rhObj != null)
          {
            // The grips are switched on so the second pick has control points to choose from. The
            // command does not switch them off again.
            rhObj.GripsOn = true;
            doc.Views.Redraw();
          }

          GetObject go2 = new GetObject();
          go2.SetCommandPrompt(L.STR("Select curve control point"));
          go2.GeometryFilter = ObjectType.Grip;
          if (go2.Get() != GetResult.Object)
            return Result.Cancel;

          objRef = go2.Object(0);
          grip = objRef.Object() as GripObject;
          if (grip == null)
            return Result.Cancel;
          // A grip that belongs to another object is rejected, so the edit only applies to the
          // curve picked first.
          if (grip.OwnerId != objId)
          {
            RhinoApp.WriteLine(L.STR("Select control point from an curve object"));  // Select control point from an curve object
            return Result.Cancel;
          }
        }
      }
      else
        objId = grip.OwnerId;

      // This catches a first pick that was neither a grip nor a curve, which leaves both values
      // unset.
      if (grip == null || objId == Guid.Empty)
        return Result.Cancel;

      // The owner of a grip need not be a curve, because any grip passes the filter. Non-curve
      // owners are rejected here.
      var curve = doc.Objects.FindId(objId)?.Geometry as Curve;
      if (curve == null)
      {
        RhinoApp.WriteLine(L.STR("Select control point from an curve object"));  // Select control point from an curve object
        return Result.Cancel;
      }

      int gridIndex = grip.Index;
      int degree = curve.Degree;
      var gripPosition = grip.CurrentLocation;
      // Redraw stays off until the end of the command. Each early return below must re-enable it.
      doc.Views.RedrawEnabled = false;

      // 커브 타입별 처리
      Curve newCurve = null;
      if (curve.IsPeriodic)
      {
        var nurbs = curve.ToNurbsCurve();
        // A periodic NURBS curve repeats its first degree control points at the end. For example,
        // with degree 3 and 10 points, only 7 of them are unique.
        int pointsToRemove = nurbs.Points.Count - degree;
        var points = new List<Point3d>();
        for (int i = 0; i < pointsToRemove; i++)
        {
          points.Add(nurbs.Points[i].Location);
        }
        // The unique points are rotated so the grip comes first. For example, with 7 points and
        // gridIndex 2, the order becomes 2,3,4,5,6,0,1. Point 2 is then appended again, which
        // closes the curve with the corner at the grip.
        var rearrangedPoints = new List<Point3d>();

        // --- 시작점을 그립(제어점)으로 회전 ---
        // gridIndex 부터 끝까지
        for (int i = gridIndex; i < points.Count; i++)
          rearrangedPoints.Add(points[i]);
        // 처음부터 gridIndex까지
        for (int i = 0; i < gridIndex; i++)
          rearrangedPoints.Add(points[i]);
        // 시작점을 마지막에 추가하여 폐곡선 완성
        rearrangedPoints.Add(rearrangedPoints[0]);
        // --- 커브 재생성 ---
        newCurve = NurbsCurve.Create(false, degree, rearrangedPoints);
      }
      else
      {
        // --- 오픈 커브 처리: NURBS제어점 좌표 기반 포인트 분할+조인 ---
        var nurbs = curve.ToNurbsCurve();
        double closestT;
        double t = nurbs.ClosestPoint(gripPosition, out closestT) ? closestT : 0.0;
        // This repeats the closest-point query and writes the parameter straight into t, replacing
        // the value from the line above.
        nurbs.ClosestPoint(gripPosition, out t);
        int knotList = 0;
        // This counts how many knots equal t within 1e-10, which is the knot multiplicity at that
        // parameter.
        for (int i = 0; i < nurbs.Knots.Count; i++)
        {
          if (Math.Abs(nurbs.Knots[i] - t) < 1e-10)
          {
            knotList += 1;
          }
        }
        // A multiplicity equal to the degree is treated as an existing kink. On a clamped open
        // curve the end knots already have this multiplicity, so picking an end can end here.
        if (knotList == degree)
        {
          RhinoApp.WriteLine(L.STR("Selected control point is already a kink"));  // Selected control point is already a kink
          doc.Views.RedrawEnabled = true;
          return Result.Success;
        }

        var polyCurve = curve as PolyCurve;
        if (polyCurve != null)
        {
          // The grip is matched to the first segment control point that lies within model
          // tolerance of the grip's position.
          var segments = polyCurve.Explode();
          int targetIdx = -1, targetPointIdx = -1;
          for (int s = 0; s < segments.Length; s++)
          {
            var segPoints = new List<Point3d>();
            var segNurbs = segments[s].ToNurbsCurve();
            for (int i = 0; i < segNurbs.Points.Count; i++)
              segPoints.Add(segNurbs.Points[i].Location);
            for (int j = 0; j < segPoints.Count; j++)
            {
              if (gripPosition.DistanceTo(segPoints[j]) < doc.ModelAbsoluteTolerance)
              {
                targetIdx = s;
                targetPointIdx = j;
                break;
              }
            }
            if (targetIdx >= 0)
              break;
          }
          // Index zero and the last index are segment ends, which are already joints between
          // segments, so nothing is split there and no replacement takes place.
          if (targetIdx >= 0 && targetPointIdx > 0 && targetPointIdx < segments[targetIdx].ToNurbsCurve().Points.Count - 1)
          {
            var targetSeg = segments[targetIdx].ToNurbsCurve();
            int segDegree = targetSeg.Degree;
            var segPoints = new List<Point3d>();
            for (int i = 0; i < targetSeg.Points.Count; i++)
              segPoints.Add(targetSeg.Points[i].Location);
            var left = segPoints.GetRange(0, targetPointIdx + 1);
            var right = segPoints.GetRange(targetPointIdx, segPoints.Count - targetPointIdx);
            // The degree is capped at the point count minus one, because a half with too few
            // points cannot carry the segment's degree. For example, 3 points with degree 3 give
            // degree 2.
            int leftDeg = Math.Min(segDegree, left.Count - 1);
            int rightDeg = Math.Min(segDegree, right.Count - 1);
            var curveL = NurbsCurve.Create(false, leftDeg, left);
            var curveR = NurbsCurve.Create(false, rightDeg, right);
            var newSegments = new List<Curve>();
            newSegments.Add(curveL);
            newSegments.Add(curveR);
            // The untouched segments are added after the two new halves. JoinCurves matches curves
            // by their endpoints, not by their order in the list.
            for (int s = 0; s < segments.Length; s++)
            {
              if (s != targetIdx)
                newSegments.Add(segments[s]);
            }
            // Only the first joined curve is kept. If the join fails, newCurve stays null and the
            // object is left unchanged.
            var joined = Curve.JoinCurves(newSegments.ToArray(), doc.ModelAbsoluteTolerance);
            if (joined != null && joined.Length > 0)
            {
              newCurve = joined[0];
            }
          }
        }
        else
        {
          // Without a polycurve, the whole curve's control points are searched and split the same
          // way.
          var points = new List<Point3d>();
          for (int i = 0; i < nurbs.Points.Count; i++)
            points.Add(nurbs.Points[i].Location);
          int targetPointIdx = -1;
          for (int i = 0; i < points.Count; i++)
          {
            if (gripPosition.DistanceTo(points[i]) < doc.ModelAbsoluteTolerance)
            {
              targetPointIdx = i;
              break;
            }
          }
          // 마지막 제어점에서는 킹크 생성 no-op
          if (targetPointIdx > 0 && targetPointIdx < points.Count - 1)
          {
            var left = points.GetRange(0, targetPointIdx + 1);
            var right = points.GetRange(targetPointIdx, points.Count - targetPointIdx);
            int leftDeg = Math.Min(degree, left.Count - 1);
            int rightDeg = Math.Min(degree, right.Count - 1);
            var curveL = NurbsCurve.Create(false, leftDeg, left);
            var curveR = NurbsCurve.Create(false, rightDeg, right);
            var joined = Curve.JoinCurves(new Curve[] { curveL, curveR }, doc.ModelAbsoluteTolerance);
            if (joined != null && joined.Length > 0)
            {
              newCurve = joined[0];
            }
          }
          else
          {
            RhinoApp.WriteLine(L.STR("Selected control point is already a kink"));  // Selected control point is already a kink
            doc.Views.RedrawEnabled = true;
            return Result.Success;
          }
        }
      }
      // A null newCurve, for example from an unsplittable polycurve pick, still ends as Success
      // without changing the document.
      if (newCurve != null)
      {
        doc.Objects.Replace(objId, newCurve);
      }
      // Redraw is re-enabled before the explicit Redraw, so the replaced curve is shown.
      doc.Views.RedrawEnabled = true;
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
