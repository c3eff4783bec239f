/*
 * Resets the feedback color and the application background to a fixed color, then switches the
 * display mode of every view's active viewport back to the default fill mode, after a license
 * check. Redraw is held off during the loop so the views repaint once.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.Display;
using System.Drawing;

namespace galvaVex.ViewCommands
{
    public class BackgroundColorDefaultCommand : Command
    {
        private static readonly Color RHINO_DEFAULT = Color.FromArgb( 157, 163, 170 );

        public BackgroundColorDefaultCommand() { Instance = this; }

        public static BackgroundColorDefaultCommand Instance { get; private set; }

        public override string EnglishName => "BackgroundColorDefault";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // Feedback is set to black unconditionally, without the lightness test BackgroundColor
            // uses.
            AppearanceSettings.FeedbackColor = Color.Black;

            var oNewColor = RHINO_DEFAULT;
            // Comparing ToArgb values ignores the name a Color carries, so an equal color is not
            // rewritten.
            if (AppearanceSettings.ViewportBackgroundColor.ToArgb() != oNewColor.ToArgb())
                AppearanceSettings.ViewportBackgroundColor = oNewColor;

            doc.Views.RedrawEnabled = false;
            foreach (var oView in doc.Views)
            {
                if (null == oView)
                    continue;

                var oDisplayMode = oView.ActiveViewport.DisplayMode;
                if (null == oDisplayMode)
                    continue;

                // UpdateDisplayMode is what commits the changed attributes to the display mode.
                oDisplayMode.DisplayAttributes.FillMode = DisplayPipelineAttributes.FrameBufferFillMode.DefaultColor;
                DisplayModeDescription.UpdateDisplayMode(oDisplayMode);
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
