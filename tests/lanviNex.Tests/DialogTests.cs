/*
 * Drives the image-packer dialogs on Eto's headless platform. Each test builds a Scene, a
 * temporary folder with a saved model.3dm and image files, and opens DialogMain or
 * DialogAlertDelete on it. Kit.Field reaches the dialogs' private controls by field name. The
 * assertions then read control state, the grid rows and the files and texture links left on disk.
 * If a control field is renamed, Kit.Field's lookup returns null and the test fails with a null
 * reference instead of an assertion.
 */
using Eto.Drawing;
using Eto.Forms;
using galvaVex.ImagePacker.Core;
using galvaVex.ImagePacker.UI;
using ZensaVan.EtoCommonLib.Controls;
using Xunit;

namespace lanviNex.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the headless platform is started before
        /// every test.
        /// </summary>
        public DialogTests() => Eto.Headless.HeadlessPlatform.Start();

        /// <summary>
        /// The grid's DataStore is cast row by row, so any row that is not an ImageResource throws.
        /// </summary>
        static List<ImageResource> Rows(DialogMain dlg) => Kit.Field<GridView>(dlg, "_imagesGrd").DataStore.Cast<ImageResource>().ToList();

        [Fact]
        public void Main_OpensOnTheAutoFolderBesideTheModel_AndTheRadiosSwitchThePath()
        {
            using var scene = new Scene();
            // One 4-byte image under src, which the dialog lists by its bare file name.
            scene.Texture(scene.File(@"src/wood.jpg", 4));
            var dlg = new DialogMain(scene.Doc);
            var txt = Kit.Field<TextBox>(dlg, "_pathTxt");
            var auto = Kit.Field<RadioButtonPlus>(dlg, "_autoCreateRdo");
            var pick = Kit.Field<RadioButtonPlus>(dlg, "_selectPathRdo");

            // The path box opens on model_Embedded beside model.3dm and is grey while the
            // auto-created folder is chosen.
            Assert.Equal(scene.ExportDir, txt.Text);
            Assert.Equal(scene.ExportDir, txt.ToolTip);
            Assert.Equal(Colors.LightSlateGray, txt.TextColor);
            Assert.Equal(new[] { "wood.jpg" }, Rows(dlg).Select(r => r.FileName));

            // Checking the select-path radio clears the auto radio and turns the text black;
            // checking auto again brings back the grey auto folder.
            pick.Checked = true;
            Assert.False(auto.Checked);
            Assert.Equal(Colors.Black, txt.TextColor);
            auto.Checked = true;
            Assert.Equal(Colors.LightSlateGray, txt.TextColor);
            Assert.Equal(scene.ExportDir, txt.Text);

            // a narrow box shows the path middle-ellipsized; the tooltip keeps it whole
            txt.Width = 150;
            // The checks below run after this resize: the shortened text must keep its final
            // model_Embedded segment and be shorter than the full path.
            dlg.Size = new Size(640, 480);
            Assert.Contains("...", txt.Text);
            Assert.EndsWith(Path.DirectorySeparatorChar + "model_Embedded", txt.Text);
            Assert.True(txt.Text.Length < scene.ExportDir.Length);
            Assert.Equal(scene.ExportDir, txt.ToolTip);

            // Only the Closed event sets the flag, so it proves the close button's click closed
            // the shown dialog.
            bool b_closed = false;
            dlg.Closed += (s, e) => b_closed = true;
            dlg.Show();
            Kit.Field<Button>(dlg, "_closeBtn").PerformClick();
            Assert.True(b_closed);

            // an unsaved document has no auto folder and nothing to list
            using var unsaved = new Scene(false);
            // Scene(false) never sets Doc.Path, so there is no model folder to derive the auto
            // path from.
            var dlg2 = new DialogMain(unsaved.Doc);
            Assert.Equal("", Kit.Field<TextBox>(dlg2, "_pathTxt").Text);
            Assert.Empty(Rows(dlg2));
        }

        [Fact]
        public void Main_ExportOnly_PacksTheSelectedRowsIntoTheEmbeddedFolder_AndRescans()
        {
            using var scene = new Scene();
            var wood = scene.Texture(scene.File(@"src/wood.jpg", 4));
            var stone = scene.Texture(scene.File(@"src/stone.png", 5));
            var dlg = new DialogMain(scene.Doc);
            var grid = Kit.Field<GridView>(dlg, "_imagesGrd");
            // FindIndex turns the file name into the row's position, which is what SelectRow
            // takes; only that row is exported.
            grid.SelectRow(Rows(dlg).FindIndex(r => r.FileName == "stone.png"));

            Kit.Field<Button>(dlg, "_exportOnlyBtn").PerformClick();

            Assert.Equal(new[] { "stone.png" }, Directory.GetFiles(scene.ExportDir).Select(Path.GetFileName));
            Assert.Equal(Path.Combine(scene.ExportDir, "stone.png"), stone.Filename);
            Assert.Equal(scene.PathOf(@"src/wood.jpg"), wood.Filename);
            Assert.Equal(scene.ExportDir, Rows(dlg).Single(r => r.FileName == "stone.png").DisplayPath);

            // nothing left to export: an error, and the grid is not rescanned
            var before = grid.DataStore;
            // Both textures leave the document while the old rows stay, so stone.png can still be
            // selected but Pack finds nothing; Assert.Same shows the DataStore is the list held
            // before.
            scene.Doc.RenderTextures.Remove(wood);
            scene.Doc.RenderTextures.Remove(stone);
            grid.SelectRow(Rows(dlg).FindIndex(r => r.FileName == "stone.png"));
            Kit.Field<Button>(dlg, "_exportOnlyBtn").PerformClick();
            Assert.Same(before, grid.DataStore);
        }

        [Fact]
        public void Main_ExportDelete_DoesNothingUnlessTheAlertAnswersYes()
        {
            using var scene = new Scene();
            var wood = scene.Texture(scene.File(@"src/wood.jpg", 4));
            var dlg = new DialogMain(scene.Doc);

            // the headless alert closes without a click on Yes
            Kit.Field<Button>(dlg, "_exportDeleteBtn").PerformClick();

            // No export folder and no relink; Scene.Dir still holds only model.3dm, since wood
            // sits under src, which GetFiles does not search.
            Assert.False(Directory.Exists(scene.ExportDir));
            Assert.Equal(scene.PathOf(@"src/wood.jpg"), wood.Filename);
            Assert.Single(Directory.GetFiles(scene.Dir));
        }

        [Fact]
        public void Alert_OnlyYesConfirms_EnterAndEscapeMeanNo_BackupOfferedByDefault()
        {
            var alert = new DialogAlertDelete();
            var yes = Kit.Field<Button>(alert, "_yesBtn");
            var no = Kit.Field<Button>(alert, "_noBtn");
            var backup = Kit.Field<CheckBoxPlus>(alert, "_backupChk");

            // No is both the default and the abort button, so Enter and Escape both answer No.
            Assert.Same(no, alert.DefaultButton);
            Assert.Same(no, alert.AbortButton);
            Assert.True(alert.BackupRequested);
            Assert.NotNull(Kit.Field<ImageView>(alert, "_alertImg").Image);

            // The Shown handler clicks Yes once the modal dialog is up, so ShowModal returns Yes.
            alert.Shown += (s, e) => yes.PerformClick();
            Assert.Equal(DialogResult.Yes, alert.ShowModal());

            // Clicking No sets Result to Cancel, not to No.
            no.PerformClick();
            Assert.Equal(DialogResult.Cancel, alert.Result);
            backup.Checked = false;
            Assert.False(alert.BackupRequested);
            // An indeterminate (null) check counts as no backup, just like unchecked.
            backup.Checked = null;
            Assert.False(alert.BackupRequested);
        }
    }
}
