/*
 * Replaces each selected curve with a version that is mirror-symmetric about a vertical plane. The
 * user picks two points for the plane and then a point on the side to keep. RunCommand builds the
 * plane from those points and the active construction plane's Z axis, then moves every curve into
 * that plane's frame, where the Z coordinate tells which side a point is on. Control points on the
 * kept side are kept, and their mirror images replace the other side. Closed curves and open
 * curves are handled by separate branches, and closed curves are rebuilt through
 * BuildSymmetricClosedCurve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace galvaVex.EditCommands
{
    public class SymmetricCrvCommand : Command
    {
        /// <summary>
        /// RegisterLocalization fills this from the constructor, before any prompt calls STR with
        /// the same English keys.
        /// </summary>
        private readonly ZensaVan.Localization.Localizer L = ZensaVan.Localization.Localizer.Create();

        /// <summary>
        /// Registers each prompt under its English text as the key, so the keys must match the STR
        /// calls in RunCommand exactly.
        /// </summary>
        void RegisterLocalization()
        {
            L.RegSTR("Select curves to make symmetric", new[]{("en-US","Select curves to make symmetric"),("ko-KR","대칭으로 만들 커브들을 선택하세요."),("ja-JP","対称にするカーブを選択"),("zh-CN","选择要对称化的曲线"),("zh-TW","選取要對稱化的曲線"),("fr-FR","Sélectionnez les courbes à rendre symétriques"),("de-DE","Kurven zum Symmetrisieren wählen"),("it-IT","Selezionare le curve da rendere simmetriche"),("es-ES","Seleccione las curvas a hacer simétricas"),("cs-CZ","Vyberte křivky k zesymetričtění"),("pl-PL","Wybierz krzywe do uzyskania symetrii"),("pt-PT","Selecione as curvas a tornar simétricas"),("pt-BR","Selecione as curvas a tornar simétricas"),("ru-RU","Выберите кривые для симметрирования")});
            L.RegSTR("Start of symmetry plane", new[]{("en-US","Start of symmetry plane"),("ko-KR","대칭 평면의 시작점"),("ja-JP","対称平面の始点"),("zh-CN","对称平面起点"),("zh-TW","對稱平面起點"),("fr-FR","Début du plan de symétrie"),("de-DE","Anfang der Symmetrieebene"),("it-IT","Inizio del piano di simmetria"),("es-ES","Inicio del plano de simetría"),("cs-CZ","Začátek roviny symetrie"),("pl-PL","Początek płaszczyzny symetrii"),("pt-PT","Início do plano de simetria"),("pt-BR","Início do plano de simetria"),("ru-RU","Начало плоскости симметрии")});
            L.RegSTR("End of symmetry plane", new[]{("en-US","End of symmetry plane"),("ko-KR","대칭 평면의 끝점"),("ja-JP","対称平面の終点"),("zh-CN","对称平面终点"),("zh-TW","對稱平面終點"),("fr-FR","Fin du plan de symétrie"),("de-DE","Ende der Symmetrieebene"),("it-IT","Fine del piano di simmetria"),("es-ES","Fin del plano de simetría"),("cs-CZ","Konec roviny symetrie"),("pl-PL","Koniec płaszczyzny symetrii"),("pt-PT","Fim do plano de simetria"),("pt-BR","Fim do plano de simetria"),("ru-RU","Конец плоскости симметрии")});
            L.RegSTR("Select side to mirror(to keep)", new[]{("en-US","Select side to mirror(to keep)"),("ko-KR","기준(제어점 유지할) 방향을 선택하세요"),("ja-JP","ミラーする側(保持する側)を選択"),("zh-CN","选择镜像侧(保留侧)"),("zh-TW","選取鏡射側(保留側)"),("fr-FR","Sélectionnez le côté à mettre en miroir (à conserver)"),("de-DE","Zu spiegelnde Seite (die beibehalten wird) wählen"),("it-IT","Selezionare il lato da specchiare (da mantenere)"),("es-ES","Seleccione el lado a reflejar (a conservar)"),("cs-CZ","Vyberte stranu k zrcadlení (k zachování)"),("pl-PL","Wybierz stronę do odbicia (do zachowania)"),("pt-PT","Selecione o lado a espelhar (a manter)"),("pt-BR","Selecione o lado a espelhar (a manter)"),("ru-RU","Выберите сторону для отражения (сохраняемую)")});
        }

        /// <summary>
        /// Holds the most recently constructed instance, assigned in the constructor.
        /// </summary>
        public static SymmetricCrvCommand Instance { get; private set; }

        public SymmetricCrvCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public override string EnglishName => "SymmetricCrv";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Stops before any prompt if validation fails, and leaves the document untouched.
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // 1. Select curves
            var go_curves = new GetObject();
            go_curves.SetCommandPrompt(L.STR("Select curves to make symmetric"));
            go_curves.GeometryFilter = ObjectType.Curve;
            // Requires at least one curve, with no upper limit on the count.
            go_curves.GetMultiple(1, 0);
            if (go_curves.CommandResult() != Result.Success)
                return go_curves.CommandResult();

            // 2. Pick symmetry plane
            var gp = new GetPoint();
            gp.SetCommandPrompt(L.STR("Start of symmetry plane"));
            if (gp.Get() != GetResult.Point)
                return Result.Cancel;
            var start_mirror = gp.Point();

            gp.SetCommandPrompt(L.STR("End of symmetry plane"));
            // The rubber-band line previews the plane's trace from the first point.
            gp.SetBasePoint(start_mirror, true);
            gp.DrawLineFromPoint(start_mirror, true);
            if (gp.Get() != GetResult.Point)
                return Result.Cancel;
            var end_mirror = gp.Point();

            // A temporary red line shows the plane while the side is picked. It is deleted on both
            // the cancel and the success path, so it never stays in the document.
            var plane_guid = doc.Objects.AddLine(start_mirror, end_mirror);
            var plane_obj = doc.Objects.FindId(plane_guid);
            if (plane_obj != null)
            {
                plane_obj.Attributes.ObjectColor = System.Drawing.Color.Red;
                plane_obj.Attributes.ColorSource = ObjectColorSource.ColorFromObject;
                plane_obj.CommitChanges();
            }
            doc.Views.Redraw();

            // Pick the side of the symmetry plane to keep
            var mid_point = (start_mirror + end_mirror) / 2.0;
            gp.SetCommandPrompt(L.STR("Select side to mirror(to keep)"));
            gp.SetBasePoint(mid_point, false);
            if (gp.Get() != GetResult.Point)
            {
                doc.Objects.Delete(plane_guid, true);
                return Result.Cancel;
            }
            var direction_to_mirror = gp.Point();
            doc.Objects.Delete(plane_guid, true);

            // Build symmetry plane aligned with construction plane
            var construction_plane = doc.Views.ActiveView.MainViewport.ConstructionPlane();
            // The plane contains the picked line and the construction plane's Z direction, so it
            // stands upright on the construction plane. If the two picked points coincide or line
            // up with that Z direction, the plane is invalid and the command fails.
            var reference_point = start_mirror + construction_plane.ZAxis * 10.0;
            var mirror_plane = new Rhino.Geometry.Plane(start_mirror, reference_point, end_mirror);

            if (!mirror_plane.IsValid)
                return Result.Failure;

            // After this transform a point's Z equals its signed distance from the mirror plane.
            // Its sign is compared with crossed throughout the command to test whether a point
            // lies on the kept side.
            var rhino_to_world = Rhino.Geometry.Transform.PlaneToPlane(mirror_plane, Rhino.Geometry.Plane.WorldXY);
            var mirror_matrix  = Rhino.Geometry.Transform.Mirror(mirror_plane);
            var planar_matrix  = Rhino.Geometry.Transform.PlanarProjection(mirror_plane);

            var dir_after = direction_to_mirror;
            dir_after.Transform(rhino_to_world);
            // A positive product with crossed means the same side as the picked point. A product
            // of zero, for a point on the plane, counts as neither side.
            double crossed = dir_after.Z;

            // Redraw stays off while curves are replaced and is turned back on after the loop.
            doc.Views.RedrawEnabled = false;

            foreach (var obj_ref in go_curves.Objects())
            {
                var curve = obj_ref.Curve();
                if (curve == null)
                    continue;
                var nc = curve.ToNurbsCurve();
                if (nc == null)
                    continue;

                bool closed   = nc.IsClosed;
                bool periodic = nc.IsPeriodic;
                int  deg      = nc.Degree;
                NurbsCurve newCurve;
                bool reversed = false;

                // A closed curve is reduced to its distinct control points, and the seam is moved
                // so that the result is symmetric about the plane.
                if (closed)
                {
                    var ctrl = nc.ControlPolygon();
                    var pts  = new List<Point3d>();
                    if (!periodic && ctrl != null && ctrl.Count > 0)
                    {
                        int ctrlCount = ctrl.Count;
                        // Drops the last control point when it repeats the first, so each point
                        // appears once in the cycle.
                        int edgeCount = ctrl[0].DistanceTo(ctrl[ctrlCount-1]) < 1e-12 ? ctrlCount-1 : ctrlCount;
                        for (int i = 0; i < edgeCount; i++) pts.Add(ctrl[i]);
                    }
                    else if (periodic)
                    {
                        // A periodic curve repeats its first deg control points at the end, so
                        // only Count - deg of them are distinct.
                        for (int i = 0; i < nc.Points.Count - deg; i++)
                            pts.Add(nc.Points[i].Location);
                    }
                    else
                    {
                        for (int i = 0; i < nc.Points.Count - 1; i++)
                            pts.Add(nc.Points[i].Location);
                    }
                    int N = pts.Count;

                    // Finds the control point nearest the plane. It anchors the seam, and best
                    // keeps its distance.
                    int shell_idx = 0;
                    double best   = double.MaxValue;
                    for (int i = 0; i < N; i++)
                    {
                        double d = pts[i].DistanceTo(mirror_plane.ClosestPoint(pts[i]));
                        if (d < best) { best = d; shell_idx = i; }
                    }

                    // With an even count, either two opposite points lie on the plane or no point
                    // does. The two cases are told apart by how close the nearest point is,
                    // relative to the curve's spread across the plane.
                    if (N % 2 == 0)
                    {
                        double critDist = best;
                        double zMin_c = double.MaxValue, zMax_c = double.MinValue;
                        for (int i = 0; i < N; i++)
                        {
                            var pt = pts[i]; pt.Transform(rhino_to_world);
                            if (pt.Z < zMin_c) zMin_c = pt.Z;
                            if (pt.Z > zMax_c) zMax_c = pt.Z;
                        }
                        double zRange = zMax_c - zMin_c;

                        var pts_symm = new List<Point3d>();
                        var extStd   = new List<Point3d>();

                        // The nearest point is within a tenth of the Z range, so it and the point
                        // halfway round the cycle are projected onto the plane.
                        if (critDist < zRange / 10.0)
                        {
                            for (int i = 0; i < N; i++)
                                pts_symm.Add(pts[(shell_idx + i) % N]);

                            var second = pts_symm[1]; second.Transform(rhino_to_world);
                            // If the next point lies on the far side, the cycle's direction is
                            // reversed while the same point stays first. For example, [a,b,c,d]
                            // becomes [d,c,b,a] and then [a,d,c,b].
                            if (second.Z * crossed < 0.0)
                            {
                                pts_symm.Reverse();
                                var last = pts_symm[pts_symm.Count - 1];
                                pts_symm.RemoveAt(pts_symm.Count - 1);
                                pts_symm.Insert(0, last);
                            }

                            for (int i = 0; i < N; i++)
                            {
                                // Example with N=6: indices 0 and 3 are projected onto the plane,
                                // 1 and 2 are kept, 4 mirrors 2 and 5 mirrors 1.
                                if (i == 0 || i == N / 2)
                                {
                                    var pt = pts_symm[i]; pt.Transform(planar_matrix);
                                    extStd.Add(pt);
                                }
                                else if (i > N / 2)
                                {
                                    var pt = pts_symm[N - i]; pt.Transform(mirror_matrix);
                                    extStd.Add(pt);
                                }
                                else
                                    extStd.Add(pts_symm[i]);
                            }
                        }
                        else
                        {
                            // No point is close to the plane, so the cycle starts at the first
                            // point on the kept side. It starts at index 0 if none is on that
                            // side.
                            int startIdx = 0;
                            for (int i = 0; i < N; i++)
                            {
                                var pt = pts[i]; pt.Transform(rhino_to_world);
                                if (pt.Z * crossed > 0.0) { startIdx = i; break; }
                            }

                            for (int i = 0; i < N; i++)
                                pts_symm.Add(pts[(startIdx + i) % N]);

                            var second = pts_symm[1]; second.Transform(rhino_to_world);
                            if (second.Z * crossed < 0.0)
                            {
                                pts_symm.Reverse();
                                var last = pts_symm[pts_symm.Count - 1];
                                pts_symm.RemoveAt(pts_symm.Count - 1);
                                pts_symm.Insert(0, last);
                            }

                            for (int i = 0; i < N; i++)
                            {
                                // Example with N=4: indices 0 and 1 are kept, 2 mirrors 1 and 3
                                // mirrors 0. The plane crosses between a mirrored pair, not
                                // through a point.
                                if (i >= N / 2)
                                {
                                    var pt = pts_symm[N - i - 1]; pt.Transform(mirror_matrix);
                                    extStd.Add(pt);
                                }
                                else
                                    extStd.Add(pts_symm[i]);
                            }
                        }

                        // Repeats the first point at the end, which BuildSymmetricClosedCurve
                        // expects for closure.
                        extStd.Add(extStd[0]);
                        newCurve = BuildSymmetricClosedCurve(extStd, deg, periodic);
                    }
                    else
                    {
                        // With an odd count, a single point lies on the plane, so the nearest
                        // point is snapped onto it.
                        pts[shell_idx] = mirror_plane.ClosestPoint(pts[shell_idx]);

                        var pts_symm = new List<Point3d>();
                        for (int i = 0; i < N; i++)
                            pts_symm.Add(pts[(shell_idx + i) % N]);

                        var second = pts_symm[1]; second.Transform(rhino_to_world);
                        if (second.Z * crossed < 0.0)
                        {
                            pts_symm.Reverse();
                            var last = pts_symm[pts_symm.Count - 1];
                            pts_symm.RemoveAt(pts_symm.Count - 1);
                            pts_symm.Insert(0, last);
                            // Remembers the reversal so the new curve is turned back to the
                            // original direction before it replaces the old one.
                            reversed = true;
                        }

                        var extStd = new List<Point3d>();
                        for (int i = 0; i < N; i++)
                        {
                            // Example with N=5: indices 0, 1 and 2 are kept, 3 mirrors 2 and 4
                            // mirrors 1.
                            if (i > N / 2)
                            {
                                var pt = pts_symm[N - i]; pt.Transform(mirror_matrix);
                                extStd.Add(pt);
                            }
                            else
                                extStd.Add(pts_symm[i]);
                        }
                        extStd.Add(extStd[0]);
                        newCurve = BuildSymmetricClosedCurve(extStd, deg, periodic);
                    }

                    if (newCurve != null)
                    {
                        if (reversed) newCurve.Reverse();
                        // Replaces the geometry in place, so the object keeps its id. Curves that
                        // fail to rebuild are left unchanged.
                        doc.Objects.Replace(obj_ref.ObjectId, newCurve);
                    }
                }
                else
                {
                    // Reverses the open curve if needed so that its start lies on the kept side.
                    // The first half of the control points then comes from that side.
                    var ep = nc.PointAtStart; ep.Transform(rhino_to_world);
                    bool epReversed = (ep.Z * crossed < 0.0);
                    if (epReversed)
                        nc.Reverse();

                    var cp_pts = new List<Point3d>();
                    for (int i = 0; i < nc.Points.Count; i++)
                        cp_pts.Add(nc.Points[i].Location);

                    int N    = cp_pts.Count;
                    // Keeps the first N/2 points. For an odd N, the middle point is added
                    // projected onto the plane.
                    var half = cp_pts.GetRange(0, N / 2);

                    var extended = new List<Point3d>(half);
                    if (N % 2 != 0)
                        extended.Add(mirror_plane.ClosestPoint(cp_pts[N / 2]));

                    for (int i = 0; i < half.Count; i++)
                    {
                        // Mirrors the kept half in reverse order. Example with N=5: 0, 1, proj(2),
                        // mirror(1), mirror(0). With N=4: 0, 1, mirror(1), mirror(0).
                        var pt = half[N / 2 - i - 1]; pt.Transform(mirror_matrix);
                        extended.Add(pt);
                    }

                    var ncNew = Curve.CreateControlPointCurve(extended, deg)?.ToNurbsCurve();
                    if (ncNew != null)
                    {
                        // Restores the original curve direction after rebuilding.
                        if (epReversed) ncNew.Reverse();
                        doc.Objects.Replace(obj_ref.ObjectId, ncNew);
                    }
                }
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            return Result.Success;
        }

        /// <summary>
        /// Expects the list's last point to equal its first. A periodic request is passed straight
        /// to CreateControlPointCurve.
        /// </summary>
        internal static NurbsCurve BuildSymmetricClosedCurve(List<Point3d> pts_symm, int degree, bool periodic)
        {
            if (periodic)
                return Curve.CreateControlPointCurve(pts_symm, degree)?.ToNurbsCurve();

            var pts_closed    = new List<Point3d>(pts_symm);
            // Offsets the copy's last point by (1,1,1) so the points passed in have distinct ends.
            // After building, the last control point is moved back onto the first to close the
            // curve.
            pts_closed[pts_closed.Count - 1] += new Vector3d(1, 1, 1);
            var nc = Curve.CreateControlPointCurve(pts_closed, degree)?.ToNurbsCurve();
            if (nc == null) return null;
            nc.Points.SetPoint(nc.Points.Count - 1, pts_symm[0]);
            return nc;
        }

        /// <summary>
        /// Returns the control point locations in index order, with weights dropped.
        /// </summary>
        internal static List<Point3d> PtsFromCurve(NurbsCurve nc)
        {
            var pts = new List<Point3d>();
            for (int i = 0; i < nc.Points.Count; i++)
                pts.Add(nc.Points[i].Location);
            return pts;
        }
    }
}
