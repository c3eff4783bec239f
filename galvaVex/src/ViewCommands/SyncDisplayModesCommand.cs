/*
 * Copies the display mode of the active view's active viewport onto the active viewport of every
 * view in the document, after a license check.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;

namespace galvaVex.ViewCommands
{
    public class SyncDisplayModesCommand : Command
    {
        public SyncDisplayModesCommand() { Instance = this; }

        public static SyncDisplayModesCommand Instance { get; private set; }

        public override string EnglishName => "SyncDisplayModes";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            var oActiveView = doc.Views.ActiveView;
            // With no active view or no display mode there is nothing to copy, so the command
            // returns Nothing and no view is touched.
            if (null == oActiveView)
                return Result.Nothing;

            var oDisplayMode = oActiveView.ActiveViewport.DisplayMode;
            if (null == oDisplayMode)
                return Result.Nothing;

            doc.Views.RedrawEnabled = false;
            foreach (var oView in doc.Views)
            {
                if (null == oView)
                    continue;
                // The active view is assigned its own mode again, which leaves it as it was.
                oView.ActiveViewport.DisplayMode = oDisplayMode;
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
