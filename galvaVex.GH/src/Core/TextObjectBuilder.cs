/*
 * Turns multi-line text into Rhino curves, and also surfaces on the outline path, with one Line
 * entry per input line. Build fills in defaults, splits the text at line breaks and hands the rows
 * to one of two builders. BuildOutlines lays each row out as a TextEntity on world XY, offsets it
 * there, and then maps it onto the target plane. BuildSingleStroke creates stroke curves directly
 * on the plane. Both builders stack rows downward by the line height and apply horizontal
 * alignment themselves. Build then moves every row along the plane's Y axis for vertical alignment
 * with Translate.
 */
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;

namespace galvaVex.GH.Core
{
    /// <summary>文字排版核心：把多行文字轉成曲線（與曲面）。
    ///   1. 一般字型：TextEntity.CreateCurves／CreateSurfaces 輸出字形輪廓。
    ///   2. 單線字型：Curve.CreateTextOutlines 逐行輸出。
    /// 回傳每行一筆 Line。</summary>
    public static class TextObjectBuilder
    {
        /// <summary>
        /// Geometry of one text row; Breps is only filled by BuildOutlines, so it stays empty for
        /// single-stroke text.
        /// </summary>
        public class Line
        {
            public List<Curve> Curves = new List<Curve>();
            public List<Brep> Breps = new List<Brep>();
        }

        public enum HAlign { Left = 0, Center = 1, Right = 2 }
        /// <summary>
        /// Top adds no alignment shift; Middle and Bottom raise the whole block by half or all of
        /// its total height.
        /// </summary>
        public enum VAlign { Top = 0, Middle = 1, Bottom = 2 }

        // 字重對照（索引即字重序號）
        private static readonly Font.FontWeight[] WEIGHTS = new Font.FontWeight[]
        {
            Font.FontWeight.Unset, Font.FontWeight.Thin, Font.FontWeight.Ultralight, Font.FontWeight.Light,
            Font.FontWeight.Normal, Font.FontWeight.Medium, Font.FontWeight.Semibold, Font.FontWeight.Bold,
            Font.FontWeight.Ultrabold, Font.FontWeight.Heavy
        };

        /// <summary>
        /// n_weight indexes WEIGHTS, d_space is only used by the outline path and d_tol only by the
        /// single-stroke path.
        /// </summary>
        public static List<Line> Build(string s_text, Plane plane, int n_weight, bool b_italic,
            string s_font, double d_lineHeight, double d_size, double d_space,
            HAlign e_hor, VAlign e_ver, bool b_single, double d_tol)
        {
            // Empty or null text is replaced by a sample word, so a result is always produced.
            if (string.IsNullOrEmpty(s_text)) s_text = "Rhino";
            if (d_size <= 0.0) d_size = 2.0;                            // 防止字高 <= 0
            if (d_lineHeight <= 0.0) d_lineHeight = d_size * 1.5;       // 未給行高：字高 × 1.5
            if (string.IsNullOrEmpty(s_font))
                s_font = b_single ? "SLF-RHN Architect" : "Arial";
            if (!plane.IsValid) plane = Plane.WorldXY;

            // CRLF comes first in the separator list, so a Windows break counts as one break.
            // StringSplitOptions.None keeps blank lines so each keeps its row slot.
            string[] v_texts = s_text.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            if (v_texts.Length == 0) v_texts = new string[] { s_text };

            List<Line> v_lines = b_single
                ? BuildSingleStroke(v_texts, plane, b_italic, s_font, d_lineHeight, d_size, e_hor, d_tol)
                : BuildOutlines(v_texts, plane, n_weight, b_italic, s_font, d_lineHeight, d_size, d_space, e_hor, e_ver);

            // 垂直對齊：依全部行的總高度沿 plane Y 軸平移
            double total = v_texts.Length * d_size + (v_texts.Length - 1) * (d_lineHeight - d_size);
            // total spans from the top of the first row to the bottom of the last: with 3 rows,
            // size 2 and line height 3, total = 3·2 + 2·(3−2) = 8, so Middle raises the block by 4
            // and Bottom by 8.
            Vector3d dy = plane.YAxis; dy.Unitize();
            Vector3d vert = Vector3d.Zero;
            if (b_single)
                vert = dy * (-d_size);                                  // 單線字型以文字底端為基準，下移一個字高
            if (e_ver == VAlign.Middle) vert += dy * (total / 2.0);
            else if (e_ver == VAlign.Bottom) vert += dy * total;
            // Outline text aligned Top needs no move, so the geometry is left untouched.
            if (!vert.IsZero) Translate(v_lines, vert);

            return v_lines;
        }

        // ------------------------------ Outline（線框） --------------------------------
        private static List<Line> BuildOutlines(string[] v_texts, Plane plane, int n_weight, bool b_italic,
            string s_font, double d_lineHeight, double d_size, double d_space, HAlign e_hor, VAlign e_ver)
        {
            List<Line> v_lines = new List<Line>();
            // Values outside 1..9, including 0 which would pick Unset, fall back to index 4
            // (Normal); n_weight 7 picks Bold.
            int i_w = (n_weight > 0 && n_weight < WEIGHTS.Length) ? n_weight : 4;       // 預設 Normal
            Font.FontWeight fw = WEIGHTS[i_w];
            Font.FontStyle fs = b_italic ? Font.FontStyle.Italic : Font.FontStyle.Upright;

            Font font = new Font(s_font, fw, fs, false, false);                           // 字型名稱
            TextHorizontalAlignment hor = e_hor == HAlign.Right ? TextHorizontalAlignment.Right
                                        : e_hor == HAlign.Center ? TextHorizontalAlignment.Center
                                        : TextHorizontalAlignment.Left;
            // DimensionStyle 帶字高、水平對齊與頂端垂直對齊
            DimensionStyle ds = new DimensionStyle { TextHeight = d_size, TextHorizontalAlignment = hor,
                TextVerticalAlignment = TextVerticalAlignment.Top };

            // Rows are built and offset on world XY, and this transform then carries them onto the
            // target plane, so offsets are in plane coordinates.
            Transform xform = Transform.PlaneToPlane(Plane.WorldXY, plane);

            for (int r = 0; r < v_texts.Length; r++)
            {
                Line line = new Line();
                v_lines.Add(line);
                // An empty row still adds an empty Line, so output indices match input line
                // numbers.
                if (v_texts[r].Length == 0) continue;

                TextEntity v_tb = new TextEntity();
                v_tb.Plane = Plane.WorldXY;
                v_tb.PlainText = v_texts[r];
                v_tb.Font = font;

                // 水平對齊：依字數與字距估算偏移，並依行號下移一個行高
                double dx;
                switch (e_hor)
                {
                    // Right shifts left by (characters − 1) × d_space on top of the style's
                    // alignment; with 5 characters and spacing 0.5, dx is 2 for Right and 1 for
                    // Center.
                    case HAlign.Right: dx = (v_texts[r].Length - 1.0) * d_space; break;
                    case HAlign.Center: dx = (v_texts[r].Length - 1.0) / 2.0 * d_space; break;
                    default: dx = 0.0; break;
                }
                // Row r moves down r line heights; row 2 with line height 3 moves −6 in local Y.
                Vector3d shift = new Vector3d(-dx, -r * d_lineHeight, 0.0);

                // CreateCurves／CreateSurfaces 搭配外部 DimensionStyle；小型大寫比例固定 1.0，字距為 d_space
                Curve[] v_curv = v_tb.CreateCurves(ds, false, 1.0, d_space);
                if (v_curv != null)
                {
                    foreach (Curve v_crv in v_curv)
                    {
                        if (v_crv == null) continue;
                        // The shift must come before the transform, because it is expressed in
                        // world XY and the transform turns it into plane axes.
                        v_crv.Translate(shift);
                        v_crv.Transform(xform);
                        line.Curves.Add(v_crv);
                    }
                }
                // Surfaces are generated separately and get the same shift and transform, so they
                // stay aligned with the row's curves.
                Brep[] v_bps = v_tb.CreateSurfaces(ds, 1.0, d_space);
                if (v_bps != null)
                {
                    foreach (Brep v_bp in v_bps)
                    {
                        if (v_bp == null) continue;
                        v_bp.Translate(shift);
                        v_bp.Transform(xform);
                        line.Breps.Add(v_bp);
                    }
                }
            }
            return v_lines;
        }

        // ------------------------------ Single-Line（SLF，單線字型） ---------------------
        private static List<Line> BuildSingleStroke(string[] v_texts, Plane plane, bool b_italic,
            string s_font, double d_lineHeight, double d_size, HAlign e_hor, double d_tol)
        {
            List<Line> v_lines = new List<Line>();
            int style = b_italic ? 2 : 0;          // Curve.CreateTextOutlines 字型樣式：2=Italic，0=一般
            // Unit axes make the alignment shifts below measure in model units.
            Vector3d dx = plane.XAxis; dx.Unitize();
            Vector3d dy = plane.YAxis; dy.Unitize();

            for (int r = 0; r < v_texts.Length; r++)
            {
                Line line = new Line();
                v_lines.Add(line);
                if (v_texts[r].Length == 0) continue;

                // Curves are produced on the plane itself, so no plane transform is needed. A null
                // or empty result leaves the row empty.
                Curve[] curves = Curve.CreateTextOutlines(v_texts[r], s_font, d_size, style, false, plane, 1.0, d_tol);
                if (curves == null || curves.Length == 0) continue;

                // 依 plane 上的邊界框做水平對齊，並依行號下移一個行高
                BoundingBox bb = BoundingBox.Empty;
                // The box is measured in plane coordinates, so its X values run along the plane's
                // X axis across all curves of the row.
                foreach (Curve crv in curves) bb.Union(crv.GetBoundingBox(plane));

                Vector3d shift = Vector3d.Zero;
                // Center puts the box centre at plane X = 0 and Right puts its right edge there;
                // with a box spanning X 0..10, the shifts are −5 and −10. Left keeps the position
                // CreateTextOutlines gave.
                if (e_hor == HAlign.Center) shift = dx * -bb.Center.X;
                else if (e_hor == HAlign.Right) shift = dx * -bb.Max.X;
                shift += dy * (-r * d_lineHeight);

                foreach (Curve crv in curves)
                {
                    if (crv == null) continue;
                    crv.Translate(shift);
                    line.Curves.Add(crv);
                }
            }
            return v_lines;
        }

        /// <summary>把整批 Line 的所有 Curve/Brep 平移。</summary>
        private static void Translate(List<Line> v_lines, Vector3d vec)
        {
            // Moves the geometry in place; the curves and breps held by each Line are changed.
            foreach (Line line in v_lines)
            {
                foreach (Curve crv in line.Curves)
                    crv.Translate(vec);
                foreach (Brep bp in line.Breps)
                    bp.Translate(vec);
            }
        }
    }
}
