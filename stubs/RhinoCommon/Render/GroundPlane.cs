// Stand-in for RhinoCommon's Rhino.Render.GroundPlane: only the members this project calls.
using System;

namespace Rhino.Render
{
    public class GroundPlane
    {
        public bool Enabled { get; set; }
        public bool ShadowOnly { get; set; } = true;
        public Guid MaterialInstanceId { get; set; }
    }
}
