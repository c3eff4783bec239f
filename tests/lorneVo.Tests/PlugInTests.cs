using galvaVex.Physics.Analysis;
using Rhino;
using Rhino.PlugIns;
using Xunit;
using ZensaVan.Utilities;

namespace lorneVo.Tests
{
    public class PlugInTests
    {
        /// <summary>The loader loads a plug-in once per process, so both jobs of the load are seen here.</summary>
        [Fact]
        public void PlugIn_Loads_SeedsTheDefaultFrictionTable_AndBalanceSimStopsAtTheLicence()
        {
            File.Delete(MaterialFrictionTable.IniPath);
            MaterialFrictionTable.Invalidate();
            Assert.Equal(0, MaterialFrictionTable.Count);

            Assert.True(PlugIn.LoadPlugIn(Path.Combine(AppContext.BaseDirectory, "lorneVo.rhp"), out Guid v_id));
            Assert.Equal(new Guid("1bbbca76-9972-4029-a799-d6b9aa5c0a1e"), v_id);
            Assert.True(PlugIn.PlugInExists(v_id, out bool b_loaded, out _) && b_loaded);
            Assert.Contains("BalanceSim", PlugIn.GetEnglishCommandNames(v_id));

            // OnLoad wrote the built-in table into galvaVex.ini, where the table reads it back.
            Assert.Equal(Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini"), MaterialFrictionTable.IniPath);
            Assert.Equal(MaterialFrictionTable.Defaults().Count, MaterialFrictionTable.Count);
            Assert.True(MaterialFrictionTable.TryGetFriction(" ptfe(teflon) ", out double f_ptfe));
            Assert.Equal(0.05, f_ptfe);
            // Seeding again changes nothing: the defaults stay in place.
            Assert.False(MaterialFrictionTable.EnsureDefaults());
            MaterialFrictionTable.Invalidate();
            Assert.Equal(MaterialFrictionTable.Defaults().Count, MaterialFrictionTable.Count);

            bool b_ok = true;
            string s_out = Kit.Output(() => b_ok = RhinoApp.RunScript("BalanceSim", false));
            Assert.False(b_ok);
            Assert.Contains("galvaVex does not work in the evaluation version.", s_out);
        }
    }
}
