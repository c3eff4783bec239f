/*
 * Opens the align panel when the AlignPanel command runs, after a check through RGL that logs and
 * fails the command if it does not pass.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using static galvaVex.AlignPanel.GL;
using RGL = ZensaVan.RhinoCommonLib.RCL;
using galvaVex.Properties;

namespace galvaVex.AlignPanel
{
    public class AlignPanelCommand : Command
    {
        public AlignPanelCommand()
        {
            Instance = this;
            // Registering here, once per command object, lets the later OpenPanel call find the
            // panel by its PanelId.
            Panels.RegisterPanel(this.PlugIn, typeof(AlignPanel), L.STR("Align Panel"), Resources.Align_64px);
        }

        public static AlignPanelCommand Instance { get; private set; }

        public override string EnglishName
        {
            get { return "AlignPanel"; }
        }

        protected override Result RunCommand(RhinoDoc p_doc, RunMode e_mode)
        {
            if (RGL.CheckGalvaVexAndLog() == false)
            {
                return Result.Failure;
            }

            Panels.OpenPanel(AlignPanel.PanelId);

            return Result.Success;
        }
    }
}
