/*
 * Measures the gap between two picked faces, at least one of them planar, and leaves the result in
 * the model as grouped cyan marks. RunCommand picks the faces in order and makes the planar one
 * the source, using the first when both are planar. It also sizes a cast length from both faces'
 * bounding boxes. Measure takes up to five probe points on the source plane from Probes and casts
 * each along the source normal onto the other face through Cast. For each usable hit it adds a
 * line, two points and a text dot with the rounded distance, all to one new group.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace galvaVex.SurfaceCommands
{
	public class DistanceBetween2FacesCommand : Command
	{
		public DistanceBetween2FacesCommand()
		{
			Instance = this;
			RegisterLocalization();
		}

		private readonly ZensaVan.Localization.Localizer L = ZensaVan.Localization.Localizer.Create();

		private void RegisterLocalization()
		{
			L.RegSTR("Select first face", new (string, string)[] {
				("en-US", "Select 1st face"),
				("ko-KR", "첫번째 평면을 선택하세요."),
				("ja-JP", "1つ目の面を選択"),
				("zh-CN", "选取第一个面"),
				("zh-TW", "選取第一個面"),
				("fr-FR", "Sélectionnez la 1re face"),
				("de-DE", "1. Fläche wählen"),
				("it-IT", "Selezionare la 1ª faccia"),
				("es-ES", "Seleccione la 1.ª cara"),
				("cs-CZ", "Vyberte 1. stěnu"),
				("pl-PL", "Wybierz 1. ścianę"),
				("pt-PT", "Selecione a 1.ª face"),
				("pt-BR", "Selecione a 1.ª face"),
				("ru-RU", "Выберите 1-ю грань")
			});

			L.RegSTR("Select second face", new (string, string)[] {
				("en-US", "Select 2nd face"),
				("ko-KR", "두 번째 평면을 선택하세요."),
				("ja-JP", "2つ目の面を選択"),
				("zh-CN", "选取第二个面"),
				("zh-TW", "選取第二個面"),
				("fr-FR", "Sélectionnez la 2e face"),
				("de-DE", "2. Fläche wählen"),
				("it-IT", "Selezionare la 2ª faccia"),
				("es-ES", "Seleccione la 2.ª cara"),
				("cs-CZ", "Vyberte 2. stěnu"),
				("pl-PL", "Wybierz 2. ścianę"),
				("pt-PT", "Selecione a 2.ª face"),
				("pt-BR", "Selecione a 2.ª face"),
				("ru-RU", "Выберите 2-ю грань")
			});

			L.RegSTR("Not planar", new (string, string)[] {
				("en-US", "Selected 2 surfaces are not planar."),
				("ko-KR", "선택한 두 서피스가 모두 평면이 아닙니다."),
				("ja-JP", "選択した2つのサーフェスはどちらも平面ではありません。"),
				("zh-CN", "所选的两个曲面都不是平面。"),
				("zh-TW", "所選的兩個曲面都不是平面。"),
				("fr-FR", "Les 2 surfaces sélectionnées ne sont pas planes."),
				("de-DE", "Die 2 gewählten Flächen sind nicht eben."),
				("it-IT", "Le 2 superfici selezionate non sono planari."),
				("es-ES", "Las 2 superficies seleccionadas no son planas."),
				("cs-CZ", "Vybrané 2 plochy nejsou rovinné."),
				("pl-PL", "Wybrane 2 powierzchnie nie są płaskie."),
				("pt-PT", "As 2 superfícies selecionadas não são planas."),
				("pt-BR", "As 2 superfícies selecionadas não são planas."),
				("ru-RU", "Обе выбранные поверхности не плоские.")
			});

			L.RegSTR("No intersection", new (string, string)[] {
				("en-US", "No intersection"),
				("ko-KR", "교차가 없습니다."),
				("ja-JP", "交差なし"),
				("zh-CN", "无相交"),
				("zh-TW", "無相交"),
				("fr-FR", "Pas d'intersection"),
				("de-DE", "Kein Schnitt"),
				("it-IT", "Nessuna intersezione"),
				("es-ES", "Sin intersección"),
				("cs-CZ", "Žádný průnik"),
				("pl-PL", "Brak przecięcia"),
				("pt-PT", "Sem interseção"),
				("pt-BR", "Sem interseção"),
				("ru-RU", "Нет пересечения")
			});
		}

		public static DistanceBetween2FacesCommand Instance { get; private set; }

		public override string EnglishName => "DistanceBetween2Faces";

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			if(!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

			Result v_pick = Pick(L.STR("Select first face"), out Surface v_first);
			if(v_pick != Result.Success) return v_pick;

			v_pick = Pick(L.STR("Select second face"), out Surface v_second);
			if(v_pick != Result.Success) return v_pick;

			// Both tests use the model's absolute tolerance, so a surface that is flat within that
			// tolerance counts as planar.
			bool b_firstFlat = v_first.TryGetPlane(out Plane v_firstPlane, doc.ModelAbsoluteTolerance);
			bool b_secondFlat = v_second.TryGetPlane(out Plane v_secondPlane, doc.ModelAbsoluteTolerance);
			if(!b_firstFlat && !b_secondFlat)
			{
				RhinoApp.WriteLine(L.STR("Not planar"));
				return Result.Nothing;
			}

			// The planar one is projected onto the other.
			Surface v_from = b_firstFlat ? v_first : v_second;
			Surface v_onto = b_firstFlat ? v_second : v_first;
			Plane v_plane = b_firstFlat ? v_firstPlane : v_secondPlane;
			// If only the second face is flat, the first becomes the target and b_ontoFlat takes
			// b_firstFlat, which is false; if both are flat, the target also uses the line-plane
			// path in Cast.
			bool b_ontoFlat = b_firstFlat ? b_secondFlat : b_firstFlat;
			Plane v_ontoPlane = b_firstFlat ? v_secondPlane : v_firstPlane;

			double f_far = Reach(v_first, v_second);
			// An invalid combined bounding box makes Reach return 0, which ends the command here.
			if(f_far <= 0.0) return Result.Failure;

			// Redraw stays off while marks are added and comes back on before the count check, so
			// both outcomes leave the views refreshed.
			doc.Views.RedrawEnabled = false;
			int n_marks = Measure(doc, v_from, v_onto, v_plane, b_ontoFlat, v_ontoPlane, f_far);
			doc.Views.RedrawEnabled = true;
			doc.Views.Redraw();

			if(n_marks == 0)
			{
				RhinoApp.WriteLine(L.STR("No intersection"));
				return Result.Nothing;
			}

			return Result.Success;
		}

		private static Result Pick(string s_prompt, out Surface surface)
		{
			surface = null;

			GetObject v_get = new GetObject();
			v_get.SetCommandPrompt(s_prompt);
			v_get.GeometryFilter = ObjectType.Surface;
			v_get.SubObjectSelect = true;
			// Objects selected beforehand are not taken, so each face comes from its own prompt.
			v_get.EnablePreSelect(false, true);
			v_get.Get();
			if(v_get.CommandResult() != Result.Success) return v_get.CommandResult();

			surface = v_get.Object(0).Surface();
			if(surface is null) return Result.Failure;

			return Result.Success;
		}

		// The cast test has to reach across the gap between the two faces.
		private static double Reach(Surface a, Surface b)
		{
			BoundingBox v_box = a.GetBoundingBox(true);
			v_box.Union(b.GetBoundingBox(true));
			if(!v_box.IsValid) return 0.0;

			// A combined box with a diagonal of 50 gives 100, so the curved-target cast line runs
			// 200 units centred on the probe.
			return v_box.Diagonal.Length * 2.0;
		}

		private static int Measure(RhinoDoc doc, Surface from, Surface onto, Plane plane, bool b_ontoFlat, Plane ontoPlane, double f_far)
		{
			double f_tol = doc.ModelAbsoluteTolerance;

			// Match the precision of the model's absolute tolerance.
			int n_digits = ToleranceDigits.Of(doc);

			Vector3d v_normal = plane.ZAxis;
			ObjectAttributes v_attributes = doc.CreateDefaultAttributes();
			v_attributes.ColorSource = ObjectColorSource.ColorFromObject;
			v_attributes.ObjectColor = MARK;

			// A new empty group collects every mark from this run and is removed again if nothing
			// is measured.
			int n_group = doc.Groups.Add();
			int n_marks = 0;

			foreach(Point3d v_probe in Probes(from, plane))
			{
				if(!Cast(v_probe, v_normal, onto, b_ontoFlat, ontoPlane, f_tol, f_far, out Point3d v_hit)) continue;

				double f_distance = v_probe.DistanceTo(v_hit);
				// Hits within tolerance (the faces touch at the probe) are dropped. So are hits
				// beyond ten times the reach, since a flat target is treated as an unbounded plane
				// and a nearly parallel one can be met very far away: with a reach of 100,
				// anything over 1000 is skipped.
				if(f_distance <= f_tol || f_distance > f_far * 10.0) continue;

				Add(doc, n_group, doc.Objects.AddLine(v_probe, v_hit, v_attributes));
				Add(doc, n_group, doc.Objects.AddPoint(v_probe, v_attributes));
				Add(doc, n_group, doc.Objects.AddPoint(v_hit, v_attributes));
				// The label uses n_digits decimals and sits halfway between the probe and its hit.
				Add(doc, n_group, doc.Objects.AddTextDot(Math.Round(f_distance, n_digits).ToString(), (v_probe + v_hit) / 2.0, v_attributes));
				n_marks++;
			}

			if(n_marks == 0) doc.Groups.Delete(n_group);

			return n_marks;
		}

		// Four corners of the planar face's box in its own plane, then the middle of them.
		private static List<Point3d> Probes(Surface surface, Plane plane)
		{
			List<Point3d> v_probes = new List<Point3d>(5);

			// The box is fitted in the face's own plane, so its corners can fall off a trimmed or
			// non-rectangular face; the probes then lie on the plane but not on the face.
			surface.GetBoundingBox(plane, out Box v_box);
			if(!v_box.IsValid) return v_probes;
			Point3d[] v_corners = v_box.GetCorners();
			if(v_corners == null || v_corners.Length < 4) return v_probes;

			// Only the first four corners are used, and projecting them onto the plane removes any
			// thickness the box has along the normal.
			for(int i = 0; i < 4; i++)
				v_probes.Add(plane.ClosestPoint(v_corners[i]));
			// The fifth probe is the average of the first and third corner probes.
			v_probes.Add((v_probes[0] + v_probes[2]) / 2.0);

			return v_probes;
		}

		// Along the normal, both ways from the probe.
		private static bool Cast(Point3d at, Vector3d normal, Surface onto, bool b_ontoFlat, Plane ontoPlane, double tol, double f_far, out Point3d hit)
		{
			hit = Point3d.Unset;
			if(b_ontoFlat)
			{
				// For a flat target the plane meets the infinite line through the probe, so t can
				// be negative and the hit can lie behind the probe. Because the normal is unit
				// length, t is the signed distance: a probe at z=0 with normal +Z and a target at
				// z=−3 gives t=−3. A line parallel to the plane gives no hit.
				if(!Rhino.Geometry.Intersect.Intersection.LinePlane(new Line(at, at + normal), ontoPlane, out double f_t)) return false;
				hit = new Line(at, at + normal).PointAt(f_t);
				return hit.IsValid;
			}
			// A curved target is cut by a finite segment reaching f_far both ways along the
			// normal.
			Rhino.Geometry.Intersect.CurveIntersections v_hits = Rhino.Geometry.Intersect.Intersection.CurveSurface(new LineCurve(at - normal * f_far, at + normal * f_far), onto, tol, tol);
			if(v_hits is null || v_hits.Count == 0) return false;

			double f_best = double.MaxValue;
			foreach(Rhino.Geometry.Intersect.IntersectionEvent v_hit in v_hits)
			{
				// Overlap events are skipped, so a line lying in the target face yields no hit
				// from that event.
				if(!v_hit.IsPoint) continue;

				// The line can pass through the face more than once; the
				// intersection nearest the probe is the one that is kept.
				double f_dist = at.DistanceTo(v_hit.PointA);
				if(f_dist >= f_best) continue;

				f_best = f_dist;
				hit = v_hit.PointA;
			}
			return hit.IsValid;
		}

		private static void Add(RhinoDoc doc, int n_group, Guid id)
		{
			// An object that failed to be added comes back as an empty id and is left out of the
			// group, though Measure still counts the mark.
			if(id == Guid.Empty) return;
			doc.Groups.AddToGroup(n_group, id);
		}

		/// <summary>
		/// Three-argument FromArgb reads as red, green, blue; Measure applies this colour through
		/// ColorFromObject.
		/// </summary>
		private static readonly Color MARK = Color.FromArgb(0, 255, 255);
	}
}
