// Stand-in for Grasshopper's Grasshopper.Kernel.GH_Attributes<T>: an object's place on the canvas, its layout, drawing and mouse responses.
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel
{
    public class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        private static Font s_font;
        private static bool s_fontTried;

        private bool _layoutExpired = true;

        public GH_Attributes(T owner)
        {
            Owner = owner;
        }

        public T Owner { get; }

        public RectangleF Bounds { get; set; }

        public PointF Pivot { get; set; }

        public virtual void ExpireLayout()
        {
            _layoutExpired = true;
        }

        /// <summary>Runs Layout when the layout was expired (it starts expired).</summary>
        public void PerformLayout()
        {
            if (!_layoutExpired)
            {
                return;
            }

            _layoutExpired = false;
            Layout();
        }

        /// <summary>A loose object keeps its size (50 x 20 when it has none) with its top-left corner at the pivot.</summary>
        protected virtual void Layout()
        {
            SizeF size = Bounds.Width > 0f && Bounds.Height > 0f ? Bounds.Size : new SizeF(50f, 20f);
            Bounds = new RectangleF(Pivot, size);
        }

        /// <summary>Lays out if needed, then draws the channel on the canvas's Graphics; nothing without one.</summary>
        public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel)
        {
            if (canvas?.Graphics == null)
            {
                return;
            }

            PerformLayout();
            Render(canvas, canvas.Graphics, channel);
        }

        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects)
            {
                return;
            }

            using (var fill = new SolidBrush(Color.FromArgb(255, 200, 200, 200)))
            using (var edge = new Pen(Color.FromArgb(255, 50, 50, 50)))
            {
                graphics.FillRectangle(fill, Bounds);
                graphics.DrawRectangle(edge, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
            }

            DrawText(graphics, Owner.NickName, Bounds, Color.Black);
        }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;

        /// <summary>Centred text in a small sans font; skipped where no font can be made.</summary>
        internal static void DrawText(Graphics graphics, string text, RectangleF box, Color colour)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            if (!s_fontTried)
            {
                s_fontTried = true;
                try
                {
                    s_font = new Font(FontFamily.GenericSansSerif, 7f);
                }
                catch (System.Exception)
                {
                    s_font = null;
                }
            }

            if (s_font == null)
            {
                return;
            }

            using (var brush = new SolidBrush(colour))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                graphics.DrawString(text, s_font, brush, box, format);
            }
        }
    }
}
