// Stand-in for RhinoCommon's Rhino.Display.DisplayConduit and its event args: only the members this project calls.
// An enabled conduit is run on every view redraw with a no-op pipeline, in Rhino's order.
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Display
{
    public abstract class DisplayConduit
    {
        static readonly List<DisplayConduit> s_enabled = new List<DisplayConduit>();
        bool m_enabled;

        protected DisplayConduit() { }

        public bool Enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (value) s_enabled.Add(this); else s_enabled.Remove(this);
            }
        }

        protected virtual void CalculateBoundingBox(CalculateBoundingBoxEventArgs e) { }
        protected virtual void PreDrawObjects(DrawEventArgs e) { }
        protected virtual void PostDrawObjects(DrawEventArgs e) { }
        protected virtual void DrawForeground(DrawEventArgs e) { }
        protected virtual void DrawOverlay(DrawEventArgs e) { }

        /// <summary>Runs every enabled conduit for one view: bounding box, then the draw channels.</summary>
        internal static void RunAll(RhinoView view)
        {
            if (s_enabled.Count == 0) return;
            var conduits = s_enabled.ToArray();
            var box = new CalculateBoundingBoxEventArgs(view);
            foreach (var c in conduits) if (c.m_enabled) c.CalculateBoundingBox(box);
            var e = new DrawEventArgs(view);
            foreach (var c in conduits) if (c.m_enabled) c.PreDrawObjects(e);
            foreach (var c in conduits) if (c.m_enabled) c.PostDrawObjects(e);
            foreach (var c in conduits) if (c.m_enabled) c.DrawForeground(e);
            foreach (var c in conduits) if (c.m_enabled) c.DrawOverlay(e);
        }
    }

    public class DrawEventArgs : System.EventArgs
    {
        readonly RhinoViewport m_viewport;

        public DrawEventArgs(RhinoView view)
        {
            m_viewport = view?.ActiveViewport ?? new RhinoViewport();
            Display = new DisplayPipeline();
        }

        public RhinoViewport Viewport => m_viewport;
        public DisplayPipeline Display { get; }
    }

    public class CalculateBoundingBoxEventArgs : DrawEventArgs
    {
        BoundingBox m_box = BoundingBox.Empty;

        public CalculateBoundingBoxEventArgs(RhinoView view) : base(view) { }

        public void IncludeBoundingBox(BoundingBox box)
        {
            if (!box.IsValid) return;
            // The box collected here is never read afterwards, so it sets no clipping depth,
            // unlike RhinoCommon, where the boxes that conduits include widen the near and far
            // planes of the view being drawn.
            m_box.Union(box);
        }
    }
}
