/*
 * Makes selected single-face surfaces mirror-symmetric about a plane that the user defines by two
 * points and a side pick. RunCommand builds that plane so it contains the picked line and the
 * active construction plane's Z direction, then splits each surface's control net into curves
 * along one parameter direction. For each surface it picks the direction whose curves cross the
 * plane more, and SymmetricCrv rebuilds each of those curves so the picked side is kept and the
 * other side becomes its mirror image. The rebuilt point lists are put back into a grid and given
 * the original knots and degrees, and the new surface replaces the object only if it comes out
 * valid.
 */
using System;
using System.Collections.Generic;
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using ZensaVan.Localization;

namespace galvaVex.EditCommands
{
	public class SymmetricSrfCommand:Command
	{
		/// <summary>
		/// Points at the most recently constructed instance; the constructor sets it and the
		/// private setter is never used here.
		/// </summary>
		static SymmetricSrfCommand _instance;

		public SymmetricSrfCommand()
		{
			// L is a field initializer, so it is created before this constructor body runs and
			// RegisterLocalization can use it.
			_instance = this;
			RegisterLocalization();
		}

		public  static SymmetricSrfCommand Instance
		{
			get => _instance; private set => _instance = value;
		}

		public override string EnglishName => "SymmetricSrf";

		private void RegisterLocalization()
		{
			L.RegSTR("Select surfaces to make symmetric", ("en-US", "Select surfaces to make symmetric"), ("ko-KR", "대칭으로 만들 서피스들을 선택하세요."), ("ja-JP", "対称にするサーフェスを選択"), ("zh-CN", "选择要对称化的曲面"), ("zh-TW", "選取要對稱化的曲面"), ("fr-FR", "Sélectionnez les surfaces à rendre symétriques"), ("de-DE", "Flächen zum Symmetrisieren wählen"), ("it-IT", "Selezionare le superfici da rendere simmetriche"), ("es-ES", "Seleccione las superficies a hacer simétricas"), ("cs-CZ", "Vyberte plochy k zesymetričtění"), ("pl-PL", "Wybierz powierzchnie do uzyskania symetrii"), ("pt-PT", "Selecione as superfícies a tornar simétricas"), ("pt-BR", "Selecione as superfícies a tornar simétricas"), ("ru-RU", "Выберите поверхности для симметрирования"));
			L.RegSTR("Start of symmetry plane", ("en-US", "Start of symmetry plane"), ("ko-KR", "대칭 평면의 시작점"), ("ja-JP", "対称平面の始点"), ("zh-CN", "对称平面起点"), ("zh-TW", "對稱平面起點"), ("fr-FR", "Début du plan de symétrie"), ("de-DE", "Anfang der Symmetrieebene"), ("it-IT", "Inizio del piano di simmetria"), ("es-ES", "Inicio del plano de simetría"), ("cs-CZ", "Začátek roviny symetrie"), ("pl-PL", "Początek płaszczyzny symetrii"), ("pt-PT", "Início do plano de simetria"), ("pt-BR", "Início do plano de simetria"), ("ru-RU", "Начало плоскости симметрии"));
			L.RegSTR("End of symmetry plane", ("en-US", "End of symmetry plane"), ("ko-KR", "대칭 평면의 끝점"), ("ja-JP", "対称平面の終点"), ("zh-CN", "对称平面终点"), ("zh-TW", "對稱平面終點"), ("fr-FR", "Fin du plan de symétrie"), ("de-DE", "Ende der Symmetrieebene"), ("it-IT", "Fine del piano di simmetria"), ("es-ES", "Fin del plano de simetría"), ("cs-CZ", "Konec roviny symetrie"), ("pl-PL", "Koniec płaszczyzny symetrii"), ("pt-PT", "Fim do plano de simetria"), ("pt-BR", "Fim do plano de simetria"), ("ru-RU", "Конец плоскости симметрии"));
			L.RegSTR("Select side to mirror(to keep)", ("en-US", "Select side to mirror(to keep)"), ("ko-KR", "기준(제어점 유지할) 방향을 선택하세요"), ("ja-JP", "ミラーする側(保持する側)を選択"), ("zh-CN", "选择镜像侧(保留侧)"), ("zh-TW", "選取鏡射側(保留側)"), ("fr-FR", "Sélectionnez le côté à mettre en miroir (à conserver)"), ("de-DE", "Zu spiegelnde Seite (die beibehalten wird) wählen"), ("it-IT", "Selezionare il lato da specchiare (da mantenere)"), ("es-ES", "Seleccione el lado a reflejar (a conservar)"), ("cs-CZ", "Vyberte stranu k zrcadlení (k zachování)"), ("pl-PL", "Wybierz stronę do odbicia (do zachowania)"), ("pt-PT", "Selecione o lado a espelhar (a manter)"), ("pt-BR", "Selecione o lado a espelhar (a manter)"), ("ru-RU", "Выберите сторону для отражения (сохраняемую)"));
		}
		private readonly Localizer L = Localizer.Create();


		/// <summary>
		/// Builds a non-rational curve of the given degree through pts and copies at most cvCnt +
		/// degree - 1 knots, the knot count Rhino uses. For example, 5 points at degree 3 take 7
		/// knots. Extra knots are ignored, and if there are too few, the remaining knots keep the
		/// constructor's values.
		/// </summary>
		static NurbsCurve AddNurbsCurve(List<Point3d> pts, double[] knots, int degree)
		{
			int cvCnt = pts.Count;
			int knotCnt = cvCnt + degree - 1;

			NurbsCurve rc = new NurbsCurve(3, false, degree + 1, cvCnt);

			for (int i = 0; i < cvCnt; i++)
			{
				rc.Points.SetPoint(i, pts[i]);
			}
			for (int i = 0; i < knotCnt && i < knots.Length; i++)
			{
				rc.Knots[i] = knots[i];
			}
			return rc;
		}

		/// <summary>
		/// Returns null when pp holds fewer than u * v points or when the result is invalid. The
		/// points are read with v varying fastest, so pp must hold all v points of u index 0, then
		/// all of u index 1, and so on. Every control point gets weight 1.
		/// </summary>
		static NurbsSurface AddNurbsSurface(int u, int v, List<Point3d> pp, double[] ku, double[] kv, int du, int dv)
		{
			if (pp.Count < u * v)
			{
				return null;
			}
			NurbsSurface ns = NurbsSurface.Create(3, false, du + 1, dv + 1, u, v);
			int pos = 0;
			for (int i = 0; i < u; i++)
			{
				for (int j = 0; j < v; j++)
				{
					ns.Points.SetControlPoint(i, j, new ControlPoint(pp[pos++]));
				}
			}
			// Knots are copied only up to the shorter of the two arrays, so knot vectors from a
			// surface with other point counts can still be applied; IsValid then decides whether
			// the result is kept.
			for (int i = 0; i < ns.KnotsU.Count && i < ku.Length; i++)
			{
				ns.KnotsU[i] = ku[i];
			}
			for (int i = 0; i < ns.KnotsV.Count && i < kv.Length; i++)
			{
				ns.KnotsV[i] = kv[i];
			}
			if (!ns.IsValid)
			{
				return null;
			}

			return ns;
		}

		/// <summary>
		/// Keeps only the control point locations and drops the weights.
		/// </summary>
		static List<Point3d> PtsFromCurve(NurbsCurve nc)
		{
			List<Point3d> pts = new List<Point3d>();
			for (int i = 0; i < nc.Points.Count; i++)
			{
				pts.Add(nc.Points[i].Location);
			}

			return pts;
		}

		/// <summary>
		/// Returns one point list per input curve, in the same order, so the caller can rebuild the
		/// grid by index. A failed rebuild gives an empty list rather than being left out. ptside_z
		/// is the side point's Z in the plane frame given by xform, so its sign marks the side to
		/// keep. An open curve is reversed in place when it starts on the other side.
		/// </summary>
		static List<List<Point3d>> SymmetricCrv(List<NurbsCurve> crvs, Plane plane, double ptside_z, Transform xform, Transform xformMirror, Transform xformProject)
		{
			List<List<Point3d>> newCrvs = new List<List<Point3d>>();
			bool isFirst = true;
			int firstIdx = 0;
			foreach (var crv in crvs)
			{
				// Null or zero-length curves, such as a net row collapsed to one point, pass
				// through with their points unchanged.
				if (crv == null || crv.GetLength() <= 0)
				{
					List<Point3d> pts3 = new List<Point3d>();
					if (crv != null)
					{
						for (int i = 0; i < crv.Points.Count; i++)
						{
							pts3.Add(crv.Points[i].Location);
						}
					}
					newCrvs.Add(pts3);
					continue;
				}
				bool isPeriodic = crv.IsPeriodic;
				if (crv.IsClosed)
				{

					Polyline pl = crv.ControlPolygon();
					List<Point3d> pts = new List<Point3d>();
					// Collects each distinct control point once. A closed, non-periodic polygon
					// repeats its first point at the end, so that last point is dropped when it
					// matches within 1e-12. A periodic curve repeats Degree points, so those are
					// left out.
					if (!isPeriodic && pl != null && pl.Count > 0)
					{
						int cnt2 = pl.Count;
						int loopCnt = pl[0].DistanceTo(pl[cnt2 - 1]) < 1e-12 ? cnt2 - 1 : cnt2;
						for (int i = 0; i < loopCnt; i++)
						{
							pts.Add(pl[i]);
						}
					}
					else
					{
						if (isPeriodic)
						{
							int cnt = crv.Points.Count - crv.Degree;
							for (int i = 0; i < cnt; i++)
							{
								pts.Add(crv.Points[i].Location);
							}
						}
						else
						{
							for (int i = 0; i < crv.Points.Count - 1; i++)
							{
								pts.Add(crv.Points[i].Location);
							}
						}
					}

					int cnt3 = pts.Count;
					// The seam index is chosen only from the first closed curve and reused for
					// every later closed curve. This keeps the rotated rows lined up across the
					// surface.
					if (isFirst)
					{
						firstIdx = 0;
						double minDist = double.MaxValue;
						for (int i = 0; i < cnt3; i++)
						{
							double dist = pts[i].DistanceTo(plane.ClosestPoint(pts[i]));
							if (dist < minDist)
							{
								minDist = dist;
								firstIdx = i;
							}
						}
						isFirst = false;
					}
					List<Point3d> newPts = new List<Point3d>();
					if (cnt3 % 2 == 0)
					{
						//make simetric
						double dist = pts[firstIdx].DistanceTo(plane.ClosestPoint(pts[firstIdx]));
						double zmin = double.MaxValue;
						double zmax = double.MinValue;
						for (int i = 0; i < cnt3; i++)
						{
							Point3d pt = pts[i];
							pt.Transform(xform);
							if (pt.Z < zmin)
							{
								zmin = pt.Z;
							}
							if (pt.Z > zmax)
							{
								zmax = pt.Z;
							}
						}
						double height = zmax - zmin;
						List<Point3d> newPts2 = new List<Point3d>();
						// The seam point counts as lying on the plane when its distance is under a
						// tenth of the curve's Z spread in the plane frame.
						if (dist < height / 10)
						{
							for (int i = 0; i < cnt3; i++)
							{
								newPts2.Add(pts[(firstIdx + i) % cnt3]);
							}
							Point3d tmp = newPts2[1];
							tmp.Transform(xform);

							// If the point after the seam lies on the side away from the pick, the
							// order is reversed and the seam is moved back to the front. For
							// example, [a,b,c,d] becomes [d,c,b,a] and then [a,d,c,b], so the seam
							// stays first.
							if (tmp.Z * ptside_z < 0)
							{
								newPts2.Reverse();
								Point3d tmp2 = newPts2[newPts2.Count - 1];
								newPts2.RemoveAt(newPts2.Count - 1);
								newPts2.Insert(0, tmp2);
							}

							// For an even count with the seam on the plane, index 0 and the
							// opposite index cnt3/2 are projected onto the plane, and the later
							// half mirrors the earlier half. With 6 points the result is P0, 1, 2,
							// P3, M2, M1, where P means projected and M means mirrored.
							for (int i = 0; i < cnt3; i++)
							{
								if (i == 0 || i == cnt3 / 2)
								{
									Point3d tmp3 = newPts2[i];
									tmp3.Transform(xformProject);
									newPts.Add(tmp3);
								}
								else if (i > cnt3 / 2)
								{
									Point3d tmp3 = newPts2[cnt3 - i];
									tmp3.Transform(xformMirror);
									newPts.Add(tmp3);
								}
								else
								{
									newPts.Add(newPts2[i]);
								}
							}

						}
						else
						{
							// No point lies on the plane, so the list starts at the first point on
							// the kept side; index 0 is used if none is found. Each rotated list
							// starts at its own point, so rows are not lined up across the surface
							// here.
							int newFirstIdx = 0;
							for (int i = 0; i < cnt3; i++)
							{
								Point3d pt = pts[i];
								pt.Transform(xform);

								if (pt.Z * ptside_z > 0)
								{
									newFirstIdx = i;
									break;
								}
							}
							for (int i = 0; i < cnt3; i++)
							{
								newPts2.Add(pts[(newFirstIdx + i) % cnt3]);
							}

							Point3d tmp2 = newPts2[1];
							tmp2.Transform(xform);
							if (tmp2.Z * ptside_z < 0)
							{
								newPts2.Reverse();
								Point3d tmp22 = newPts2[newPts2.Count - 1];
								newPts2.RemoveAt(newPts2.Count - 1);
								newPts2.Insert(0, tmp22);
							}

							// The first half is kept and the second half mirrors it end to end.
							// With 6 points the result is 0, 1, 2, M2, M1, M0, so no point lies on
							// the plane.
							for (int i = 0; i < cnt3; i++)
							{
								if (i < cnt3 / 2)
								{
									newPts.Add(newPts2[i]);
								}
								else
								{
									Point3d tmp3 = newPts2[cnt3 - (i + 1)];
									tmp3.Transform(xformMirror);
									newPts.Add(tmp3);
								}

							}
						}


						// The first point is appended again to close the polygon before the
						// rebuild helper is called with the original degree and periodic flag.
						newPts.Add(newPts[0]);

						NurbsCurve nCrv = SymmetricCrvCommand.BuildSymmetricClosedCurve(newPts, crv.Degree, isPeriodic);
						if (nCrv != null)
						{
							newCrvs.Add(PtsFromCurve(nCrv));
						}
						else
						{
							newCrvs.Add(new List<Point3d>());//skip
						}
					}
					else
					{
						// With an odd count, the seam point is snapped onto the plane and becomes
						// index 0. With 5 points the result is S, 1, 2, M2, M1, so the seam's two
						// neighbours are mirror images of each other.
						pts[firstIdx] = plane.ClosestPoint(pts[firstIdx]); // adjust the closest point
						List<Point3d> newPts2 = new List<Point3d>();
						for (int i = 0; i < cnt3; i++)
						{
							newPts2.Add(pts[(firstIdx + i) % cnt3]);
						}

						Point3d tmp = newPts2[1];
						tmp.Transform(xform);

						if (tmp.Z * ptside_z < 0)
						{
							newPts2.Reverse();
							Point3d tmp2 = newPts2[newPts2.Count - 1];
							newPts2.RemoveAt(newPts2.Count - 1);
							newPts2.Insert(0, tmp2);
						}

						for (int i = 0; i < cnt3; i++)
						{
							if (i > cnt3 / 2)
							{
								Point3d tmp2 = newPts2[cnt3 - (i)];
								tmp2.Transform(xformMirror);
								newPts.Add(tmp2);
							}
							else
							{
								newPts.Add(newPts2[i]);
							}

						}
						newPts.Add(newPts[0]);

						NurbsCurve nCrv = SymmetricCrvCommand.BuildSymmetricClosedCurve(newPts, crv.Degree, isPeriodic);
						if (nCrv != null)
						{
							newCrvs.Add(PtsFromCurve(nCrv));
						}
						else
						{
							newCrvs.Add(new List<Point3d>());//skip
						}
					}

				}
				else
				{
					// The curve is reversed in place when needed so that its kept half begins the
					// point list.
					Point3d pt = crv.PointAtStart;
					pt.Transform(xform);
					if (pt.Z * ptside_z < 0)
					{
						crv.Reverse();
					}

					List<Point3d> pts = new List<Point3d>();
					for (int i = 0; i < crv.Points.Count; i++)
					{
						pts.Add(crv.Points[i].Location);
					}
					int cnt = pts.Count;
					// The first cnt/2 points are kept, an odd middle point is projected onto the
					// plane, and the kept half is appended mirrored in reverse. With 5 points the
					// result is p0, p1, P(p2), M(p1), M(p0), so the count is unchanged.
					List<Point3d> leftHalf = pts.GetRange(0, cnt / 2);
					List<Point3d> newPts = new List<Point3d>(leftHalf);

					if (cnt % 2 != 0)
					{
						newPts.Add(plane.ClosestPoint(pts[cnt / 2]));
					}

					for (int i = 0; i < leftHalf.Count; i++)
					{
						Point3d pt2 = leftHalf[cnt / 2 - i - 1];
						pt2.Transform(xformMirror);
						newPts.Add(pt2);
					}

					int deg = crv.Degree;
					// A degree above newPts.Count - 1 can make the build return null, and that
					// case is recorded as an empty list.
					Curve tmpCrv = Curve.CreateControlPointCurve(newPts, deg);
					NurbsCurve nCrv = tmpCrv?.ToNurbsCurve();
					if (nCrv != null)
					{
						newCrvs.Add(PtsFromCurve(nCrv));
					}
					else
					{
						newCrvs.Add(new List<Point3d>());//skip
					}

				}

			}
			return newCrvs;
		}

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			if (!LicenseValidator.ValidateOrPromptUser())
			{
				return Result.Cancel;
			}

			GetObject go = new GetObject();
			go.SetCommandPrompt(L.STR("Select surfaces to make symmetric"));
			go.GeometryFilter = ObjectType.Surface;
			// Requires at least one surface and sets no upper limit.
			go.GetMultiple(1, 0);
			if (go.CommandResult() != Result.Success)
			{
				return go.CommandResult();
			}

			GetPoint gp = new GetPoint();
			gp.SetCommandPrompt(L.STR("Start of symmetry plane"));
			if (gp.Get() != GetResult.Point)
			{
				return Result.Cancel;
			}
			Point3d p0 = gp.Point();

			gp.SetCommandPrompt(L.STR("End of symmetry plane"));
			gp.SetBasePoint(p0, true);
			gp.DrawLineFromPoint(p0, true);
			if (gp.Get() != GetResult.Point)
			{
				return Result.Cancel;
			}
			Point3d p1 = gp.Point();

			// A red line is added temporarily so the plane stays visible while the side is picked.
			// It is deleted on both the cancel path and the success path.
			Guid lineGuid = doc.Objects.AddLine(p0, p1);
			RhinoObject ro = doc.Objects.FindId(lineGuid);
			if (ro != null)
			{
				ro.Attributes.ObjectColor = System.Drawing.Color.Red;
				ro.Attributes.ColorSource = ObjectColorSource.ColorFromObject;
				ro.CommitChanges();
			}

			doc.Views.Redraw();

			gp.SetCommandPrompt(L.STR("Select side to mirror(to keep)"));
			gp.SetBasePoint((p0 + p1) / 2.0, false);

			if (gp.Get() != GetResult.Point)
			{
				doc.Objects.Delete(lineGuid, true);
				return Result.Cancel;
			}
			Point3d p2 = gp.Point();

			doc.Objects.Delete(lineGuid, true);

			Plane cPlane = doc.Views.ActiveView.MainViewport.ConstructionPlane();
			// The plane has origin p0, its X axis toward p3 (the construction plane's Z direction)
			// and its Y axis toward p1. It therefore contains the picked line and stands upright
			// on the construction plane. It is invalid when p0 equals p1 or the line runs parallel
			// to that Z direction.
			Point3d p3 = p0 + (cPlane.ZAxis * 10.0);

			Plane plane = new Plane(p0, p3, p1);
			if (!plane.IsValid)
			{
				return Result.Failure;
			}

			// xform maps the plane to WorldXY, so a transformed point's Z is its signed distance
			// from the symmetry plane.
			Transform xform = Transform.PlaneToPlane(plane, Plane.WorldXY);
			Transform xformMirror = Transform.Mirror(plane);
			Transform xformProject = Transform.PlanarProjection(plane);

			Point3d pt2 = p2;
			pt2.Transform(xform);
			double zPt2 = pt2.Z;

			// Redraw stays off while objects are replaced and is turned back on after the loop;
			// every path through the loop reaches that point.
			doc.Views.RedrawEnabled = false;
			double tol = doc.ModelAbsoluteTolerance;
			foreach (ObjRef rObj in go.Objects())
			{
				Surface srf = rObj.Surface();
				// Only a single untrimmed face can be replaced by the rebuilt surface as a whole.
				Brep brep0 = rObj.Brep();
				if (brep0 != null && (brep0.Faces.Count != 1 || !brep0.Faces[0].IsSurface))
				{
					continue;
				}
				if (srf != null)
				{
					NurbsSurface nSrf = srf.ToNurbsSurface();
					int u = nSrf.Points.CountU;
					int v = nSrf.Points.CountV;

					int du = nSrf.Degree(0);
					int dv = nSrf.Degree(1);
					double[] ku = new double[nSrf.KnotsU.Count];
					double[] kv = new double[nSrf.KnotsV.Count];
					for (int i = 0; i < nSrf.KnotsU.Count; i++)
					{
						ku[i] = nSrf.KnotsU[i];
					}
					for (int i = 0; i < nSrf.KnotsV.Count; i++)
					{
						kv[i] = nSrf.KnotsV[i];
					}

					// crvsU has one curve per u index, running along v, so it takes kv and dv.
					// crvsV is the transpose and uses ku and du.
					List<NurbsCurve> crvsU = new List<NurbsCurve>();
					for (int i = 0; i < u; i++)
					{
						List<Point3d> pts = new List<Point3d>();
						for (int j = 0; j < v; j++)
						{
							nSrf.Points.GetPoint(i, j, out Point3d pt);
							pts.Add(pt);
						}

						crvsU.Add(AddNurbsCurve(pts, kv, dv));
					}

					List<NurbsCurve> crvsV = new List<NurbsCurve>();
					for (int i = 0; i < v; i++)
					{
						List<Point3d> pts = new List<Point3d>();
						for (int j = 0; j < u; j++)
						{
							nSrf.Points.GetPoint(j, i, out Point3d pt);
							pts.Add(pt);
						}
						crvsV.Add(AddNurbsCurve(pts, ku, du));
					}



					// A curve is counted when any point intersection with the plane lies more than
					// tol from both of its ends, meaning it crosses the plane in its interior.
					// Each curve counts at most once.
					int targetCurveCnt = 0;
					foreach (NurbsCurve ncrv in crvsV)
					{
						if (ncrv.GetLength() <= 0.0)
						{
							continue;
						}
						CurveIntersections ci = Intersection.CurvePlane(ncrv, plane, tol);
						if (ci == null)
						{
							continue;
						}
						Point3d stPt = ncrv.PointAtStart;
						Point3d ePt = ncrv.PointAtEnd;
						foreach (IntersectionEvent ie in ci)
						{
							if (ie.IsPoint == false)
							{
								continue;
							}
							if (ie.PointA.DistanceTo(stPt) <= tol)
							{
								continue;
							}
							if (ie.PointA.DistanceTo(ePt) <= tol)
							{
								continue;
							}
							targetCurveCnt++;
							break;
						}

					}
					int targetCurveCnt2 = 0;
					foreach (NurbsCurve ncrv2 in crvsU)
					{
						if (ncrv2.GetLength() <= 0.0)
						{
							continue;
						}
						CurveIntersections ci = Intersection.CurvePlane(ncrv2, plane, tol);
						if (ci == null)
						{
							continue;
						}
						Point3d stPt2 = ncrv2.PointAtStart;
						Point3d ePt2 = ncrv2.PointAtEnd;
						foreach (IntersectionEvent ie in ci)
						{
							if (ie.IsPoint == false)
							{
								continue;
							}
							if (ie.PointA.DistanceTo(stPt2) <= tol)
							{
								continue;
							}
							if (ie.PointA.DistanceTo(ePt2) <= tol)
							{
								continue;
							}
							targetCurveCnt2++;
							break;
						}

					}


					bool isInverted = false;
					if (targetCurveCnt > targetCurveCnt2)
					{
						isInverted = true;
					}

					// The direction with more crossing curves is made symmetric. On a tie, or when
					// neither direction crosses, the u-indexed curves are used.
					List<List<Point3d>> ptss = SymmetricCrv(targetCurveCnt > targetCurveCnt2 ? crvsV : crvsU, plane, zPt2, xform, xformMirror, xformProject);

					List<Point3d> pp = new List<Point3d>();

					int u1 = u;
					int v1 = v;
					// In the V case each list runs along u, so the lists are transposed to restore
					// the v-fastest order that AddNurbsSurface expects.
					if (isInverted)
					{
						int ptssCnt = ptss.Count;
						int ptssCnt2 = ptssCnt > 0 ? ptss[0].Count : 0;
						u1 = ptssCnt2;
						v1 = ptssCnt;
						for (int i = 0; i < ptssCnt2; i++)
						{
							for (int j = 0; j < ptssCnt; j++)
							{
								// A list shorter than the first leaves pp with fewer than u1 * v1
								// points, so AddNurbsSurface returns null and that object is not
								// replaced.
								if (i >= ptss[j].Count)
								{
									continue;
								}

								pp.Add(ptss[j][i]);
							}

						}
					}
					else
					{
						// In the U case the lists are already in u order, each running along v, so
						// concatenating them gives the order AddNurbsSurface reads.
						int ptssCnt = ptss.Count;
						int ptssCnt2 = ptssCnt > 0 ? ptss[0].Count : 0;
						u1 = ptssCnt;
						v1 = ptssCnt2;
						foreach (List<Point3d> crv in ptss)
						{
							foreach (Point3d pt in crv)
							{
								pp.Add(pt);
							}
						}
					}



					// The original knot vectors and degrees are reused, so the rebuilt grid has to
					// fit them; otherwise the result is invalid and the object is left as it was.
					NurbsSurface res = AddNurbsSurface(u1, v1, pp, ku, kv, du, dv);

					if (res != null && res.IsValid)
					{
						doc.Objects.Replace(rObj.ObjectId, res);
					}

				}
			}
			doc.Views.RedrawEnabled = true;
			doc.Views.Redraw();

			return Result.Success;
		}
	}
}
