// Stand-in for RhinoCommon's Rhino.Display.RhinoView and RhinoPageView: only the members this project calls.
using System;
using System.Collections.Generic;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>A view window: one main viewport, no screen; Redraw runs the enabled conduits on a no-op pipeline.</summary>
    public class RhinoView
    {
        readonly ViewTable m_table;

        internal RhinoView(ViewTable table, DefinedViewportProjection projection)
        {
            m_table = table;
            MainViewport = new RhinoViewport(projection);
        }

        internal RhinoView(ViewTable table, RhinoViewport mainViewport)
        {
            m_table = table;
            MainViewport = mainViewport;
        }

        public RhinoDoc Document => m_table?.Document;
        public RhinoViewport MainViewport { get; }
        public virtual RhinoViewport ActiveViewport => MainViewport;
        public Guid ActiveViewportID => ActiveViewport.Id;
        /// <summary>
        /// Maximized, Floating and TitleVisible only store their values here, whereas in Rhino
        /// setting them changes the view's window.
        /// </summary>
        public bool Maximized { get; set; }
        public bool Floating { get; set; }
        public bool TitleVisible { get; set; } = true;
        public System.Drawing.Size Size
        {
            get => MainViewport.Size;
            set => MainViewport.Size = value;
        }

        public void Redraw()
        {
            if (m_table != null && !m_table.RedrawEnabled) return;
            DrawNow();
        }

        internal void DrawNow()
        {
            DisplayConduit.RunAll(this);
        }
    }

    /// <summary>A layout (page) view: its main viewport is the paper; details are added to the document.</summary>
    public class RhinoPageView : RhinoView
    {
        readonly List<DocObjects.DetailViewObject> m_details = new List<DocObjects.DetailViewObject>();
        RhinoViewport m_active;

        internal RhinoPageView(ViewTable table, string name, double width, double height)
            : base(table, RhinoViewport.ForPage(name))
        {
            PageWidth = width;
            PageHeight = height;
        }

        public double PageWidth { get; set; }
        public double PageHeight { get; set; }
        public override RhinoViewport ActiveViewport => m_active ?? MainViewport;

        public void SetPageAsActive() => m_active = null;

        public DocObjects.DetailViewObject[] GetDetailViews() => m_details.FindAll(d => !d.IsDeleted).ToArray();

        /// <summary>Adds a detail (a DetailViewObject in page space) spanning two page corners, looking in a standard projection.</summary>
        public DocObjects.DetailViewObject AddDetailView(string title, Point2d corner0, Point2d corner1, DefinedViewportProjection initialProjection)
        {
            var doc = Document;
            double w = System.Math.Abs(corner1.X - corner0.X), h = System.Math.Abs(corner1.Y - corner0.Y);
            if (doc == null || initialProjection == DefinedViewportProjection.None || !(w > 0) || !(h > 0)) return null;
            var vp = new RhinoViewport(initialProjection);
            if (!string.IsNullOrEmpty(title)) vp.Name = title;
            // Pixels follow the page rectangle's shape.
            double scale = 800.0 / System.Math.Max(w, h);
            vp.Size = new System.Drawing.Size(System.Math.Max(1, (int)System.Math.Round(w * scale)), System.Math.Max(1, (int)System.Math.Round(h * scale)));
            var geometry = new DetailView { IsParallelProjection = initialProjection != DefinedViewportProjection.Perspective && initialProjection != DefinedViewportProjection.TwoPointPerspective };
            var detail = new DocObjects.DetailViewObject(geometry, vp);
            detail.Attributes.Space = DocObjects.ActiveSpace.PageSpace;
            if (!string.IsNullOrEmpty(title)) detail.Attributes.Name = title;
            if (doc.Objects.AddRhinoObject(detail) == System.Guid.Empty) return null;
            m_details.Add(detail);
            return detail;
        }
    }
}
