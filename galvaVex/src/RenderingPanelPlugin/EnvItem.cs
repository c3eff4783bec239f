using Eto.Drawing;
using Rhino.Render;

namespace galvaVex.RenderingPanelPlugin
{
    /// <summary>
    /// One row of the environment picker: the preview image, display name and the render
    /// environment it stands for.
    /// </summary>
    public class EnvItem
    {
        public Image Image { get; set; }
        public string Name { get; set; }
        public RenderEnvironment Env { get; set; }
    }
}
