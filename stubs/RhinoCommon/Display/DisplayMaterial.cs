// Stand-in for RhinoCommon's Rhino.Display.DisplayMaterial: only the members this project calls.
using System.Drawing;

namespace Rhino.Display
{
    public class DisplayMaterial : System.IDisposable
    {
        public DisplayMaterial() { }
        public DisplayMaterial(Color diffuse) { Diffuse = diffuse; }
        public DisplayMaterial(Color diffuse, double transparency) { Diffuse = diffuse; Transparency = transparency; }
        public DisplayMaterial(Color diffuse, Color specular, Color ambient, Color emission, double shine, double transparency)
        {
            Diffuse = diffuse; Specular = specular; Ambient = ambient; Emission = emission; Shine = shine; Transparency = transparency;
        }
        public DisplayMaterial(DocObjects.Material material) { }

        public Color Diffuse { get; set; } = Color.White;
        public Color Specular { get; set; } = Color.White;
        public Color Ambient { get; set; } = Color.Black;
        public Color Emission { get; set; } = Color.Black;
        public double Shine { get; set; }
        public double Transparency { get; set; }
        public bool IsTwoSided { get; set; }
        public bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }
    }
}
