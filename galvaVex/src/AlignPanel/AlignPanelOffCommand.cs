/*
 * Closes the align panel when the AlignPanelOff command runs, mirroring AlignPanel; this command
 * never registers the panel and leaves that to AlignPanelCommand's constructor.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using RGL = ZensaVan.RhinoCommonLib.RCL;

namespace galvaVex.AlignPanel
{
    public class AlignPanelOffCommand : Command
    {
        public AlignPanelOffCommand()
        {
            Instance = this;
        }

        public static AlignPanelOffCommand Instance { get; private set; }

        public override string EnglishName
        {
            get { return "AlignPanelOff"; }
        }

        protected override Result RunCommand(RhinoDoc p_doc, RunMode e_mode)
        {

            // A failed check returns Failure before ClosePanel is reached, so the panel stays as
            // it was.
            if (RGL.CheckGalvaVexAndLog() == false)
            {
                return Result.Failure;
            }

            Panels.ClosePanel(AlignPanel.PanelId);

            return Result.Success;
        }

    }
}
