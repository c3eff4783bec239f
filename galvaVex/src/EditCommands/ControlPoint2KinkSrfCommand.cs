/*
 * Splits a NURBS surface into two pieces at a chosen row of control points, so that row becomes a
 * kink that both pieces share. RunCommand gets a surface and one of its grips. It then loops on a
 * grip prompt: the U/V toggle, a typed u or v, or a new grip pick each reselect the whole row
 * through SelectGripByIdAndExtend, which runs _SelU or _SelV and falls back to
 * SelectGripRowManual. The direction choice is saved to plugin settings as it changes.
 * DivideSrfAtPt only splits across the first parameter direction, so for the U choice the surface
 * is transposed before the split and each piece is transposed back. The original is deleted only
 * when both pieces are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex;
using galvaVex.Utilities;

namespace galvaVex.EditCommands
{
    /// <summary>
    /// The ScriptRunner style lets this command call RhinoApp.RunScript, which
    /// SelectGripByIdAndExtend uses for the _SelU and _SelV selections.
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class ControlPoint2KinkSrfCommand : Command
    {
        public ControlPoint2KinkSrfCommand()
        {
            // Instance points to the most recently constructed command object.
            Instance = this;
            RegisterLocalization();
        }

        public static ControlPoint2KinkSrfCommand Instance { get; private set; }

        public override string EnglishName => "ControlPoint2KinkSrf";

        /// <summary>
        /// The field initializer runs before the constructor body, so L already exists when the
        /// constructor calls RegisterLocalization.
        /// </summary>
        private readonly ZensaVan.Localization.Localizer L = ZensaVan.Localization.Localizer.Create();

        private void RegisterLocalization()
        {
            // Each English text is both the key and the en-US entry. RunCommand later passes the
            // same English text to L.STR, so the key here and at the call sites must match
            // exactly.
            L.RegSTR("Select surface(control point) for control points to kink conversion",
                ("en-US", "Select surface(control point) for control points to kink conversion"),
                ("ko-KR", "제어점을 킹크점으로 변환할 서피스(제어점)을 선택하세요."),
                ("ja-JP", "制御点をキンクに変換するサーフェス(制御点)を選択"),
                ("zh-CN", "选择要将控制点转换为折点的曲面(控制点)"),
                ("zh-TW", "選取要將控制點轉換為折點的曲面(控制點)"),
                ("fr-FR", "Sélectionnez la surface (points de contrôle) pour convertir les points de contrôle en plis"),
                ("de-DE", "Fläche (Kontrollpunkte) zur Umwandlung von Kontrollpunkten in Knicke wählen"),
                ("it-IT", "Selezionare la superficie (punti di controllo) per convertire i punti di controllo in kink"),
                ("es-ES", "Seleccione la superficie (puntos de control) para convertir puntos de control en pliegues"),
                ("cs-CZ", "Vyberte plochu (řídicí body) pro převod řídicích bodů na zlomy"),
                ("pl-PL", "Wybierz powierzchnię (punkty kontrolne) do zamiany punktów kontrolnych na załamania"),
                ("pt-PT", "Selecione a superfície (pontos de controlo) para converter pontos de controlo em vincos"),
                ("pt-BR", "Selecione a superfície (pontos de controlo) para converter pontos de controlo em vincos"),
                ("ru-RU", "Выберите поверхность (контрольные точки) для преобразования контрольных точек в изломы"));
            L.RegSTR("Direction",
                ("en-US", "Direction"),
                ("ko-KR", "방향"),
                ("ja-JP", "方向"),
                ("zh-CN", "方向"),
                ("zh-TW", "方向"),
                ("fr-FR", "Direction"),
                ("de-DE", "Richtung"),
                ("it-IT", "Direzione"),
                ("es-ES", "Direccion"),
                ("cs-CZ", "Smer"),
                ("pl-PL", "Kierunek"),
                ("pt-PT", "Direcao"),
                ("pt-BR", "Direcao"),
                ("ru-RU", "Направление"));
        }



        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            var go = new GetObject();
            go.SetCommandPrompt(L.STR("Select surface(control point) for control points to kink conversion"));
            // A grip pick already identifies both the surface, as its owner, and the starting
            // control point. A surface pick needs the second prompt below.
            go.GeometryFilter = ObjectType.Surface | ObjectType.Grip;
            go.SubObjectSelect = false;
            if (go.Get() != GetResult.Object) return Result.Cancel;

            var objRef = go.Object(0);
            var initialGrip = objRef.Object() as GripObject;

            Guid srfId;
            Guid gripId;

            if (initialGrip != null)
            {
                srfId = initialGrip.OwnerId;
                gripId = initialGrip.Id;
            }
            else
            {
                srfId = objRef.ObjectId;

                var objTable = doc.Objects;
                var rhObj = objTable.FindId(srfId);
                if (rhObj != null)
                {
                    // Grips are turned on so the second prompt has control points to pick.
                    rhObj.GripsOn = true;
                    doc.Views.Redraw();
                }

                var goGrip = new GetObject();
                goGrip.SetCommandPrompt(L.STR("Select surface(control point) for control points to kink conversion"));
                goGrip.GeometryFilter = ObjectType.Grip;
                goGrip.SubObjectSelect = false;
                if (goGrip.Get() != GetResult.Object) return Result.Cancel;

                initialGrip = goGrip.Object(0).Object() as GripObject;
                // A grip on a different object cancels the command instead of switching to another
                // surface.
                if (initialGrip == null || initialGrip.OwnerId != srfId) return Result.Cancel;

                gripId = initialGrip.Id;
            }

            var grip = initialGrip;
            if (grip == null) return Result.Cancel;

            // True means U: the toggle is built with "V" as its off value and "U" as its on value,
            // and true also makes SelectGripByIdAndExtend run _SelU.
            bool direction = galvaVex_Plugin.Instance.Settings.GetBool("controlpoint2kinksrf_direction", true);
            var optDirection = new OptionToggle(direction, "V", "U");

            // The loop starts with the picked grip and its whole row selected, so the row that
            // will become the kink is visible.
            doc.Objects.UnselectAll();
            SelectGripByIdAndExtend(doc, srfId, gripId, direction);

            var go2 = new GetObject();
            go2.SetCommandPrompt(L.STR("Select surface(control point) for control points to kink conversion"));
            go2.GeometryFilter = ObjectType.Grip;
            go2.AddOptionToggle(L.STR("Direction"), ref optDirection);
            // Preselected objects are ignored. Enter returns Nothing and ends the loop, and typed
            // text is read as a direction.
            go2.EnablePreSelect(false, true);
            go2.AcceptNothing(true);
            go2.AcceptString(true);
            // Keeping the current selection on a post-select pick stops a click from clearing the
            // highlighted row before the loop reselects it.
            go2.DeselectAllBeforePostSelect = false;

            // Every branch except Enter either reselects and prompts again or cancels, so only
            // Enter reaches the split below.
            while (true)
            {
                var res = go2.Get();
                if (res == GetResult.Nothing)
                {
                    direction = optDirection.CurrentValue;
                    break;
                }
                else if (res == GetResult.Option)
                {
                    direction = optDirection.CurrentValue;
                    galvaVex_Plugin.Instance.Settings.SetBool("controlpoint2kinksrf_direction", direction);

                    doc.Objects.UnselectAll();
                    SelectGripByIdAndExtend(doc, srfId, gripId, direction);
                    continue;
                }
                else if (res == GetResult.String)
                {
                    // Input is case-insensitive: u sets true and v sets false, matching the
                    // toggle, and any other text is ignored.
                    string input = go2.StringResult().ToLower();
                    bool dirVal = direction;
                    if (input == "u") dirVal = true;
                    else if (input == "v") dirVal = false;
                    else continue;

                    optDirection.CurrentValue = dirVal;
                    direction = dirVal;
                    galvaVex_Plugin.Instance.Settings.SetBool("controlpoint2kinksrf_direction", direction);

                    doc.Objects.UnselectAll();
                    SelectGripByIdAndExtend(doc, srfId, gripId, direction);
                    continue;
                }
                else if (res == GetResult.Object)
                {
                    var objRef2 = go2.Object(0);
                    var newGrip = objRef2.Object() as GripObject;

                    // Picks that are not grips, or grips of other objects, are ignored and the
                    // prompt repeats.
                    if (newGrip != null)
                    {
                        if (newGrip.OwnerId == srfId)
                        {
                            // Only gripId moves to the new grip. The grip variable keeps the first
                            // pick, whose location is the fallback split point below.
                            gripId = newGrip.Id;

                            direction = optDirection.CurrentValue;
                            galvaVex_Plugin.Instance.Settings.SetBool("controlpoint2kinksrf_direction", direction);

                            doc.Objects.UnselectAll();
                            SelectGripByIdAndExtend(doc, srfId, gripId, direction);
                            continue;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    // Escape or any other result cancels with no change to the document.
                    return Result.Cancel;
                }
            }

            // Saved once more so the setting is stored even when Enter ends the loop with no
            // change.
            direction = optDirection.CurrentValue;
            galvaVex_Plugin.Instance.Settings.SetBool("controlpoint2kinksrf_direction", direction);

            // The first picked grip is the fallback. While grips are still on, the middle of the
            // currently selected grips is used instead; for example, 5 selected grips give index 5
            // / 2 = 2. Only the control point nearest this location matters later.
            Point3d grippt = grip.CurrentLocation;
            var rhObjFinal = doc.Objects.FindId(srfId);
            if (rhObjFinal != null && rhObjFinal.GripsOn == true)
            {
                var allGrips = rhObjFinal.GetGrips();
                if (allGrips != null)
                {
                    var selGrips = allGrips.Where(g => g.IsSelected(false) > 0).ToList();
                    if (selGrips.Count > 0)
                    {
                        int midIdx = selGrips.Count / 2;
                        grippt = selGrips[midIdx].CurrentLocation;
                    }
                }
            }

            // Redraw stays off while geometry is built, and each early failure return turns it
            // back on.
            doc.Views.RedrawEnabled = false;
            // For a Brep, only its first face is split.
            Surface s = GetSurfaceGeometry(doc, srfId);
            if (s == null)
            {
                doc.Views.RedrawEnabled = true;
                return Result.Failure;
            }
            NurbsSurface ns = s.ToNurbsSurface();
            if (ns == null)
            {
                doc.Views.RedrawEnabled = true;
                return Result.Failure;
            }

            // For the U choice the two parameter directions are swapped, so the split below still
            // runs across the first index.
            if (direction == true)
            {
                ns = TransposeNurbsSurface(ns);
                if (ns == null)
                {
                    doc.Views.RedrawEnabled = true;
                    return Result.Failure;
                }
            }

            if (ns.IsPeriodic(0))
            {
                // A periodic surface stores its first degree rows again after its distinct rows, so
                // those copies are dropped and the first row is repeated once at the end; the rows
                // then close on themselves before they are split.
                int distinct = ns.Points.CountU - ns.Degree(0);
                int cV0 = ns.Points.CountV;
                // Example: degree 3 with 10 U rows gives distinct = 7, so closed has 8 rows and
                // row 7 repeats row 0. U knots are not copied, because DivideSrfAtPt gives each
                // piece new U knots; V knots are copied unchanged.
                NurbsSurface closed = NurbsSurface.Create(3, ns.IsRational, ns.Degree(0) + 1, ns.Degree(1) + 1, distinct + 1, cV0);
                for (int i = 0; i <= distinct; i++)
                {
                    for (int j = 0; j < cV0; j++)
                    {
                        closed.Points.SetControlPoint(i, j, ns.Points.GetControlPoint(i % distinct, j));
                    }
                }
                for (int i = 0; i < ns.KnotsV.Count; i++)
                {
                    closed.KnotsV[i] = ns.KnotsV[i];
                }
                ns = closed;
            }

            // The list is empty when the picked row is the first or last one. Then nothing is
            // added, the original stays, and the command still reports success.
            var nsrf_list = DivideSrfAtPt(ns, grippt);

            int createdCount = 0;
            foreach (var nsrf1 in nsrf_list)
            {
                if (nsrf1 == null) continue;
                var work = nsrf1;
                // Each piece is swapped back so its directions match the original surface.
                if (direction == true)
                {
                    work = TransposeNurbsSurface(work);
                    if (work == null) continue;
                }

                // Each piece copies the original object's attributes, or uses default attributes
                // if the original can no longer be found.
                ObjectAttributes attr = doc.Objects.FindId(srfId)?.Attributes.Duplicate() ?? new ObjectAttributes();
                Guid guid = doc.Objects.AddSurface(work, attr);
                if (guid != Guid.Empty)
                {
                    var newObj = doc.Objects.FindId(guid);
                    if (newObj != null)
                    {
                        // Grips are turned on so the new pieces are ready for further
                        // control-point edits.
                        newObj.GripsOn = true;
                    }
                    createdCount++;
                }
            }

            // With one piece or none added, the original is kept so the document never loses the
            // surface.
            if (createdCount == 2)
            {
                doc.Objects.Delete(srfId, true);
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// Selects only the grip with gripId, then extends the selection along its row with Rhino's
        /// _SelU or _SelV command. It returns quietly if the surface is gone, its grips are off, or
        /// the grip no longer exists.
        /// </summary>
        private void SelectGripByIdAndExtend(RhinoDoc doc, Guid srfId, Guid gripId, bool isU)
        {
            var objTable = doc.Objects;
            var rhObj = objTable.FindId(srfId);
            if (rhObj == null || rhObj.GripsOn == false) return;

            var allGrips = rhObj.GetGrips();
            if (allGrips == null) return;

            var targetGrip = allGrips.FirstOrDefault(g => g.Id == gripId);
            if (targetGrip == null) return;

            // The script extends whatever is selected, so the target grip must be the only
            // selection when it runs.
            doc.Objects.UnselectAll();
            targetGrip.Select(true, true);
            doc.Views.Redraw();

            bool result = false;
            string script = isU ? "_SelU" : "_SelV";
            result = RhinoApp.RunScript(script, false);

            // If the script fails, the row is selected by geometry instead.
            if (!result)
            {
                SelectGripRowManual(doc, rhObj, allGrips, targetGrip.CurrentLocation, isU);
            }
        }

        /// <summary>
        /// Finds the control point nearest pt as (foundU, foundV), then selects the grip nearest
        /// each control point on the row through it. When isU is true it walks every U index at
        /// foundV; otherwise it walks every V index at foundU. Example: with 4 x 5 points and the
        /// nearest point at (2, 3), isU selects (0..3, 3). Control points at the same location
        /// select the same grip.
        /// </summary>
        private void SelectGripRowManual(RhinoDoc doc, RhinoObject rhObj, GripObject[] allGrips, Point3d pt, bool isU)
        {
            var srf = rhObj.Geometry as Surface;
            if (srf == null)
            {
                var brep = rhObj.Geometry as Brep;
                if (brep != null && brep.Faces.Count >= 1) srf = brep.Faces[0];
            }
            if (srf == null) return;

            var ns = srf.ToNurbsSurface();
            if (ns == null) return;

            int cU = ns.Points.CountU;
            int cV = ns.Points.CountV;
            int foundU = 0, foundV = 0;
            double minDist = double.MaxValue;

            for (int i = 0; i < cU; i++)
            {
                for (int j = 0; j < cV; j++)
                {
                    ns.Points.GetPoint(i, j, out var cpPt);
                    double dist = cpPt.DistanceTo(pt);
                    if (dist < minDist)
                    {
                        minDist = dist;
                        foundU = i;
                        foundV = j;
                    }
                }
            }

            if (isU)
            {
                for (int i = 0; i < cU; i++)
                {
                    ns.Points.GetPoint(i, foundV, out var cpPt);
                    FindGripNearPoint(allGrips, cpPt)?.Select(true, true);
                }
            }
            else
            {
                for (int j = 0; j < cV; j++)
                {
                    ns.Points.GetPoint(foundU, j, out var cpPt);
                    FindGripNearPoint(allGrips, cpPt)?.Select(true, true);
                }
            }
            doc.Views.Redraw();
        }

        /// <summary>
        /// Returns the grip nearest pt, the first one on a tie, and null for an empty array.
        /// </summary>
        private static GripObject FindGripNearPoint(GripObject[] grips, Point3d pt)
        {
            GripObject found = null;
            double minDist = double.MaxValue;
            foreach (var g in grips)
            {
                double d = g.CurrentLocation.DistanceTo(pt);
                if (d < minDist)
                {
                    minDist = d;
                    found = g;
                }
            }
            return found;
        }

        /// <summary>
        /// Returns the object's surface, or the first face of a Brep. It returns null for a missing
        /// object or any other geometry.
        /// </summary>
        private static Surface GetSurfaceGeometry(RhinoDoc doc, Guid objectId)
        {
            var objTable = doc.Objects;
            var rhObj = objTable.FindId(objectId);
            if (rhObj == null) return null;

            var srf = rhObj.Geometry as Surface;
            if (srf != null) return srf;

            var brep = rhObj.Geometry as Brep;
            if (brep != null && brep.Faces.Count >= 1) return brep.Faces[0];

            return null;
        }

        /// <summary>
        /// Swaps the parameter directions: point (i, j) of the result is point (j, i) of the input,
        /// and orders and knot vectors trade places, so the shape is the same. It returns null for
        /// null input or a failed Create.
        /// </summary>
        private static NurbsSurface TransposeNurbsSurface(NurbsSurface ns)
        {
            if (ns == null) return null;

            int cU = ns.Points.CountU;
            int cV = ns.Points.CountV;
            int degU = ns.Degree(0);
            int degV = ns.Degree(1);

            // Create takes the dimension, the U and V orders (degree + 1) and the U and V point
            // counts, here with the input's V values first.
            NurbsSurface transposed = NurbsSurface.Create(3, ns.IsRational, degV + 1, degU + 1, cV, cU);
            if (transposed == null) return null;

            for (int i = 0; i < cV; i++)
            {
                for (int j = 0; j < cU; j++)
                {
                    transposed.Points.SetControlPoint(i, j, ns.Points.GetControlPoint(j, i));
                }
            }

            // Each knot list's length depends only on order and point count, which swap together,
            // so the lengths match. The bounds on both lists keep the copy in range either way.
            for (int i = 0; i < ns.KnotsV.Count && i < transposed.KnotsU.Count; i++)
            {
                transposed.KnotsU[i] = ns.KnotsV[i];
            }

            for (int i = 0; i < ns.KnotsU.Count && i < transposed.KnotsV.Count; i++)
            {
                transposed.KnotsV[i] = ns.KnotsU[i];
            }

            return transposed;
        }

        /// <summary>
        /// Splits at the U row nearest pt into two surfaces that both contain that row. The first
        /// holds rows 0..div1 and the second holds rows div1 to the end. A piece with too few rows
        /// gets a lower U degree, and the V layout is copied unchanged.
        /// </summary>
        private List<NurbsSurface> DivideSrfAtPt(NurbsSurface srf, Point3d pt)
        {
            int u_cnt = srf.Points.CountU;
            int v_cnt = srf.Points.CountV;
            int deg0 = srf.Degree(0);
            int deg1 = srf.Degree(1);

            // Points are flattened row by row, so the flat index is i * v_cnt + j.
            var cps = new List<Point3d>();
            for (int i = 0; i < u_cnt; i++)
            {
                for (int j = 0; j < v_cnt; j++)
                {
                    srf.Points.GetPoint(i, j, out Point3d point3d);
                    cps.Add(point3d);
                }
            }

            int grip = 0;
            double mindist = double.MaxValue;
            for (int i = 0; i < cps.Count; i++)
            {
                double dist = cps[i].DistanceTo(pt);
                if (dist < mindist)
                {
                    mindist = dist;
                    grip = i;
                }
            }

            // Finds the U row holding the flat index, which equals grip / v_cnt; for example,
            // v_cnt = 5 and grip = 12 give row 2.
            int div1 = 0;
            for (int i = 0; i < u_cnt; i++)
            {
                if (grip >= v_cnt * i && grip <= v_cnt * i + v_cnt - 1)
                {
                    div1 = i;
                    break;
                }
            }

            // uk1 is the first piece's row count, and uk2 its U degree, min(deg0, uk1 - 1). The
            // loop counts down until the degree is below the row count. Example: deg0 = 3 and div1
            // = 1 give uk1 = 2, then n1 = 2 fails, n1 = 1 passes, so uk2 = 1.
            int uk1 = div1 + 1;
            int uk2;
            if (uk1 > deg0)
            {
                uk2 = deg0;
            }
            else
            {
                int n1 = deg0;
                while (true)
                {
                    n1--;

                    if (uk1 > n1)
                    {
                        uk2 = n1;
                        break;
                    }
                    if (n1 <= 0)
                    {
                        uk2 = 0;
                        break;
                    }
                }
            }

            // uk3 counts the second piece's rows, including the shared row. uk4 is min(deg0, uk3 -
            // 1), found the same way. Example: u_cnt = 6 and div1 = 2 give uk3 = 4 and uk4 = 3.
            int uk3 = u_cnt - div1;
            int uk4;
            if (uk3 >= deg0 + 1)
            {
                uk4 = deg0;
            }
            else
            {
                int n2 = deg0;
                while (true)
                {
                    n2--;
                    if (uk3 > n2)
                    {
                        uk4 = n2;
                        break;
                    }
                    if (n2 <= 0)
                    {
                        uk4 = 0;
                        break;
                    }
                }
            }

            // A one-row piece would have degree 0. This happens exactly when div1 is 0 or u_cnt -
            // 1, and then no split is made.
            if (uk2 < 1 || uk4 < 1)
            {
                return new List<NurbsSurface>();
            }

            NurbsSurface nsrf1 = NurbsSurface.Create(3, srf.IsRational, uk2 + 1, deg1 + 1, uk1, v_cnt);
            if (nsrf1 == null)
            {
                return new List<NurbsSurface>();
            }
            for (int i = 0; i < uk1; i++)
            {
                for (int j = 0; j < v_cnt; j++)
                {
                    nsrf1.Points.SetControlPoint(i, j, srf.Points.GetControlPoint(i, j));
                }
            }
            // The piece's U degree and row count differ from the source, so its U knots are
            // rebuilt uniformly with spacing 1. V knots are copied because the V layout is
            // unchanged.
            nsrf1.KnotsU.CreateUniformKnots(1.0);
            for (int i = 0; i < srf.KnotsV.Count && i < nsrf1.KnotsV.Count; i++)
            {
                nsrf1.KnotsV[i] = srf.KnotsV[i];
            }

            NurbsSurface nsrf2 = NurbsSurface.Create(3, srf.IsRational, uk4 + 1, deg1 + 1, uk3, v_cnt);
            if (nsrf2 == null)
            {
                // If the second piece cannot be created, only the first is returned, and
                // RunCommand then keeps the original.
                return new List<NurbsSurface> { nsrf1 };
            }
            for (int i = 0; i < uk3; i++)
            {
                for (int j = 0; j < v_cnt; j++)
                {
                    // The offset div1 makes source row div1 this piece's row 0, the row both
                    // pieces share.
                    nsrf2.Points.SetControlPoint(i, j, srf.Points.GetControlPoint(div1 + i, j));
                }
            }
            nsrf2.KnotsU.CreateUniformKnots(1.0);
            for (int i = 0; i < srf.KnotsV.Count && i < nsrf2.KnotsV.Count; i++)
            {
                nsrf2.KnotsV[i] = srf.KnotsV[i];
            }

            var resultList = new List<NurbsSurface>();
            if (nsrf1 != null) resultList.Add(nsrf1);
            if (nsrf2 != null) resultList.Add(nsrf2);

            return resultList;
        }
    }
}
