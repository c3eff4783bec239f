// Stand-in for RhinoCommon's Rhino.Render.Sun: only the members this project calls (plain values, no solar maths).
namespace Rhino.Render
{
    public class Sun
    {
        public bool Enabled { get; set; }
        public bool ManualControlOn { get; set; }
        public double Intensity { get; set; } = 1.0;
        public double Azimuth { get; set; } = 135.0;
        public double Altitude { get; set; } = 45.0;
        public bool SkylightOn { get; set; }
    }
}
