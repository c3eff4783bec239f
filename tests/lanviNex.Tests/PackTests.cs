/*
 * Calls PackerEngine.Pack directly on Scene documents and checks its PackResult and the files and
 * links it leaves behind. Pack takes the document, the export folder and the selected file names,
 * where null means every image and an empty array means none. It also takes two flags: in these
 * tests a true fourth flag comes with deleted embedded files and a widened selection, and a true
 * fifth with a saved document. The results are read for errors, copies under free names, relinked
 * contents and materials, skipped or unresolved files, and the backup made before a delete.
 */
using galvaVex.ImagePacker;
using galvaVex.ImagePacker.Core;
using Rhino.DocObjects;
using Xunit;

namespace lanviNex.Tests
{
    public class PackTests
    {
        [Fact]
        public void Pack_RefusesWithoutSavedFileFolderOrImages()
        {
            using var scene = new Scene();
            // An empty folder is refused before images are looked at; with no textures yet, a real
            // folder gets the no-image error.
            Assert.Equal(GL.STR("Select the export folder first"), PackerEngine.Pack(scene.Doc, "", null, false, false).Error);
            Assert.Equal(GL.STR("No image to export"), PackerEngine.Pack(scene.Doc, scene.ExportDir, null, false, false).Error);

            scene.Texture(scene.File(@"src/wood.jpg", 4));
            // A selection that names no file in the document is refused even though wood.jpg
            // exists.
            Assert.Equal(GL.STR("None of the selected images could be exported"),
                         PackerEngine.Pack(scene.Doc, scene.ExportDir, new[] { "other.jpg" }, false, false).Error);

            // an export folder that cannot be made (a file stands in its way)
            string str_blocked = Path.Combine(scene.File(@"blocker", 1), "out");
            // blocker is a 1-byte file, so its "out" subfolder cannot be created; Pack returns an
            // error and an empty Exported list.
            PackResult prl_blocked = PackerEngine.Pack(scene.Doc, str_blocked, null, false, false);
            Assert.NotNull(prl_blocked.Error);
            Assert.Empty(prl_blocked.Exported);

            // With Doc.Path cleared the document counts as unsaved, and the texture link stays on
            // its source.
            scene.Doc.Path = "";
            Assert.Equal(GL.STR("3dm file is not openned"), PackerEngine.Pack(scene.Doc, scene.ExportDir, null, false, false).Error);
            Assert.Equal(scene.PathOf(@"src/wood.jpg"), scene.Doc.RenderTextures.Single().Filename);
        }

        [Fact]
        public void Pack_CopiesLinkedAndBitmapFiles_UnderFreeNames_AndRelinksContentsAndMaterials()
        {
            using var scene = new Scene();
            // Each source gets its own byte count (40, 41, 42, 3), so the contents differ and a
            // byte comparison shows which source a copy came from.
            string str_wood = scene.File(@"src/wood.jpg", 40);
            string str_otherWood = scene.File(@"other/WOOD.jpg", 41);
            string str_stone = scene.File(@"src/stone.png", 42);
            string str_inPlace = scene.File(@"model_Embedded/inplace.jpg", 3);
            // Nothing links this stale stone.png, so the copy of src/stone.png overwrites it
            // rather than taking a new name.
            scene.File(@"model_Embedded/stone.png", 1);                        // left by an earlier run
            var mat = new TestMaterial();
            // A texture held as a material's child is still found; it is one of the three relinked
            // contents.
            var tex1 = new TestTexture(str_wood);
            mat.SetChild(tex1, "diffuse");
            scene.Doc.RenderMaterials.Add(mat);
            // Two contents on one file give a single copy, and both are relinked to it.
            var tex1b = scene.Texture(str_wood);                                  // shares the file
            // WOOD.jpg differs from wood.jpg only in case yet becomes "WOOD (2).jpg", so name
            // clashes are found regardless of case.
            var tex2 = scene.Texture(str_otherWood);                              // same name, other folder
            // Already inside the export folder, so it is counted in AlreadyInPlace and keeps its
            // link.
            var inPlace = scene.Texture(str_inPlace);
            // A path under Program Files counts as SkippedFactory and keeps its link.
            var factory = scene.Texture(@"C:\Program Files\Rhino 8\Render Content\Textures\marble.jpg");
            // gone.png is never written, so its path ends up in Unresolved.
            var gone = scene.Texture(scene.PathOf(@"src/gone.png"));
            // Added to the bitmap table, stone is the one export whose IsEmbedded is true.
            scene.Doc.Bitmaps.AddBitmap(str_stone, false);
            var mtl = new Material();
            // A material with a bitmap texture on wood is the one relinked material; the empty
            // material added next is not counted.
            mtl.SetTexture(new Texture { FileName = str_wood }, TextureType.Bitmap);
            scene.Doc.Materials.Add(mtl);
            scene.Doc.Materials.Add(new Material());

            PackResult prl = PackerEngine.Pack(scene.Doc, scene.ExportDir, null, false, true);

            Assert.Null(prl.Error);
            string out_(string s) => Path.Combine(scene.ExportDir, s);
            // Expected order: the embedded bitmap first, then the linked files, with the
            // free-named copy last.
            Assert.Equal(new[] { out_("stone.png"), out_("wood.jpg"), out_("WOOD (2).jpg") }, prl.Exported.Select(r => r.ExportedPath));
            Assert.Equal(new[] { true, false, false }, prl.Exported.Select(r => r.IsEmbedded));
            Assert.Equal(File.ReadAllBytes(str_stone), File.ReadAllBytes(out_("stone.png")));   // overwritten
            Assert.Equal(File.ReadAllBytes(str_otherWood), File.ReadAllBytes(out_("WOOD (2).jpg")));
            Assert.Equal((1, 1), (prl.AlreadyInPlace, prl.SkippedFactory));

            Assert.Equal(3, prl.RelinkedContents);
            Assert.Equal((out_("wood.jpg"), out_("wood.jpg"), out_("WOOD (2).jpg")), (tex1.Filename, tex1b.Filename, tex2.Filename));
            Assert.Equal(str_inPlace, inPlace.Filename);
            Assert.StartsWith(@"C:\Program Files", factory.Filename);
            Assert.Equal(1, prl.RelinkedMaterials);
            Assert.Equal(out_("wood.jpg"), scene.Doc.Materials[0].GetTextures().Single().FileName);

            Assert.Contains(scene.PathOf(@"src/gone.png"), prl.Unresolved);
            Assert.Equal(scene.Doc.Path, prl.SavedPath);
            // HostSave records the SaveTextures answer Pack typed, which shows the save went
            // through the Save command.
            Assert.Equal(new[] { "_SaveTextures=_No" }, HostSave.Answers);       // saved through the command line
            Assert.False(prl.EmbeddedDeleted);
            Assert.Null(prl.BackupPath);                                            // no delete, no backup
            Assert.True(File.Exists(str_wood));                                     // sources stay
        }

        [Fact]
        public void Pack_LeavesAFileAlreadyInTheFolder_ToItsContent_WhenASameNamedFileIsCopied()
        {
            using var scene = new Scene();
            // The 40-byte source and a 3-byte wood.jpg already in the export folder share a name.
            var other = scene.Texture(scene.File(@"src/wood.jpg", 40));
            string str_inPlace = scene.File(@"model_Embedded/wood.jpg", 3);
            var inPlace = scene.Texture(str_inPlace);

            PackerEngine.Pack(scene.Doc, scene.ExportDir, null, false, false);

            // The in-place file keeps its 3 bytes and its link; the copied source takes the free
            // name "wood (2).jpg".
            Assert.Equal(3, new FileInfo(str_inPlace).Length);
            Assert.Equal(str_inPlace, inPlace.Filename);
            Assert.Equal(Path.Combine(scene.ExportDir, "wood (2).jpg"), other.Filename);
        }

        [Fact]
        public void Pack_OnlySelectedNames_UnlessEmbeddedFilesGo_ThenWidensAndBacksUp()
        {
            using var scene = new Scene();
            var wood = scene.Texture(scene.File(@"src/wood.jpg", 20));
            var stone = scene.Texture(scene.File(@"src/stone.png", 21));

            // Without the delete flag the selection holds: only stone is copied, and wood keeps
            // its src link.
            PackResult prl = PackerEngine.Pack(scene.Doc, scene.ExportDir, new[] { "stone.png" }, false, false);
            Assert.Equal(new[] { "stone.png" }, prl.Exported.Select(r => r.FileName));
            Assert.False(prl.SelectionWidened);
            Assert.Equal(scene.PathOf(@"src/wood.jpg"), wood.Filename);

            // Rewrites model.3dm as 16 bytes so the backup's size tells it apart from the document
            // saved afterwards.
            scene.File(@"model.3dm", 16);                                            // the model as the user saved it
            // Deleting embedded files widens the selection to every image; stone was copied by the
            // call above, so only wood is exported and stone counts as in place.
            prl = PackerEngine.Pack(scene.Doc, scene.ExportDir, new[] { "stone.png" }, true, true);
            Assert.True(prl.SelectionWidened);
            Assert.Equal(new[] { "wood.jpg" }, prl.Exported.Select(r => r.FileName));   // stone is already in place
            Assert.Equal(1, prl.AlreadyInPlace);
            Assert.Equal(Path.Combine(scene.ExportDir, "wood.jpg"), wood.Filename);
            Assert.True(prl.EmbeddedDeleted);
            Assert.Equal(0, prl.EmbeddedLeft);
            // The backup sits beside the model and is named model_Backup_ followed by an 8-digit
            // and a 6-digit stamp.
            Assert.Matches(@"^model_Backup_\d{8}-\d{6}\.3dm$", Path.GetFileName(prl.BackupPath));
            Assert.Equal(scene.Dir, Path.GetDirectoryName(prl.BackupPath));
            Assert.Equal(16, new FileInfo(prl.BackupPath).Length);                // the model as it was before the save
            Assert.NotEqual(16, new FileInfo(scene.Doc.Path).Length);

            // an empty selection is not widened: it selects nothing, and nothing is saved or backed up
            prl = PackerEngine.Pack(scene.Doc, scene.ExportDir, new string[0], true, true);
            Assert.False(prl.SelectionWidened);
            Assert.Equal(GL.STR("None of the selected images could be exported"), prl.Error);
            Assert.Null(prl.BackupPath);
            // model.3dm plus the one backup from the previous call.
            Assert.Equal(2, Directory.GetFiles(scene.Dir).Length);                   // the model and one backup
        }

        [Fact]
        public void Pack_KeepsEmbeddedFiles_WhenAnExportedNameStaysMissing_OrTheBackupFails()
        {
            using var scene = new Scene();
            scene.Texture(scene.File(@"src/wood.jpg", 20));
            // StuckTexture's setter throws, so this content can never be relinked and its stored
            // path stays unresolved.
            var stuck = new StuckTexture { Stored = scene.PathOf(@"lost/wood.jpg") };   // cannot be relinked
            scene.Doc.RenderTextures.Add(stuck);

            // Wood still exports without error, but with one name unresolved the embedded files
            // are kept and no backup is made.
            PackResult prl = PackerEngine.Pack(scene.Doc, scene.ExportDir, null, true, true);
            Assert.Null(prl.Error);
            Assert.Contains(stuck.Stored, prl.Unresolved);
            Assert.False(prl.EmbeddedDeleted);
            Assert.Null(prl.BackupPath);
            Assert.Single(Directory.GetFiles(scene.Dir));                               // no backup beside the model

            // the backup name of this second (and the next ones) is taken: the copy fails, the delete is dropped
            scene.Doc.RenderTextures.Remove(stuck);
            scene.Texture(scene.File(@"src/stone.png", 5));
            // Backup-named files cover this second and the next four, so the name Pack forms is
            // taken even if a few seconds pass before it builds it.
            for (int i = 0; i < 5; i++)
                scene.File(string.Format("model_Backup_{0:yyyyMMdd-HHmmss}.3dm", DateTime.Now.AddSeconds(i)), 1);
            // The failed backup copy sets BackupFailed and cancels the delete.
            prl = PackerEngine.Pack(scene.Doc, scene.ExportDir, null, true, true);
            Assert.True(prl.BackupFailed);
            Assert.Null(prl.BackupPath);
            Assert.False(prl.EmbeddedDeleted);
        }
    }
}
