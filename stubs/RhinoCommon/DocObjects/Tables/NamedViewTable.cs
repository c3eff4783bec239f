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

        internal NamedViewTable() { }

        public int Count => m_views.Count;

        public int FindByName(string name) => m_views.FindIndex(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));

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

        /// <summary>
        /// The frames and frame rate are ignored and the view jumps straight to the saved camera,
        /// unlike RhinoCommon, which animates the change.
        /// </summary>
        public bool RestoreAnimatedConstantTime(int index, Rhino.Display.RhinoViewport viewport, int frames, int frameRate)
            => Restore(index, viewport);
    }
}
