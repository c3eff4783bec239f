/*
 * Opens the online help page in the culture chosen by the localizer. The constructor registers the
 * localized help address, and RunCommand only looks it up under the "help url" key and hands it to
 * WebLink.Open, so registration must come before any run.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using ZensaVan.Localization;

namespace galvaVex.UtilityCommands
{
    public class galvaVexHelpCommand : Command
    {
        /// <summary>
        /// Field initializers run before the constructor body, so L already exists when
        /// RegisterLocalization fills it.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        public galvaVexHelpCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static galvaVexHelpCommand Instance { get; private set; }

        public override string EnglishName => "galvaVexHelp";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            WebLink.Open( L.STR("help url") );
            // Success is returned as soon as WebLink.Open returns; nothing about the opened page
            // is checked.
            return Result.Success;
        }

        private void RegisterLocalization()
        {
            // Of the 14 cultures, only ko-KR maps to a different page; the other 13 share one
            // English help page.
            L.RegSTR("help url",
                ( "en-US", "https://www.plugin-docs.example/help_en/index.html" ),
                ( "ko-KR", "https://www.plugin-docs.example/help/index.html" ),
                ( "ja-JP", "https://www.plugin-docs.example/help_en/index.html" ),
                ( "zh-CN", "https://www.plugin-docs.example/help_en/index.html" ),
                ( "zh-TW", "https://www.plugin-docs.example/help_en/index.html" ),
                ( "fr-FR", "https://www.plugin-docs.example/help_en/index.html" ),
                ( "de-DE", "https://www.plugin-docs.example/help_en/index.html" ),
                ( "it-IT", "https://www.plugin-docs.example/help_en/index.html" ),
                ( "es-ES", "https://www.plugin-docs.example/help_en/index.html" ),
                ( "cs-CZ", "https://www.plugin-docs.example/help_en/index.html" ),
                ( "pl-PL", "https://www.plugin-docs.example/help_en/index.html" ),
                ( "pt-PT", "https://www.plugin-docs.example/help_en/index.html" ),
                ( "pt-BR", "https://www.plugin-docs.example/help_en/index.html" ),
                ( "ru-RU", "https://www.plugin-docs.example/help_en/index.html" )
            );
        }
    }
}
