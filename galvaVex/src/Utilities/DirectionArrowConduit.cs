/*
 * Display conduit that draws every line in Lines as an arrow in ArrowColor during the foreground
 * pass; the constructor keeps the caller's list itself, so later edits to that list show on the
 * next redraw.
 */
using System.Collections.Generic;
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace galvaVex.Utilities
{
    public class DirectionArrowConduit : DisplayConduit
    {
        public List<Line> Lines { get; set; } = new List<Line>();
        public Color ArrowColor { get; set; } = Color.FromArgb(255, 0, 0);

        public DirectionArrowConduit() { }
        public DirectionArrowConduit(List<Line> lines) 
        { 
            Lines = lines; 
        }

        protected override void DrawForeground(DrawEventArgs e)
        {
            if (Lines != null && Lines.Count > 0)
                e.Display.DrawArrows(Lines, ArrowColor);
        }
    }
}
