/*
 * Holds one material entry's preview image, display name and render material for the picker list.
 */
using Eto.Drawing;
using Rhino.Render;

namespace galvaVex.RenderingPanelPlugin
{
    public class MaterialItem
    {
        public Image Image { get; set; }
        public string Name { get; set; }
        public RenderMaterial Material { get; set; }
    }
}
