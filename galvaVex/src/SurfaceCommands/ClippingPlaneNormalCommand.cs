/*
 * Places a square clipping plane that stands upright on a picked surface point, sizes it from a
 * second picked point, and then spins it about the surface normal as the mouse moves. RunCommand
 * asks in a fixed order: a surface or face, a point held on it, then a reference point.
 * RadiusGetter previews the reference point's distance as a sphere, and that distance sets the
 * plane's size. The clipping plane is added before the last prompt, so TurnGetter rotates the real
 * document object on each mouse move, and the command deletes the object if that prompt is
 * cancelled.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Drawing;

namespace galvaVex.SurfaceCommands
{
	public class ClippingPlaneNormalCommand : Command
	{
		public ClippingPlaneNormalCommand()
		{
			Instance = this;
			RegisterLocalization();
		}

		/// <summary>
		/// L.STR lookups in RunCommand only find text under the same key strings that
		/// RegisterLocalization registers in the constructor.
		/// </summary>
		private readonly ZensaVan.Localization.Localizer L = ZensaVan.Localization.Localizer.Create();

		private void RegisterLocalization()
		{
			L.RegSTR("Select a surface", new (string, string)[] {
				("en-US", "Select a surface(face)"),
				("ko-KR", "서피스(페이스)를 선택하세요"),
				("ja-JP", "サーフェス(面)を選択"),
				("zh-CN", "选取曲面(面)"),
				("zh-TW", "選取曲面(面)"),
				("fr-FR", "Sélectionnez une surface (face)"),
				("de-DE", "Fläche wählen"),
				("it-IT", "Selezionare una superficie (faccia)"),
				("es-ES", "Seleccione una superficie (cara)"),
				("cs-CZ", "Vyberte plochu (stěnu)"),
				("pl-PL", "Wybierz powierzchnię (ścianę)"),
				("pt-PT", "Selecione uma superfície (face)"),
				("pt-BR", "Selecione uma superfície (face)"),
				("ru-RU", "Выберите поверхность (грань)")
			});

			L.RegSTR("Point on surface", new (string, string)[] {
				("en-US", "Select a point on surface"),
				("ko-KR", "서피스 위에서 한 점을 선택하세요"),
				("ja-JP", "サーフェス上の点を選択"),
				("zh-CN", "选取曲面上的点"),
				("zh-TW", "選取曲面上的點"),
				("fr-FR", "Sélectionnez un point sur la surface"),
				("de-DE", "Punkt auf der Fläche wählen"),
				("it-IT", "Selezionare un punto sulla superficie"),
				("es-ES", "Seleccione un punto en la superficie"),
				("cs-CZ", "Vyberte bod na ploše"),
				("pl-PL", "Wybierz punkt na powierzchni"),
				("pt-PT", "Selecione um ponto na superfície"),
				("pt-BR", "Selecione um ponto na superfície"),
				("ru-RU", "Выберите точку на поверхности")
			});

			L.RegSTR("Reference point", new (string, string)[] {
				("en-US", "Select a reference point"),
				("ko-KR", "참조점을 선택하세요"),
				("ja-JP", "基準点を選択"),
				("zh-CN", "选取参考点"),
				("zh-TW", "選取參考點"),
				("fr-FR", "Sélectionnez un point de référence"),
				("de-DE", "Referenzpunkt wählen"),
				("it-IT", "Selezionare un punto di riferimento"),
				("es-ES", "Seleccione un punto de referencia"),
				("cs-CZ", "Vyberte referenční bod"),
				("pl-PL", "Wybierz punkt odniesienia"),
				("pt-PT", "Selecione um ponto de referência"),
				("pt-BR", "Selecione um ponto de referência"),
				("ru-RU", "Выберите опорную точку")
			});

			L.RegSTR("Turn to", new (string, string)[] {
				("en-US", "Turn the clipping plane to"),
				("ko-KR", "클리핑 평면을 돌릴 자리"),
				("ja-JP", "クリッピングプレーンを向ける先"),
				("zh-CN", "将剪切平面转向"),
				("zh-TW", "將剪切平面轉向"),
				("fr-FR", "Orienter le plan de coupe vers"),
				("de-DE", "Schnittebene drehen zu"),
				("it-IT", "Ruota il piano di sezione verso"),
				("es-ES", "Girar el plano de recorte hacia"),
				("cs-CZ", "Natočit ořezovou rovinu k"),
				("pl-PL", "Obróć płaszczyznę przycinającą do"),
				("pt-PT", "Rodar o plano de corte para"),
				("pt-BR", "Rodar o plano de corte para"),
				("ru-RU", "Повернуть секущую плоскость к")
			});
		}

		public static ClippingPlaneNormalCommand Instance { get; private set; }

		public override string EnglishName => "ClippingPlaneNormal";

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			if(!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

			GetObject v_get = new GetObject();
			v_get.SetCommandPrompt(L.STR("Select a surface"));
			v_get.GeometryFilter = ObjectType.Surface;
			// Sub-object selection lets a single face of a polysurface be picked on its own.
			v_get.SubObjectSelect = true;
			v_get.Get();
			if(v_get.CommandResult() != Result.Success) return v_get.CommandResult();

			Surface srf = v_get.Object(0).Surface();
			if(srf is null) return Result.Failure;

			GetPoint v_point = new GetPoint();
			v_point.SetCommandPrompt(L.STR("Point on surface"));
			// The constraint keeps the anchor on the picked surface, so its closest surface point
			// below is essentially itself.
			v_point.Constrain(srf, false);
			if(v_point.Get() != GetResult.Point) return Result.Cancel;

			Point3d v_anchor = v_point.Point();

			RadiusGetter v_radius = new RadiusGetter(v_anchor);
			v_radius.SetCommandPrompt(L.STR("Reference point"));
			v_radius.SetBasePoint(v_anchor, false);
			v_radius.DrawLineFromPoint(v_anchor, true);
			if(v_radius.Get() != GetResult.Point) return Result.Cancel;

			Point3d v_reference = v_radius.Point();

			// The u,v parameters of the anchor are needed for FrameAt, whose Z axis is the surface
			// normal there.
			if(!srf.ClosestPoint(v_anchor, out double f_u, out double f_v)) return Result.Failure;
			if(!srf.FrameAt(f_u, f_v, out Plane v_frame)) return Result.Failure;

			// The X axis runs along the surface normal and the Y axis along the frame's Y, so the
			// new plane's own normal is Z×Y, the frame's −X. The clipping plane therefore contains
			// the normal and stands perpendicular to the surface.
			Plane v_plane = new Plane(v_frame.Origin, v_frame.Origin + v_frame.ZAxis, v_frame.Origin + v_frame.YAxis);
			if(!v_plane.IsValid) return Result.Failure;

			// An anchor-to-reference distance of 5 gives a 10×10 plane; a reference on the anchor
			// gives zero, and the command ends with Nothing before anything is added.
			double f_size = v_anchor.DistanceTo(v_reference) * 2.0;
			if(f_size <= RhinoMath.ZeroTolerance) return Result.Nothing;

			Plane v_corner = v_plane;
			// The origin moves half the size back along both plane axes, so a 10-unit plane starts
			// at (−5, −5) in plane coordinates.
			v_corner.Origin = v_plane.PointAt(-f_size / 2.0, -f_size / 2.0);

			RhinoView v_view = doc.Views.ActiveView;
			RhinoViewport v_viewport = (v_view == null) ? null : v_view.ActiveViewport;
			if(v_viewport is null) return Result.Failure;

			// Passing the active viewport's id ties the clipping to that viewport.
			Guid v_clip = doc.Objects.AddClippingPlane(v_corner, f_size, f_size, v_viewport.Id);
			if(v_clip == Guid.Empty) return Result.Failure;
			doc.Views.Redraw();

			Vector3d v_axis = v_frame.ZAxis;
			// A zero-length normal cannot be a rotation axis. The plane is then left unturned, and
			// the command still reports success.
			if(!v_axis.Unitize()) return Result.Success;

			TurnGetter v_turn = new TurnGetter(doc, v_clip, v_frame.Origin, v_axis, v_reference);
			v_turn.SetCommandPrompt(L.STR("Turn to"));
			v_turn.SetBasePoint(v_frame.Origin, false);
			v_turn.DrawLineFromPoint(v_frame.Origin, true);
			// Mouse moves have already rotated the stored object, so cancelling must delete it to
			// leave no plane behind.
			if(v_turn.Get() != GetResult.Point)
			{
				doc.Objects.Delete(v_clip, true);
				doc.Views.Redraw();
				return Result.Cancel;
			}
			// The final pick sets an absolute angle; TurnTo rotates only by the part not already
			// applied during mouse moves.
			v_turn.TurnTo(v_turn.AngleTo(v_turn.Point()));
			doc.Views.Redraw();

			return Result.Success;
		}

		/// <summary>
		/// Previews a sphere whose radius is the anchor-to-cursor distance, which becomes half the
		/// side of the clipping plane.
		/// </summary>
		private class RadiusGetter : GetPoint
		{
			private readonly Point3d _at;

			public RadiusGetter(Point3d at)
			{
				_at = at;
			}

			protected override void OnDynamicDraw(GetPointDrawEventArgs e)
			{
				base.OnDynamicDraw(e);

				double f_radius = _at.DistanceTo(e.CurrentPoint);
				if(f_radius <= RhinoMath.ZeroTolerance) return;

				e.Display.DrawSphere(new Sphere(_at, f_radius), Color.Black, 1);
			}
		}

		/// <summary>
		/// _applied is the total rotation in radians already given to the document object, measured
		/// from its placed orientation.
		/// </summary>
		private class TurnGetter : GetPoint
		{
			private readonly RhinoDoc _doc;
			private readonly Guid _id;
			private readonly Point3d _pivot;
			private readonly Vector3d _axis;
			private readonly Point3d _from;
			private double _applied;

			public TurnGetter(RhinoDoc doc, Guid id, Point3d pivot, Vector3d axis, Point3d from)
			{
				_doc = doc;
				_id = id;
				_pivot = pivot;
				_axis = axis;
				_from = from;
			}

			public double Applied => _applied;

			/// <summary>
			/// Turns the object to an absolute angle by rotating only the difference about the axis
			/// through the pivot: with 0.3 applied and 0.5 wanted, it rotates by 0.2. If the
			/// transform returns an empty id, _applied stays the same, so the next call tries the
			/// whole difference again.
			/// </summary>
			public void TurnTo(double f_angle)
			{
				double f_delta = f_angle - _applied;
				if(Math.Abs(f_delta) <= RhinoMath.ZeroTolerance) return;

				Transform v_xform = Transform.Rotation(f_delta, _axis, _pivot);
				if(_doc.Objects.Transform(_id, v_xform, true) == Guid.Empty) return;

				_applied = f_angle;
			}

			/// <summary>
			/// Returns the signed angle about the axis from the reference direction to the cursor
			/// direction, both taken from the pivot and flattened. VectorAngle gives only 0 to π,
			/// so the sign comes from the cross product's side of the axis. With axis +Z and the
			/// reference along +X, a cursor along +Y gives +π/2 and one along −Y gives −π/2. A
			/// point on the axis gives 0, which turns the plane back to where it was placed.
			/// </summary>
			public double AngleTo(Point3d to)
			{
				Vector3d v_from = Flatten(_from - _pivot);
				Vector3d v_to = Flatten(to - _pivot);
				if(!v_from.Unitize() || !v_to.Unitize()) return 0.0;

				double f_angle = Vector3d.VectorAngle(v_from, v_to);
				if((Vector3d.CrossProduct(v_from, v_to) * _axis) < 0.0) f_angle = -f_angle;

				return f_angle;
			}

			private Vector3d Flatten(Vector3d v)
			{
				// This removes the part along the axis, which is right only because RunCommand
				// unitizes the axis; with axis Z, (1,2,3) becomes (1,2,0).
				return v - (_axis * (v * _axis));
			}

			protected override void OnMouseMove(GetPointMouseEventArgs e)
			{
				base.OnMouseMove(e);
				// Each mouse move rotates the stored clipping plane itself, not a preview copy.
				TurnTo(AngleTo(e.Point));
			}
		}
	}
}
