/*
 * Checks the command-line report BalanceReport.Write prints for one cube, its early stops on an
 * empty selection and on a non-solid object, and the plug-in's string tables. The strings test
 * gathers every literal key passed to STR from the plug-in's sources with a regex. It then builds
 * a fresh Localizer per culture through the Strings.RegisterAll method, found by reflection, and
 * checks that each key resolves and carries the same placeholder indices as English. Tables
 * switches the current language, so the finally block resets the application language to en-US.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using galvaVex.Physics;
using galvaVex.Physics.Analysis;
using galvaVex.Physics.Commands;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.DocObjects;
using Xunit;
using ZensaVan.Localization;

namespace lorneVo.Tests
{
    /// <summary>The report text, and the strings table it and the form read.</summary>
    public class ReportTests
    {
        [Fact]
        public void Report_WritesEachBodysVerdictMassSupportAndSource()
        {
            using RhinoDoc v_doc = Kit.Doc();
            RhinoObject v_cube = Kit.Box(v_doc, 0, 0, 0, 10, 10, 10);
            Result e_result = Result.Failure;
            // Kit.Output returns what was printed while the lambda ran, so the Result is passed
            // out through the captured variable.
            string s_out = Kit.Output(() => e_result = BalanceReport.Write(v_doc, new[] { v_cube }, new AnalysisOptions()));

            Assert.Equal(Result.Success, e_result);
            // Trimming the '\r' lets exact line matches hold whether the output ends lines with
            // CRLF or LF.
            string[] a_lines = s_out.Split('\n').Select(s => s.TrimEnd('\r')).ToArray();
            Assert.StartsWith("--- BalanceSim: 1 body(ies)   Ground=DominantObject  Bodies=AllAsOne  Accuracy=Exact", a_lines[0]);
            Assert.Equal("1 part(s) had no Density user text — used the default 1 g/cc.", a_lines[1]);
            // For the 10 mm cube the centre of mass is 5 above the middle of its 10 x 10 base, so
            // the tipping angle is atan(5 / 5) = 45 degrees, and the 5 margin matches the distance
            // from that centre's footprint to each base edge.
            Assert.Contains("  STABLE   tipping angle: 45.00 deg   margin: 5.0000", a_lines);
            // 1000 mm^3 is 1 cc, which at the default 1 g/cc gives 1 g.
            Assert.Contains("  Mass 1.0000 g   volume 1000.0000 Millimeters^3", a_lines);
            // The base face is 10 x 10 = 100 mm^2, with contact at its 4 corners.
            Assert.Contains("  Support: face   area 100.0000 Millimeters^2   contact points 4", a_lines);
            Assert.Contains("  Mass is exact, computed from: MeshObject x1", a_lines);
        }

        [Fact]
        public void Report_StopsOnNothingOrOnAnInvalidObject_LeavingOnlyThatSelected()
        {
            using RhinoDoc v_doc = Kit.Doc();
            string s_out = Kit.Output(() => Assert.Equal(Result.Nothing, BalanceReport.Write(v_doc, new RhinoObject[0], new AnalysisOptions())));
            Assert.Equal("Nothing to analyze.", s_out.Trim());

            RhinoObject v_cube = Kit.Box(v_doc, 0, 0, 0, 10, 10, 10);
            RhinoObject v_sheet = Kit.Sheet(v_doc);
            v_cube.Select(true);
            // The cube is selected beforehand, yet after the Cancel only the sheet is selected:
            // Write leaves just the failing object selected.
            s_out = Kit.Output(() => Assert.Equal(Result.Cancel, BalanceReport.Write(v_doc, new[] { v_cube, v_sheet }, new AnalysisOptions())));
            Assert.Contains("1 object(s) are not closed solids.", s_out);
            Assert.Equal(new[] { v_sheet.Id }, v_doc.Objects.GetSelectedObjects(false, false).Select(o => o.Id));
        }

        [Fact]
        public void Strings_EveryCultureResolvesEveryKeyTheCodeUses_WithTheSamePlaceholders()
        {
            // The keys are the literals the plug-in's code passes to STR, read from its sources.
            string s_src = Path.Combine(Root(), "galvaVex.Physics", "src");
            var v_keys = new SortedSet<string>();
            // Files with Localization in their path are skipped, so the string table itself cannot
            // supply keys. The regex takes the first literal argument of STR and, for a
            // conditional argument such as STR(b ? "A" : "B"), both branch literals through the
            // optional second group.
            foreach (string s_file in Directory.GetFiles(s_src, "*.cs", SearchOption.AllDirectories).Where(f => !f.Contains("Localization")))
                foreach (Match v_match in Regex.Matches(File.ReadAllText(s_file), @"\bSTR\((?:[^""();]*\?\s*)?""([^""]+)""(?:\s*:\s*""([^""]+)"")?"))
                    for (int i = 1; i <= 2; i++)
                        if (v_match.Groups[i].Success) v_keys.Add(v_match.Groups[i].Value);
            // A floor on the key count keeps a broken pattern, which would find almost nothing,
            // from letting the test pass with nothing checked.
            Assert.True(v_keys.Count > 200);

            // The Strings type is looked up by name in the assembly that holds GL, and its
            // RegisterAll is invoked through reflection.
            MethodInfo v_register = typeof(GL).Assembly.GetType("galvaVex.Physics.Localization.Strings").GetMethod("RegisterAll");
            Localizer v_english = Tables("en-US", v_register);
            string[] a_cultures = { "en-US", "ko-KR", "ja-JP", "de-DE", "fr-FR", "it-IT", "es-ES", "zh-CN", "zh-TW", "cs-CZ", "pl-PL", "pt-PT", "ru-RU" };
            var v_missing = new List<string>();
            try
            {
                foreach (string s_culture in a_cultures)
                {
                    Localizer v_table = Tables(s_culture, v_register);
                    foreach (string s_key in v_keys)
                    {
                        string s_text = v_table.STR(s_key);
                        // The test treats "No Text" as what STR returns for a key the table does
                        // not hold.
                        if (s_text == "No Text")
                            v_missing.Add(s_culture + ": " + s_key);
                        else if (Placeholders(s_text) != Placeholders(v_english.STR(s_key)))
                            v_missing.Add(s_culture + ": " + s_key + " placeholders");
                    }
                }
            }
            finally { AppearanceSettings.LanguageIdentifier = Localizer.GetLanguageID("en-US"); }
            // Failures are collected rather than asserted one at a time, so a single run lists
            // every culture and key that is missing or mismatched.
            Assert.Empty(v_missing);
        }

        /// <summary>A fresh localizer holding the plug-in's tables, fixed on the culture.</summary>
        private static Localizer Tables(string s_culture, MethodInfo p_register)
        {
            // The language is set before Create, so the new localizer is fixed on that culture.
            // The check below confirms that RegisterAll filled the table.
            Localizer.SetCurrentLanguage(s_culture);
            Localizer v_table = Localizer.Create();
            p_register.Invoke(null, new object[] { v_table });
            Assert.NotEqual("No Text", v_table.STR("Nothing to analyze"));
            return v_table;
        }

        /// <summary>
        /// Compares only the set of indices: "{1:F2} of {0}, {1}" gives "0,1". Format specs,
        /// repeats and order are ignored.
        /// </summary>
        private static string Placeholders(string s_text)
            => string.Join(",", Regex.Matches(s_text, @"\{(\d+)[^}]*\}").Select(m => m.Groups[1].Value).Distinct().OrderBy(s => s));

        private static string Root()
        {
            // Walks up from the test output folder until a folder holding galvaVex.Physics is
            // found.
            string s_dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(s_dir, "galvaVex.Physics"))) s_dir = Path.GetDirectoryName(s_dir);
            return s_dir;
        }
    }
}
