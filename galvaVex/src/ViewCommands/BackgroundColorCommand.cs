/*
 * Lets the user pick a viewport background color and applies it as a solid fill to the display
 * mode of every view's active viewport, after a license check. The feedback color is switched to
 * black or white by the chosen color's lightness so it stays readable against it.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.Display;
using Rhino.UI;

namespace galvaVex.ViewCommands
{
    public class BackgroundColorCommand : Command
    {
        public BackgroundColorCommand() { Instance = this; }

        public static BackgroundColorCommand Instance { get; private set; }

        public override string EnglishName => "BackgroundColor";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            var oBackgroundColor = AppearanceSettings.ViewportBackgroundColor;
            // The dialog starts on the application's background color; cancelling leaves every
            // setting untouched.
            if (!Dialogs.ShowColorDialog(ref oBackgroundColor))
                return Result.Cancel;

            var oNewColor = new ColorHSL(oBackgroundColor);
            // A gray at lightness exactly 0.5 counts as light and gets black feedback.
            bool bLightColor = (0.5 <= oNewColor.L);
            AppearanceSettings.FeedbackColor = (bLightColor ? System.Drawing.Color.Black : System.Drawing.Color.White);

            // Redraw stays off while the modes are rewritten so all views repaint once at the end.
            doc.Views.RedrawEnabled = false;
            foreach (var oView in doc.Views)
            {
                if (null == oView)
                    continue;

                var oDisplayMode = oView.ActiveViewport.DisplayMode;
                if (null == oDisplayMode)
                    continue;

                oDisplayMode.DisplayAttributes.FillMode = DisplayPipelineAttributes.FrameBufferFillMode.SolidColor;
                oDisplayMode.DisplayAttributes.SetFill(oBackgroundColor);
                DisplayModeDescription.UpdateDisplayMode(oDisplayMode);
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
