/*
 * Tests for the friction and density tables, which the tests read and write in one shared ini file
 * through UTL settings calls. Each test edits the stored keys, calls Invalidate before reading
 * back so the tables re-read the file, and restores the keys in a finally block so that later
 * tests start from a known state.
 */
using galvaVex.Physics.Analysis;
using Xunit;
using ZensaVan.Utilities;

namespace lorneVo.Tests
{
    /// <summary>The friction and density tables, kept in galvaVex.ini where their code says.</summary>
    public class TableTests
    {
        /// <summary>
        /// The friction tests also read and write their section through this density-table path, so
        /// both tables share one file.
        /// </summary>
        private static string Ini => MaterialDensityTable.IniPath;

        [Fact]
        public void FrictionTable_Save_SkipsBlankAndRepeatedNames_GuardsTheSeparator_RefusesOverlongText()
        {
            try
            {
                Assert.True(MaterialFrictionTable.Save(new[]
                {
                    new KeyValuePair<string, double>(" Oak ", 0.12345),
                    new KeyValuePair<string, double>("oak", 0.9),
                    new KeyValuePair<string, double>("  ", 0.3),
                    new KeyValuePair<string, double>("A//B", 0.2),
                }));
                // The stored text keeps input order: " Oak " is trimmed and rounded to 0.123,
                // "oak" repeats it case-insensitively and is dropped, the blank name is skipped,
                // and "//" inside a name becomes "/".
                Assert.Equal("Oak:0.123//A/B:0.2", UTL.GetSetting(Ini, "material friction", "material", ""));
                // All() returns keys sorted, unlike the stored order.
                Assert.Equal(new[] { "A/B", "Oak" }, MaterialFrictionTable.All().Select(p => p.Key));
                Assert.True(MaterialFrictionTable.TryGetFriction("OAK", out double f_oak));
                Assert.Equal(0.123, f_oak);

                // More than 8000 characters is refused and the stored table stays as it was.
                var v_long = Enumerable.Range(0, 1000).Select(i => new KeyValuePair<string, double>("Material" + i, 0.5));
                // A thousand entries of about fifteen characters each, with their separators, come
                // to well over 8000 characters.
                Assert.False(MaterialFrictionTable.Save(v_long));
                Assert.Equal(2, MaterialFrictionTable.Count);
            }
            finally { MaterialFrictionTable.Save(MaterialFrictionTable.Defaults()); }
        }

        [Fact]
        public void FrictionTable_EnsureDefaults_MovesTheLegacyValuesOver_AndReadsThemMeanwhile()
        {
            try
            {
                UTL.SaveSetting(Ini, "material friction", "material", "");
                // Of these, "Bad:abc" cannot be parsed and "Steep:12" is not kept, while "Cork:
                // 0.5" loses its space.
                UTL.SaveSetting(Ini, "weightdensity", "friction", "Felt:0.7//Bad:abc//Steep:12//Cork: 0.5");
                MaterialFrictionTable.Invalidate();
                // An empty current section falls back to the legacy key when read.
                Assert.True(MaterialFrictionTable.TryGetFriction("felt", out double f_felt));
                Assert.Equal(0.7, f_felt);

                Assert.True(MaterialFrictionTable.EnsureDefaults());
                Assert.Equal("Felt:0.7//Cork:0.5", UTL.GetSetting(Ini, "material friction", "material", ""));
                Assert.False(MaterialFrictionTable.TryGetFriction("Steel", out _));
            }
            finally { MaterialFrictionTable.Save(MaterialFrictionTable.Defaults()); }
        }

        [Fact]
        public void DensityTable_PairsNamesAndDensitiesByPosition()
        {
            try
            {
                // Pairs by position: Foam gets "abc" and the blank name gets 2, so both go;
                // "steel" takes 7.9 but the first spelling "Steel" stays as the name; "Extra" has
                // no sixth density.
                UTL.SaveSetting(Ini, "weightdensity", "material", "Steel//Foam// //Wood//steel//Extra");
                UTL.SaveSetting(Ini, "weightdensity", "density", "7.85//abc//2//0.6//7.9");
                MaterialDensityTable.Invalidate();

                // Unreadable densities and blank names drop only their pair; the later repeat wins;
                // the name past the shorter list is dropped.
                Assert.Equal(new[] { "Steel", "Wood" }, MaterialDensityTable.Names());
                Assert.True(MaterialDensityTable.TryGetDensity(" STEEL ", out double f_steel));
                Assert.Equal(7.9, f_steel);
                Assert.False(MaterialDensityTable.TryGetDensity("Foam", out _));
            }
            finally
            {
                UTL.SaveSetting(Ini, "weightdensity", "material", "");
                MaterialDensityTable.Invalidate();
            }
        }
    }
}
