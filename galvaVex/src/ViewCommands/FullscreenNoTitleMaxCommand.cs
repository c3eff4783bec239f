/*
 * Toggles a bare fullscreen viewport: entering maximizes the active view, hides its title, grid
 * and axes and runs the Fullscreen macro with every panel hidden; leaving shows those viewport
 * items again and runs the plain Fullscreen macro.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;

namespace galvaVex.ViewCommands
{
    /// <summary>
    /// ScriptRunner style lets the command run the Fullscreen macro from inside RunCommand.
    /// </summary>
    [CommandStyle( Style.ScriptRunner )]
    public class FullscreenNoTitleMaxCommand : Command
    {
        private const string MACRO_OFF = "-_Fullscreen _Enter";
        private const string MACRO_ON  = "-_Fullscreen _ShowLayer=_No _ShowCommand=_No _ShowStatus=_No _ShowProperties=_No _ShowMenu=_No _ShowTitle=_No _ShowFloating=_No _DisableEscape=_Yes _Enter";

        public FullscreenNoTitleMaxCommand() { Instance = this; }

        public static FullscreenNoTitleMaxCommand Instance { get; private set; }

        public override string EnglishName => "FullscreenNoTitleMax";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Read before anything changes, so every later step follows the state at launch.
            bool b_inFullScreen = RhinoApp.InFullScreen();

            var oActiveView = doc.Views.ActiveView;
            if (null == oActiveView)
                return Result.Failure;

            doc.Views.RedrawEnabled = false;

            if (!b_inFullScreen && !oActiveView.Maximized)
                oActiveView.Maximized = true;

            // Leaving fullscreen turns title, grid and axes on whatever they were before, and the
            // view stays maximized.
            oActiveView.TitleVisible = b_inFullScreen;

            var oViewport = oActiveView.ActiveViewport;
            if ( null != oViewport )
            {
                oViewport.ConstructionGridVisible = b_inFullScreen;
                oViewport.ConstructionAxesVisible = b_inFullScreen;
                oViewport.WorldAxesVisible = b_inFullScreen;
            }

            doc.Views.RedrawEnabled = true;

            Macro.Run( b_inFullScreen ? MACRO_OFF : MACRO_ON, false );

            return Result.Success;
        }
    }
}
