/*
 * Base for the panel's sections. Each section supplies a localized caption and may override the
 * document-display and control-enabling hooks.
 */
using Rhino;
using Eto.Forms;
using Rhino.UI;

namespace galvaVex.RenderingPanelPlugin
{
    public abstract class Section : Panel
    {
        public virtual void DisplayData(RhinoDoc p_doc)
        {
        }

        public virtual void EnableDisableControls()
        {
        }
        public abstract LocalizeStringPair Caption { get; }
    }
}
