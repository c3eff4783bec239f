/*
 * Rhino command that opens the image packing dialog for the active document, but only after the
 * RCL check passes and the document has a saved file path.
 */
using Eto.Forms;
using ZensaVan.RhinoCommonLib;

namespace galvaVex.ImagePacker.Commands
{
    public class ImagePackerCommand : Rhino.Commands.Command
    {
        public ImagePackerCommand()
        {
            // Only the first constructed command becomes Instance; later constructions leave it
            // unchanged.
            if (Instance == null)
                Instance = this;
        }

        public static ImagePackerCommand Instance { get; private set; }
        public override string EnglishName => "ImagePacker";

        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc p_doc, Rhino.Commands.RunMode e_mode)
        {
            // When RCL.CheckGalvaVexAndLog fails, the command cancels before any document
            // check or dialog.
            if (!RCL.CheckGalvaVexAndLog())
                return Rhino.Commands.Result.Cancel;

            // An unsaved document has no path, so the user is warned and the command ends with
            // Nothing instead of Cancel.
            if (string.IsNullOrEmpty(p_doc.Path))
            {
                MessageBox.Show(GL.STR("3dm file is not openned"), MessageBoxType.Warning);
                return Rhino.Commands.Result.Nothing;
            }

            Rhino.UI.EtoExtensions.Show(new UI.DialogMain(p_doc), p_doc);

            return Rhino.Commands.Result.Success;
        }
    }
}
