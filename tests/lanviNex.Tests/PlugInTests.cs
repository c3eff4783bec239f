/*
 * Loads lanviNex.rhp from the test output folder and checks that it registers ImagePacker as a
 * command. It then runs the command on a saved document with one linked image. The command must
 * stop at the licence check without editing the document, changing the texture path or writing any
 * file.
 */
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Xunit;

namespace lanviNex.Tests
{
    public class PlugInTests
    {
        [Fact]
        public void PlugIn_Loads_RegistersImagePacker_AndTheCommandStopsAtTheLicence()
        {
            string str_rhp = Path.Combine(AppContext.BaseDirectory, "lanviNex.rhp");
            Assert.True(File.Exists(str_rhp));

            Assert.True(PlugIn.LoadPlugIn(str_rhp, out Guid id));
            Assert.True(PlugIn.PlugInExists(id, out bool b_loaded, out _) && b_loaded); // OnLoad answered Success
            Assert.IsType<galvaVex.ImagePacker.lanviNex_Plugin>(PlugIn.Find(id));
            Assert.Contains("ImagePacker", PlugIn.GetEnglishCommandNames(id));
            Assert.True(Command.IsCommand("ImagePacker"));

            // on a saved document with a linked image, the command refuses before any dialog or file work
            using var scene = new Scene();
            var tex = scene.Texture(scene.File(@"src/wood.jpg", 32));
            // Clearing the flag lets the later assertion catch any edit the command makes.
            scene.Doc.Modified = false;
            bool b_ok = true;
            string str_out = Kit.Capture(() => b_ok = RhinoApp.RunScript("ImagePacker", false));

            Assert.False(b_ok);
            Assert.Contains("galvaVex does not work in the evaluation version.", str_out);
            Assert.False(scene.Doc.Modified);
            Assert.Equal(scene.PathOf(@"src/wood.jpg"), tex.Filename);
            Assert.False(Directory.Exists(scene.ExportDir));
            // Only the model and its source folder remain, so nothing else was written beside the
            // model.
            Assert.Equal(new[] { "model.3dm", "src" }, Directory.GetFileSystemEntries(scene.Dir).Select(Path.GetFileName).OrderBy(s => s));
        }
    }
}
