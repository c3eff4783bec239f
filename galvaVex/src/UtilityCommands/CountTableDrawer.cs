using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace galvaVex.UtilityCommands
{

	/// <summary>
	/// CountBlockCommand - 수량 집계 표를 도면(문서 좌표)에 그린다.
	/// 표는 CPlane 을 기준으로 삼아 X는 오른쪽, 줄은 아래로 내려가며 쓴다.
	/// 표 하나의 선과 글자는 모두 한 그룹으로 묶어 둔다.
	/// </summary>
	internal class CountTableDrawer
	{
		/// <summary>
		/// 기둥 폭 여유 — 가장 긴 글자 폭에 곱하는 배수.
		/// </summary>
		private const double ROOMY = 1.5;

		/// <summary>
		/// 글자를 쓰는 문서.
		/// </summary>
		readonly RhinoDoc _doc;
		/// <summary>
		/// 표가 놓이는 기준 좌표면. CPlane 의 원점·축 방향을 따른다.
		/// </summary>
		readonly Plane _cplane;
		/// <summary>
		/// 글자 모양을 정하는 치수 스타일(현재 스타일). 치수 스케일도 이것을 따른다.
		/// </summary>
		readonly DimensionStyle _style;
		/// <summary>
		/// 본문 글꼴.
		/// </summary>
		readonly Font _plain;
		/// <summary>
		/// 굵은 글꼴(분류명).
		/// </summary>
		readonly Font _bold;
		/// <summary>
		/// 글자 키 높이.
		/// </summary>
		readonly double _height;
		/// <summary>
		/// 줄간격(행간까지 포함) = (글자 키 + 행간) ×치수 스케일. 치수 스케일은 치수 스타일을 따른다.
		/// </summary>
		readonly double _line;
		/// <summary>
		/// 치수 스케일 — 줄간격과 기둥 폭을 이 계수로 늘린다.
		/// </summary>
		readonly double _scale;

		/// <summary>
		/// 지금까지 내려간 y. 0 에서 시작해 표를 그릴수록 음수로 내려간다.
		/// </summary>
		double _down;

		/// <summary>
		/// 표 글자 도구 한 벌을 차린다.
		/// </summary>
		public CountTableDrawer(RhinoDoc doc, string s_font, double f_height, double f_space)
		{
			// Table layout runs on the CPlane: x grows to the right, _down starts at 0 and only
			// decreases as tables stack downward.
			_doc = doc;

			var view = doc.Views.ActiveView;
			// Without an active view the table falls back to World XY, so drawing still works from
			// scripts with no viewport.
			_cplane = view != null ? view.ActiveViewport.ConstructionPlane() : Plane.WorldXY;

			// 표의 글자 모양은 현재 치수 스타일을 따른다 — 스타일 자체는 고치지 않는다
			_style = doc.DimStyles.Current;

			// 본문·굵은 글꼴은 같은 글꼴 이름에서 굵기만 달리 만든다
			_plain = Font.FromQuartetProperties(s_font, false, false);
			_bold = Font.FromQuartetProperties(s_font, true, false);

			// 줄간격은 글자 키와 행간에 치수 스케일을 곱한다
			_height = f_height;
			// With no current style the scale is 1, so row height is simply text height plus
			// spacing; e.g. height 2.5, spacing 1, scale 10 gives a 35 unit row.
			_scale = _style != null ? _style.DimensionScale : 1;
			_line = (f_height + f_space) * _scale;
		}

		/// <summary>
		/// 한 표를 그린다 — 표 이름, 선 두 줄, 열 이름 줄과 자료 줄을 그리고 한 그룹으로 묶는다.
		/// </summary>
		public void Table(string s_title, string[] v_headers, List<string[]> v_rows)
		{
			// 자료칸이 하나도 없으면 표도 없다
			if (v_rows.Count == 0)
				return;

			// 기둥마다 표의 폭 — 같은 기둥의 셀은 폭을 맞춘다
			var v_width = Widths(v_headers, v_rows);
			// Total width is the sum of column widths, so both rules span exactly the cells.
			double f_total = 0;
			foreach (var f_w in v_width) f_total += f_w;

			// 표 전체를 한 그룹으로 묶는다
			int n_group = _doc.Groups.Add();

			// 표 이름은 왼쪽 맞춤·아래 맞춤으로 굵게 쓴다
			Write(n_group, s_title, new Point3d(_line / 2, _down, 0), true, TextHorizontalAlignment.Left, TextVerticalAlignment.Bottom);

			// 행간 절반만큼 내려가 선을 긋기 시작한다
			_down -= _line / 2;

			// 표 윗선
			Rule(n_group, f_total, 0);

			// 열 이름 줄 아래 선
			Rule(n_group, f_total, 1);

			// 첫 줄은 열 이름, 다음 줄부터 자료칸
			Cells(n_group, v_headers, v_width, 1);

			// Row index 1 is the header, so data row i sits at row i + 2 below the first rule.
			for (int n_row = 0; n_row < v_rows.Count; n_row++)
				Cells(n_group, v_rows[n_row], v_width, n_row + 2);

			// 다음 표가 시작할 자리까지 내려간다
			_down -= _line * (v_rows.Count + 4);
		}

		/// <summary>
		/// 기둥마다 쓸 폭 — 가장 긴 글자 폭에 여유 배수와 치수 스케일을 곱한다.
		/// </summary>
		double[] Widths(string[] v_headers, List<string[]> v_rows)
		{
			// Each column starts from its header text, so a column is never narrower than its
			// header even when every cell is shorter.
			var v_pick = new string[v_headers.Length];
			for (int n_i=0;n_i<v_headers.Length;n_i++)
				v_pick[n_i]=v_headers[n_i];
			// Rows shorter than the header list are skipped past their end; longer rows' extra
			// cells get no column and are never written.
			foreach (var v_row in v_rows)
				for (int n_i=0;n_i<v_headers.Length && n_i<v_row.Length;n_i++)
					if((v_row[n_i]??"").Length>v_pick[n_i].Length)
						v_pick[n_i]=v_row[n_i];
			var v_width = new double[v_headers.Length];
			for (int n_i=0;n_i<v_headers.Length;n_i++)
				v_width[n_i] = Measure(v_pick[n_i]) * ROOMY * _scale; // 글자 칸 폭의 1.5배(표 여백)
			return v_width;
		}

		/// <summary>
		/// 글자 칸 하나의 가로 폭 — Rhino 가 실제로 그려 그 bounding box 에서 잰다. 본문 글꼴로 잰다.
		/// </summary>
		double Measure(string s_text)
		{
			// 글자가 없는 칸은 폭이 0
			if (string.IsNullOrEmpty(s_text))
				return 0;

			// The entity is never added to the document; it exists only to measure its bounding
			// box in World XY.
			var tx = TextEntity.Create(s_text, Plane.WorldXY, _style, false, 0, 0);
			if (tx == null)
				return 0;
			// 글자 키는 표의 글자 높이를 쓴다
			tx.TextHeight = _height;
			if (_plain != null)
				tx.Font = _plain;
			var bb = tx.GetBoundingBox(Plane.WorldXY);
			// An invalid box counts as zero width, so that column collapses and its cells share an
			// x position with the next.
			return bb.IsValid ? bb.Max.X - bb.Min.X : 0;
		}

		/// <summary>
		/// 기둥 선 한 줄을 그어 n_group 으로 묶는다.
		/// </summary>
		void Rule(int n_group, double f_wide, int n_row)
		{
			// Rule n_row sits n_row line heights below the current _down; rows 0 and 1 bracket the
			// header row.
			var id = _doc.Objects.AddLine(At(0, _down - (n_row * _line)), At(f_wide, _down - (n_row * _line)));
			if (id == Guid.Empty)
				return;
			_doc.Groups.AddToGroup(n_group, id);
			_doc.Objects.Select(id);
		}

		/// <summary>
		/// 한 줄의 글자 칸 — 기둥마다 글자를 기둥 폭의 가운데에 놓는다. 가로는 한 가운데, 세로는 한 가운데.
		/// </summary>
		void Cells(int n_group, string[] v_cells, double[] v_widths, int n_row)
		{
			// t_at is the running left edge; each cell is centred at left edge plus half its
			// column width, e.g. widths 30 and 40 put centres at 15 and 50.
			double t_at = 0;
			for (int n_i = 0; n_i < v_widths.Length; n_i++)
			{
				// A column with no matching cell still advances t_at, so later cells keep their
				// column.
				if (n_i < v_cells.Length)
					Write(n_group, v_cells[n_i], new Point3d(t_at + (v_widths[n_i] / 2), _down + (_line / 2) - (n_row * _line), 0), false, TextHorizontalAlignment.Center, TextVerticalAlignment.Middle);
				t_at += v_widths[n_i];
			}
		}

		void Write(int n_group,string s_text, Point3d at,bool b_bold,
		           TextHorizontalAlignment across,
		           TextVerticalAlignment down)
		{
			// 비어 있는 칸은 글자를 두지 않는다
			if (string.IsNullOrEmpty(s_text))
				return;
			// Plane is a struct, so changing Origin on the copy leaves _cplane untouched.
			var pln = _cplane;
			// The point is given in CPlane coordinates and turned into world coordinates before
			// becoming the text origin.
			pln.Origin = At(at.X, at.Y);
			var txt = TextEntity.Create(s_text, pln, _style, false, 0, 0);
			if (txt == null)
				return;
			txt.TextHeight = _height; // 글자 키는 표의 글자 높이를 쓴다
			txt.TextHorizontalAlignment = across;
			txt.TextVerticalAlignment = down;
			var font=b_bold?_bold:_plain; // 굵은 글자는 굵은 글꼴(분류명)
			if (font != null)
				txt.Font = font;
			var id = _doc.Objects.AddText(txt);
			if (id == Guid.Empty)
				return;
			_doc.Groups.AddToGroup(n_group, id);
			_doc.Objects.Select(id);
		}

		/// <summary>
		/// CPlane 위 (x, y) 점.
		/// </summary>
		Point3d At(double x, double y)
		{
			// Z is always 0, so every table object lies flat on the CPlane.
			return _cplane.PointAt(x, y, 0);
		}

		/// <summary>
		/// 만들어진 개체를 그룹에 넣고 선택해 둔다 — 개체가 만들어지지 않았으면 넣지 않는다.
		/// </summary>
		void Join(int n_group, Guid id)
		{
			if (id == Guid.Empty)
				return;
			_doc.Groups.AddToGroup(n_group, id);
			_doc.Objects.Select(id);
		}
	}
}
