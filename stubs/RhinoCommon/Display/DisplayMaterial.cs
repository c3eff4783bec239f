// Stand-in for RhinoCommon's Rhino.Display.DisplayMaterial: only the members this project calls.
using System.Drawing;

namespace Rhino.Display
{
    public class DisplayMaterial : System.IDisposable
    {
        public DisplayMaterial(Color diffuse) { Diffuse = diffuse; }
        public DisplayMaterial(Color diffuse, double transparency) { Diffuse = diffuse; }

        public Color Diffuse { get; set; } = Color.White;
        public void Dispose() { }
    }
}
