/*
 * Saves an image of a Rhino view to a file. Run checks the options and resolves the named or
 * active view. It derives the pixel height from the frame geometry's aspect when a usable frame
 * exists, or from the view's aspect otherwise. It then temporarily forces a solid fill and
 * optional background colour, un-maximizes the active view if it differs, and aims
 * parallel-projection cameras at the frame through FrameViewport, whose plane comes from PlaneOf.
 * Capture renders and saves a raster bitmap. The fill settings and window states recorded
 * beforehand are restored in a finally block; checks that fail before then return a message
 * instead of throwing.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System;

namespace galvaVex.GH.Core
{
    /// <summary>截圖功能執行器：截圖元件共用的截圖流程核心。
    /// 把目標視圖框準（平行投影時依框範圍調整鏡頭），以點陣位圖輸出成檔。</summary>
    public static class ViewCaptureRunner
    {
        /// <summary>截圖參數。</summary>
        public class Options
        {
            public string ViewName;                             // 視圖名；null／空 ⇒ 以目前作用中視圖
            public string Folder;                               // 存檔目錄
            public string FileName;                             // 檔名（可含副檔名）
            public int WidthInPixel;                            // 橫向解析度（pixel，≤0 ⇒ 跟視圖寬）
            public GeometryBase Rect;                           // 框範圍（null ⇒ 跟視圖目前鏡頭）
            public System.Nullable<System.Drawing.Color> Background; // 背景色（null ⇒ 維持目前）
            public bool Transparent;                            // 不畫背景
            public bool DrawGrid;                               // 畫工作平面方格
            public bool DrawAxis;                               // 畫座標軸
        }

        /// <summary>執行截圖。回傳結果訊息（成功時含存檔路徑）。</summary>
        public static string Run(Options opt)
        {
            // Only the active document is used; its absence ends the run with a message.
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null) return "No active Rhino document.";
            if (string.IsNullOrWhiteSpace(opt.Folder)) return "No folder given.";
            if (string.IsNullOrWhiteSpace(opt.FileName)) return "No file name given.";

            if (!Directory.Exists(opt.Folder))
            {
                // A folder that cannot be created ends the run with the exception's message
                // appended.
                try { Directory.CreateDirectory(opt.Folder); }
                catch (Exception ex) { return "Could not create the folder. " + ex.Message; }
            }
            // With no view name, the active view is captured; otherwise the view is looked up by
            // name.
            RhinoView v_view = string.IsNullOrWhiteSpace(opt.ViewName) ? doc.Views.ActiveView : doc.Views.Find(opt.ViewName, false);
            if (v_view == null) return "View not found.";

            // Kept apart from the target view because un-maximizing and its restore apply to the
            // active view, which may differ from the target.
            RhinoView v_activeView = doc.Views.ActiveView;
            DisplayModeDescription displayMode = v_view.ActiveViewport.DisplayMode;
            // These attributes belong to the view's display mode; changes take effect when written
            // back with UpdateDisplayMode and are undone in the finally block.
            DisplayPipelineAttributes attr = displayMode.DisplayAttributes;

            // A width of 0 or less falls back to the view's own width; if that is also 0 or less,
            // the run stops.
            int n_width = opt.WidthInPixel; if (n_width <= 0) n_width = v_view.Size.Width;
            if (n_width <= 0) return "Could not work out the image width.";

            // 框的平面與寬高；無框時沿用視圖比例
            Plane plane = Plane.Unset;
            double frameWidth = 0.0, frameHeight = 0.0;
            Point3d center = Point3d.Origin;
            bool b_frame = false;

            if (opt.Rect != null)
            {
                plane = PlaneOf(opt.Rect, v_view);
                BoundingBox bb = opt.Rect.GetBoundingBox(plane);
                frameWidth  = bb.Max.X - bb.Min.X;
                frameHeight = bb.Max.Y - bb.Min.Y;
                // A frame with a near-zero width or height is ignored, and the view's aspect is
                // used instead.
                b_frame = frameWidth  > RhinoMath.ZeroTolerance && frameHeight > RhinoMath.ZeroTolerance;
                if (b_frame) center = plane.PointAt(bb.Center.X, bb.Center.Y);
            }

            // A 40 × 30 frame at width 1920 gives a height of 1440; with no frame, a 1000 × 500
            // view at width 1920 gives 960. A result of 0 falls back to a square image.
            int n_height = b_frame
                         ? (int)Math.Round(n_width * frameHeight / frameWidth)
                         : (int)Math.Round((double)n_width * v_view.Size.Height / v_view.Size.Width);
            if (n_height <= 0) n_height = n_width;

            // 改造視圖前記下原狀態，最後恢復
            bool wasMaximized = v_activeView.Maximized;
            bool wasFloating  = v_view.Floating;
            DisplayPipelineAttributes.FrameBufferFillMode oldFillMode = attr.FillMode;
            Color oldFill, oldGround, oldGradLo, oldGradHi;
            // All four fill colours are recorded so a custom background can be fully restored
            // afterwards.
            attr.GetFill(out oldFill, out oldGround, out oldGradLo, out oldGradHi);

            string result;
            try
            {
                attr.FillMode = DisplayPipelineAttributes.FrameBufferFillMode.SolidColor;
                if (v_activeView != v_view) v_activeView.Maximized = false;  // 非作用中視圖須先取消最大化
                DisplayModeDescription.UpdateDisplayMode(displayMode);
                v_view.Redraw();

                // The fill is only rewritten when a background is given and differs from the
                // current solid colour.
                if (opt.Background != null && opt.Background.Value != oldFill)
                {
                    attr.SetFill(opt.Background.Value);
                    DisplayModeDescription.UpdateDisplayMode(displayMode);
                }
                v_view.Redraw();

                RhinoViewport vp = v_view.ActiveViewport;
                // Perspective views, or runs without a usable frame, keep their current camera.
                if (b_frame && vp.IsParallelProjection) FrameViewport(vp, plane, center, frameWidth, n_width, n_height);
                v_view.Redraw();
                // Lets pending redraws be processed before the bitmap is taken.
                RhinoApp.Wait();

                result = Capture(v_view, n_width, n_height, opt);
            }
            finally
            {                                                   // 截圖後回復視圖原狀（背景／填充模式／視窗狀態）
                // Fill colours are restored only when a background was requested; the camera moved
                // by FrameViewport stays where it was put.
                if (opt.Background != null) attr.SetFill(oldFill, oldGround, oldGradLo, oldGradHi);
                attr.FillMode = oldFillMode;
                DisplayModeDescription.UpdateDisplayMode(displayMode);
                v_view.Floating = wasFloating;
                v_activeView.Maximized = wasMaximized;
                v_view.Redraw();
            }
            return result;
        }

        /// <summary>以 ViewCaptureSettings 產生點陣位圖並存檔（DPI=72 讓尺寸＝像素數）。</summary>
        private static string Capture(RhinoView view, int n_width, int n_height, Options opt)
        {
            ViewCaptureSettings v_cap = new ViewCaptureSettings(view, new Size(n_width, n_height), 72.0);
            v_cap.RasterMode          = true;
            // Transparent output skips the background; the background bitmap is never drawn.
            v_cap.DrawBackground      = !opt.Transparent;
            v_cap.DrawBackgroundBitmap = false;
            v_cap.DrawGrid            = opt.DrawGrid;
            v_cap.DrawAxis            = opt.DrawAxis;

            // The bitmap is disposed after saving, including on the failed-capture path.
            using (Bitmap v_bitMap = ViewCapture.CaptureToBitmap(v_cap))
            {
                if (v_bitMap == null) return "Capture failed.";

                string s_name = opt.FileName;
                // jpg and jpeg save as JPEG and png as PNG. Any other or missing extension gets
                // ".png" appended, so "shot.bmp" becomes "shot.bmp.png".
                string s_ex = Path.GetExtension(s_name).ToLowerInvariant();
                ImageFormat format;
                if (s_ex == ".jpg" || s_ex == ".jpeg") format = ImageFormat.Jpeg;
                else if (s_ex == ".png")               format = ImageFormat.Png;
                else                                   { s_name += ".png"; format = ImageFormat.Png; }

                string s_path = Path.Combine(opt.Folder, s_name);
                v_bitMap.Save(s_path, format);
                return "Capture saved as: " + s_path;
            }
        }

        /// <summary>把平行投影的 viewport 對準目標框（center／所在平面），並縮放鏡頭使框填滿影像。
        /// 透視投影的視口保持原狀。</summary>
        private static void FrameViewport(RhinoViewport vp, Plane plane, Point3d center, double d_frameWidth, int n_width, int n_height)
        {
            // The target is the frame centre and the camera sits 100 units along the plane normal,
            // looking back at it with the plane's Y axis up.
            vp.SetCameraLocations(center, center + plane.ZAxis * 100.0);
            vp.CameraUp = plane.YAxis;

            // Half of the frame width scaled to the image aspect: a frame 40 wide at 1920 × 1440
            // gives 15, equal to half the frame height when the height came from the frame.
            double halfH = d_frameWidth * 0.5 * n_height / n_width;     // 目標框依影像比例換算的半高
            double left, right, bottom, top, cameraDepth, frustumDepth;
            // If the frustum cannot be read, the camera stays aimed at the frame but is not
            // zoomed.
            if (!vp.GetFrustum(out left, out right, out bottom, out top, out cameraDepth, out frustumDepth)) return;

            // A frustum extent of 30 against halfH 15 magnifies by 2, so the frame fills the
            // image.
            double halfFrustumW = Math.Min(top, right);                  // frustum 半寬／半高取較小者
            if (halfFrustumW <= RhinoMath.ZeroTolerance || halfH <= RhinoMath.ZeroTolerance)    return;
            vp.Magnify(halfFrustumW / halfH, true);
        }

        /// <summary>由框範圍推 Plane：依類型取 Curve／Brep 面／Extrusion 的平面；都沒有時用視圖工作平面。</summary>
        private static Plane PlaneOf(GeometryBase geo, RhinoView view)
        {
            Plane plane;

            // The first matching case wins: a planar curve, then the first planar face of a brep,
            // then a planar extrusion. Anything else, including a brep with no planar face, falls
            // back to the construction plane.
            if (geo is Curve curve && curve.TryGetPlane(out plane)) return plane;

            if (geo is Brep brep)
                foreach (BrepFace face in brep.Faces)
                    if (face.TryGetPlane(out plane)) return plane;

            if (geo is Extrusion extrusion && extrusion.TryGetPlane(out plane)) return plane;

            return view.ActiveViewport.ConstructionPlane();             // 非平面幾何退回工作平面
        }
    }
}
