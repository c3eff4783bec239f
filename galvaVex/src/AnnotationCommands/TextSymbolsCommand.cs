/*
 * Shows the symbols palette form once the license check passes, and returns Success as soon as
 * ShowSingle returns.
 */
using ZensaVan.Localization;
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;

namespace galvaVex.AnnotationCommands
{
    // A small palette of common symbols for annotations.

    public class TextSymbolsCommand : Command
    {
        public TextSymbolsCommand()
            {
                // Instance keeps the most recently constructed command.
                Instance = this;
            }

        public static TextSymbolsCommand Instance { get; private set; }
        public override string EnglishName => "TextSymbols";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A failed license check cancels before any form is shown.
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            TextSymbolsForm.ShowSingle();
            return Result.Success;
        }
    }
}
