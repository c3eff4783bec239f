using galvaVex.Physics.Localization;
using ZensaVan.Localization;

namespace galvaVex.Physics
{
    static partial class GL
    {
        /// <summary>
        /// Static constructor to create the Localizer instance and register localization strings with it.
        /// </summary>
        static GL()
        {
            // The Localizer must exist before strings are registered into it; the static
            // constructor runs before L or STR is first used.
            L = Localizer.Create();
            RegisterLocalization();
        }

        /// <summary>
        /// Registers all localization strings by delegating to the Strings catalog.
        /// </summary>
        static void RegisterLocalization()
        {
            Strings.RegisterAll(L);
        }
    }
}
