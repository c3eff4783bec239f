// Stand-in for RhinoCommon's Rhino.Render.GroundPlane: only the members this project calls.
using System;

namespace Rhino.Render
{
    public class GroundPlane
    {
        public GroundPlane(RhinoDoc doc) { Document = doc; }

        public RhinoDoc Document { get; }
        public bool Enabled { get; set; }
        public bool ShadowOnly { get; set; } = true;
        public Guid MaterialInstanceId { get; set; }
    }
}
