/*
 * Opens a fixed home page through WebLink.Open; unlike the view commands it makes no license check
 * and uses no localization.
 */
using Rhino;
using Rhino.Commands;

namespace galvaVex.UtilityCommands
{
    public class selvaNixHomeCommand : Command
    {
        public selvaNixHomeCommand() { Instance = this; }

        public static selvaNixHomeCommand Instance { get; private set; }

        public override string EnglishName => "selvaNixHome";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            WebLink.Open( "https://www.plugin-docs.example" );
            return Result.Success;
        }
    }
}
