// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.NamedViewTable: saved cameras by name.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public sealed class NamedViewTable
    {
        sealed class Saved
        {
            public string Name;
            public bool Parallel;
            public Point3d Location, Target;
            public Vector3d Up;
        }

        readonly List<Saved> m_views = new List<Saved>();

        internal NamedViewTable(RhinoDoc doc) { Document = doc; }

        public RhinoDoc Document { get; }
        public int Count => m_views.Count;

        public int FindByName(string name) => m_views.FindIndex(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Saves the camera of the viewport with the id under the name; returns its index.</summary>
        public int Add(string name, Guid viewportId)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            Rhino.Display.RhinoViewport vp = null;
            foreach (var view in Document.Views)
            {
                if (view.MainViewport.Id == viewportId) vp = view.MainViewport;
                else if (view.ActiveViewport.Id == viewportId) vp = view.ActiveViewport;
            }
            if (vp == null) return -1;
            var saved = new Saved { Name = name, Parallel = vp.IsParallelProjection, Location = vp.CameraLocation, Target = vp.CameraTarget, Up = vp.CameraUp };
            int at = FindByName(name);
            if (at >= 0) { m_views[at] = saved; return at; }
            m_views.Add(saved);
            return m_views.Count - 1;
        }

        /// <summary>Puts the saved camera on the viewport, which takes the view's name.</summary>
        public bool Restore(int index, Rhino.Display.RhinoViewport viewport)
        {
            if (index < 0 || index >= m_views.Count || viewport == null) return false;
            var v = m_views[index];
            if (v.Parallel) viewport.ChangeToParallelProjection(true);
            else viewport.ChangeToPerspectiveProjection(true, 50.0);
            viewport.SetCameraLocations(v.Target, v.Location);
            viewport.SetCameraUp(v.Up);
            viewport.Name = v.Name;
            return true;
        }

        public bool RestoreAnimatedConstantTime(int index, Rhino.Display.RhinoViewport viewport, int frames, int frameRate)
            => Restore(index, viewport);
    }
}
