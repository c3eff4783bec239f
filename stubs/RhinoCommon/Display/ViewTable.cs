// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.ViewTable: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;

namespace Rhino.DocObjects.Tables
{
    /// <summary>The document's views: a new document holds Top, Front, Right and Perspective, Perspective active.</summary>
    public sealed class ViewTable : IEnumerable<RhinoView>
    {
        readonly List<RhinoView> m_views = new List<RhinoView>();
        RhinoView m_active;
        bool m_redrawEnabled = true;

        public ViewTable(RhinoDoc doc)
        {
            Document = doc;
            foreach (DefinedViewportProjection p in new[] { DefinedViewportProjection.Top, DefinedViewportProjection.Front, DefinedViewportProjection.Right, DefinedViewportProjection.Perspective })
                m_views.Add(new RhinoView(this, p));
            m_active = m_views[m_views.Count - 1];
        }

        public RhinoDoc Document { get; }

        public RhinoView ActiveView
        {
            get => m_active;
            set { if (value != null && m_views.Contains(value)) m_active = value; }
        }

        public bool RedrawEnabled
        {
            get => m_redrawEnabled;
            set { m_redrawEnabled = value; }
        }

        public void Redraw()
        {
            if (!m_redrawEnabled) return;
            foreach (var view in m_views.ToArray()) view.DrawNow();
        }


        public RhinoView[] GetViewList(bool includeStandardViews, bool includePageViews)
            => m_views.Where(v => v is RhinoPageView ? includePageViews : includeStandardViews).ToArray();

        public RhinoView[] GetViewList(ViewTypeFilter filter)
        {
            return m_views.Where(v =>
            {
                if (v is RhinoPageView) return (filter & ViewTypeFilter.Page) != 0;
                return (filter & ViewTypeFilter.Model) != 0;
            }).ToArray();
        }

        public RhinoView[] GetStandardRhinoViews() => GetViewList(true, false);

        public RhinoPageView[] GetPageViews() => m_views.OfType<RhinoPageView>().ToArray();

        public RhinoView Find(string mainViewportName, bool compareCase)
        {
            var cmp = compareCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return m_views.FirstOrDefault(v => string.Equals(v.MainViewport.Name, mainViewportName, cmp));
        }

        public RhinoPageView AddPageView(string title, double pageWidth, double pageHeight)
        {
            int n = m_views.OfType<RhinoPageView>().Count() + 1;
            var page = new RhinoPageView(this, string.IsNullOrEmpty(title) ? "Page " + n : title, pageWidth, pageHeight);
            m_views.Add(page);
            m_active = page;
            return page;
        }

        public IEnumerator<RhinoView> GetEnumerator() => ((IEnumerable<RhinoView>)m_views.ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
