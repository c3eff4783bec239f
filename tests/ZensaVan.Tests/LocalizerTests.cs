/*
 * Checks the localizer's string table. A registered key gives the text of Rhino's current
 * language, falls back to English, and finally gives "No Text". A localizer fixes its language at
 * its first lookup, and formatted lookups fill in arguments. Each Lang tag round-trips through
 * Rhino's language id, RS.LocalID and RCL's language checks. The language is process-wide, so each
 * test puts en-US back, either through Kit.InLanguage or in a finally block.
 */
using Rhino.ApplicationSettings;
using Xunit;
using ZensaVan.Localization;
using ZensaVan.RhinoCommonLib;
using ZensaVan.RhinoScript;

namespace ZensaVan.Tests
{
    public class LocalizerTests
    {
        [Fact]
        public void STR_GivesTextOfRhinoLanguage_ThenEnglish_ThenNoText()
        {
            var v_l = Localizer.Create();
            v_l.RegSTR("Hello", (Lang.en_US, "Hello"), (Lang.ko_KR, "안녕하세요"));
            v_l.RegSTR("Bye", (Lang.en_US, "Bye"));
            // Registering "Hello" again replaces its Korean text, so the lookup below gives "안녕",
            // not the first "안녕하세요".
            v_l.RegSTR("Hello", (Lang.ko_KR, "안녕"));

            Kit.InLanguage(Lang.ko_KR, () =>
            {
                Assert.Equal("안녕", v_l.STR("Hello"));
                Assert.Equal("Bye", v_l.STR("Bye"));
                // A key that was never registered gives the literal "No Text", not null or the key
                // itself.
                Assert.Equal("No Text", v_l.STR("Missing"));
            });
        }

        [Fact]
        public void STR_KeepsTheLanguageOfItsFirstLookup()
        {
            var v_l = Localizer.Create();
            v_l.RegSTR("Yes", (Lang.en_US, "Yes"), (Lang.ja_JP, "はい"));

            Kit.InLanguage(Lang.ja_JP, () => Assert.Equal("はい", v_l.STR("Yes")));

            // Kit.InLanguage has put Rhino back to 1033 (en-US), yet the localizer whose first
            // lookup was in Japanese still answers "はい"; only a localizer created afterwards reads
            // the current language.
            Assert.Equal(1033, AppearanceSettings.LanguageIdentifier);
            Assert.Equal("はい", v_l.STR("Yes"));
            var v_fresh = Localizer.Create();
            v_fresh.RegSTR("Yes", (Lang.en_US, "Yes"), (Lang.ja_JP, "はい"));
            Assert.Equal("Yes", v_fresh.STR("Yes"));
        }

        [Fact]
        public void STR_WithArguments_FormatsTheLocalizedText()
        {
            var v_l = Localizer.Create();
            v_l.RegSTR("Count", (Lang.en_US, "{0} of {1}"), (Lang.de_DE, "{0} von {1}"));

            Kit.InLanguage(Lang.de_DE, () => Assert.Equal("2 von 5", v_l.STR("Count", 2, 5)));
            Assert.Equal("No Text", v_l.STR("Missing", 1));
            // "Count" has two placeholders but only one argument is given, so formatting fails
            // with FormatException instead of leaving a placeholder.
            Assert.Throws<FormatException>(() => v_l.STR("Count", 2));
        }

        [Fact]
        public void LanguageTable_EveryLangTagSetsRhinosLanguageAndReadsBack()
        {
            var a_tags = typeof(Lang).GetFields().Select(f => (string)f.GetRawConstantValue()).ToList();
            // Lang is expected to hold exactly 14 tag constants, so adding a language means
            // changing this count.
            Assert.Equal(14, a_tags.Count);
            try
            {
                foreach (string s_tag in a_tags)
                {
                    Localizer.SetCurrentLanguage(s_tag);
                    Assert.Equal(Localizer.GetLanguageID(s_tag), AppearanceSettings.LanguageIdentifier);
                    Assert.Equal(s_tag, Localizer.GetCurrentLanguageTag());
                    Assert.Equal(AppearanceSettings.LanguageIdentifier, RS.LocalID());
                }

                // An unknown tag has id 0 and leaves the language as it was.
                Assert.Equal(0, Localizer.GetLanguageID("xx-XX"));
                Localizer.SetCurrentLanguage("xx-XX");
                // The last tag the loop set was ru-RU, which is why it is still current after the
                // unknown tag.
                Assert.Equal(Lang.ru_RU, Localizer.GetCurrentLanguageTag());

                Localizer.SetCurrentLanguage(Lang.ko_KR);
                Assert.True(RCL.IsKorean());
                Assert.False(RCL.IsEnglish() || RCL.IsJapanese());
                Localizer.SetCurrentLanguage(Lang.ja_JP);
                Assert.True(RCL.IsJapanese());
            }
            finally
            {
                // Restores en-US even when an assertion fails, so later tests in the same process
                // do not run in another language.
                Localizer.SetCurrentLanguage(Lang.en_US);
            }
            Assert.True(RCL.IsEnglish());
        }
    }
}
