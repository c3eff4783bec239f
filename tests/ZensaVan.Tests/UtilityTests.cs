/*
 * Exercises two helpers: a settings store kept as an INI-style text file, and a wrapper that runs
 * an action inside one undo record of a document. The settings tests write through SaveSetting,
 * read back through GetSetting with a typed default, and then compare the exact lines of the file.
 * The undo test watches the document's recording state from inside and outside the action.
 */
using System.Globalization;
using Rhino;
using Xunit;
using ZensaVan.Utilities;
using ZensaVan.Wrapper;

namespace ZensaVan.Tests
{
    public class UtilityTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each Fact, so every test gets its own fresh
        /// folder and Dispose removes it afterwards.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "zv-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The check matters because some tests never create the folder, and deleting a folder
            // that is not there would throw.
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void Settings_WrittenValuesReadBackByAFreshRead()
        {
            // The "sub" folder does not exist yet, so the first save only succeeds if SaveSetting
            // creates the missing folders.
            string s_ini = Path.Combine(_dir, "sub", "galvaVex.ini");
            var v_culture = CultureInfo.CurrentCulture;
            // Numbers are written the same whatever the culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(UTL.SaveSetting(s_ini, "Align", "Snap", true));
                Assert.True(UTL.SaveSetting(s_ini, "Align", "Count", 42));
                Assert.True(UTL.SaveSetting(s_ini, "Render", "Gamma", 2.2));
                Assert.True(UTL.SaveSetting(s_ini, "Align", "Name", "left edge"));
                // Count is written a second time here, so the read below must return 7, not 42.
                Assert.True(UTL.SaveSetting(s_ini, "Align", "Count", 7));
            }
            finally
            {
                // Restored in finally so the German culture cannot leak into later tests, even if
                // a save throws.
                CultureInfo.CurrentCulture = v_culture;
            }

            Assert.True(UTL.GetSetting(s_ini, "Align", "Snap", false));
            Assert.Equal(7, UTL.GetSetting(s_ini, "Align", "Count", 0));
            Assert.Equal(2.2, UTL.GetSetting(s_ini, "Render", "Gamma", 0.0));
            Assert.Equal("left edge", UTL.GetSetting(s_ini, "Align", "Name", ""));
            // A key written again is replaced in place; a new key joins its own section.
            Assert.Equal(new[] { "[Align]", "Snap=True", "Count=7", "Name=left edge", "[Render]", "Gamma=2.2" }, File.ReadAllLines(s_ini));
        }

        [Fact]
        public void Settings_DefaultsWhenFileSectionOrKeyIsMissingOrTheValueIsNoneOfTheType()
        {
            // No file exists yet, so both reads must fall back to the given default.
            string s_ini = Path.Combine(_dir, "galvaVex.ini");
            Assert.Equal("d", UTL.GetSetting(s_ini, "A", "k", "d"));
            Assert.True(UTL.GetSetting(s_ini, "A", "k", true));

            Directory.CreateDirectory(_dir);
            // "1,5" uses a comma, so under invariant parsing it is not a double, and the default
            // 0.5 comes back.
            File.WriteAllLines(s_ini, new[] { "[A]", "n=abc", "f=1,5", "b=maybe", "[B]", "k=x" });
            Assert.Equal(3, UTL.GetSetting(s_ini, "A", "n", 3));
            Assert.Equal(0.5, UTL.GetSetting(s_ini, "A", "f", 0.5));
            Assert.False(UTL.GetSetting(s_ini, "A", "b", false));
            // Key k exists only under [B], so asking for it under [A] finds nothing.
            Assert.Equal("d", UTL.GetSetting(s_ini, "A", "k", "d"));
            Assert.Equal("d", UTL.GetSetting(s_ini, "C", "k", "d"));
            Assert.Equal("x", UTL.GetSetting(s_ini, "B", "k", "d"));

            // A file that cannot be written: the path is a folder.
            Assert.False(UTL.SaveSetting(_dir, "A", "k", 1));
        }

        [Fact]
        public void PerformUndoableAction_RunsTheActionInsideOneUndoRecord()
        {
            // The action captures this document, which is the one whose recording state is checked
            // before, during and after the call.
            var v_doc = RhinoDoc.Create(null);
            uint n_record = 0;

            WRP.PerformUndoableAction("Add points", () =>
            {
                Assert.True(v_doc.UndoRecordingIsActive);
                n_record = v_doc.CurrentUndoRecordSerialNumber;
                v_doc.Objects.AddPoint(Rhino.Geometry.Point3d.Origin);
            });

            // A non-zero serial number read inside the action shows that a record was open while
            // it ran.
            Assert.NotEqual(0u, n_record);
            Assert.False(v_doc.UndoRecordingIsActive);
            Assert.Equal(1, v_doc.Objects.Count);

            // The record is closed even when the action fails.
            Assert.Throws<InvalidOperationException>(() => WRP.PerformUndoableAction("Fail", () => throw new InvalidOperationException()));
            Assert.False(v_doc.UndoRecordingIsActive);
        }
    }
}
