/*
 * Stores translations in one flat dictionary keyed "tag:key" and returns the one matching Rhino's
 * current language, falling back to en-US. A fixed table maps language tags to Windows LCIDs for
 * reading and setting that Rhino language. The culture is resolved on the first STR call and
 * cached in the instance.
 */
using Rhino.ApplicationSettings;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace ZensaVan.Localization
{
    public class Localizer
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
        private CultureInfo _culture;

        public static Localizer Create()
        {
            return new Localizer();
        }

        /// <summary>
        /// Each tuple is (language tag, text); re-registering the same tag and key overwrites.
        /// Example: RegSTR("Hi", ("ko-KR", "안녕")) stores the text under "ko-KR:Hi".
        /// </summary>
        public void RegSTR(string s_key, params (string, string)[] v_translation)
        {
            foreach (var translation in v_translation)
            {
                _texts[translation.Item1 + ":" + s_key] = translation.Item2;
            }
        }

        /// <summary>
        /// Retrieves the localized string for the specified key.
        /// </summary>
        /// <param name="s_key">The key used to identify the string.</param>
        /// <returns>The localized string corresponding to the provided key.</returns>
        public string STR(string s_key)
        {
            // Resolved once and never reset, so a language change made later through
            // SetCurrentLanguage is not seen by this instance.
            if (_culture is null)
            {
                int currentLanagueID = AppearanceSettings.LanguageIdentifier;
                _culture = new CultureInfo(currentLanagueID);
            }

            string text;
            string key = _culture.Name + ":" + s_key;

            if (_texts.TryGetValue(key, out text))
            {
                return text;
            }

            // Fallback: a key missing for the current language but registered for en-US returns
            // the English text.
            key = "en-US:" + s_key;

            if (_texts.TryGetValue(key, out text))
            {
                return text;
            }

            // A key registered for neither language yields this fixed placeholder, never null or
            // the key itself.
            return "No Text";
        }

        public string STR(string s_key, params object[] p_args)
        {
            // The looked-up text is the format string, so placeholders like {0} must be in every
            // translation; an unknown key formats "No Text" and ignores the arguments.
            return string.Format(this.STR(s_key), p_args);
        }

        /// <summary>
        /// Language tag to Windows LCID, e.g. "ko-KR" maps to 1042; tags outside this table are
        /// unsupported.
        /// </summary>
        private static readonly Dictionary<string, int> LANGUAGE_IDS = new Dictionary<string, int>
        {
            { "en-US", 1033 },
            { "ko-KR", 1042 },
            { "ja-JP", 1041 },
            { "zh-CN", 2052 },
            { "zh-TW", 1028 },
            { "fr-FR", 1036 },
            { "de-DE", 1031 },
            { "it-IT", 1040 },
            { "es-ES", 3082 },
            { "cs-CZ", 1029 },
            { "pl-PL", 1045 },
            { "pt-PT", 2070 },
            { "pt-BR", 1046 },
            { "ru-RU", 1049 }
        };

        public static int GetLanguageID(string s_languageTag)
        {
            int languageID;
            if (LANGUAGE_IDS.TryGetValue(s_languageTag, out languageID))
            {
                return languageID;
            }
            // Zero signals an unknown tag, so callers comparing it with Rhino's identifier simply
            // get no match.
            return 0;
        }

        public static string GetCurrentLanguageTag()
        {
            var currentCulture = new CultureInfo(AppearanceSettings.LanguageIdentifier);

            return currentCulture.Name;
        }

        /// <summary>
        /// Tags not in LANGUAGE_IDS leave the Rhino setting unchanged without any error.
        /// </summary>
        public static void SetCurrentLanguage(string s_languageTag)
        {
            int languageID;
            if (LANGUAGE_IDS.TryGetValue(s_languageTag, out languageID))
            {
                AppearanceSettings.LanguageIdentifier = languageID;
            }
        }
    }
}
