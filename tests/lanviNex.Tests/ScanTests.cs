/*
 * Builds a saved scene whose images are referenced from a material, an environment, loose textures
 * and the bitmap table, then checks what PackerEngine.Scan lists for them. It also checks how
 * ImageResource formats sizes, paths, names and extensions.
 */
using galvaVex.ImagePacker.Core;
using Xunit;

namespace lanviNex.Tests
{
    public class ScanTests
    {
        [Fact]
        public void Scan_ListsFoundMissingAndDuplicateFiles_AndProbesSizesBesideTheModel()
        {
            using var scene = new Scene();
            string str_wood = scene.File(@"src/wood.jpg", 2048);
            string str_otherWood = scene.File(@"other/wood.jpg", 10);
            string str_stone = scene.File(@"src/stone.png", 5);
            scene.File(@"model_embedded_files/cached.png", 7);   // Rhino's own extract folder
            scene.File(@"model_Embedded/packed.png", 9);         // a name already in the export folder

            var mat = new TestMaterial();
            mat.SetChild(new TestTexture(str_wood), "diffuse");
            scene.Doc.RenderMaterials.Add(mat);
            var env = new TestEnvironment();
            env.SetChild(new TestTexture(scene.PathOf(@"src/gone.png")), "background");
            scene.Doc.RenderEnvironments.Add(env);
            scene.Texture(str_wood.Replace("wood.jpg", "WOOD.JPG"));   // the same path in other case
            scene.Texture(str_otherWood);
            // Neither file exists under src, but copies sit in the extract and export folders
            // beside the model, where Scan finds their sizes of 7 and 9 bytes.
            scene.Texture(scene.PathOf(@"src/cached.png"));
            scene.Texture(scene.PathOf(@"src/packed.png"));
            // An empty filename adds no entry.
            scene.Texture("");
            scene.Doc.Bitmaps.AddBitmap(str_stone, false);
            scene.Doc.Bitmaps.AddBitmap(str_otherWood, false);   // name already listed from a content

            List<ImageResource> rls_pool = PackerEngine.Scan(scene.Doc, scene.ExportDir);

            var dic = rls_pool.ToDictionary(r => r.SourcePath, StringComparer.OrdinalIgnoreCase);
            // Six entries: wood, other wood, gone, cached, packed and stone; the case-variant wood
            // path and the repeated bitmap add nothing.
            Assert.Equal(6, rls_pool.Count);
            Assert.Equal(2048, dic[str_wood].Bytes);
            Assert.Equal(10, dic[str_otherWood].Bytes);
            // Two different paths share the file name wood.jpg, and both are kept.
            Assert.Equal(2, rls_pool.Count(r => r.FileName.Equals("wood.jpg", StringComparison.OrdinalIgnoreCase)));
            // A missing file gets Bytes -1 and shows "-" as its size.
            Assert.Equal(-1, dic[scene.PathOf(@"src/gone.png")].Bytes);
            Assert.Equal("-", dic[scene.PathOf(@"src/gone.png")].SizeText);
            Assert.Equal(7, dic[scene.PathOf(@"src/cached.png")].Bytes);
            Assert.Equal(9, dic[scene.PathOf(@"src/packed.png")].Bytes);
            // Stone, known only from the bitmap table, is marked embedded; wood, found through a
            // material, is not.
            Assert.True(dic[str_stone].IsEmbedded);
            Assert.Equal(5, dic[str_stone].Bytes);
            Assert.False(dic[str_wood].IsEmbedded);

            // no saved file: nothing to scan
            scene.Doc.Path = "";
            // With an empty document path, or no document at all, Scan returns an empty list.
            Assert.Empty(PackerEngine.Scan(scene.Doc, scene.ExportDir));
            Assert.Empty(PackerEngine.Scan(null, scene.ExportDir));
        }

        [Fact]
        public void ImageResource_ShowsSizeUnitsNamesAndExtensions()
        {
            // Sizes under 1024 show in bytes, 1536 shows as 1.50 KB and 2 x 1024 x 1024 as 2.00
            // MB; the comma replace lets the check pass where the decimal sign is a comma.
            Assert.Equal("1023 B", new ImageResource { Bytes = 1023 }.SizeText);
            Assert.Equal("1.50 KB", new ImageResource { Bytes = 1536 }.SizeText.Replace(',', '.'));
            Assert.Equal("2.00 MB", new ImageResource { Bytes = 2 * 1024 * 1024 }.SizeText.Replace(',', '.'));

            string str_src = Path.Combine("a", "wood.jpg");
            string str_out = Path.Combine("out", "wood (2).jpg");
            var r = new ImageResource { SourcePath = str_src, FileName = "wood.jpg" };
            Assert.Equal(("a", "wood.jpg", "jpg", "wood"), (r.DisplayPath, r.DisplayName, r.Extension, r.NameWithoutExtension));
            // Once ExportedPath is set, the display path, name and extension follow the exported
            // file.
            r.ExportedPath = str_out;
            Assert.Equal(("out", "wood (2).jpg", "jpg"), (r.DisplayPath, r.DisplayName, r.Extension));

            // A name with no dot, or one that ends in a dot, has an empty extension.
            Assert.Equal("", new ImageResource { FileName = "README" }.Extension);
            Assert.Equal("", new ImageResource { FileName = "dot." }.Extension);
            Assert.Equal(("", ""), (new ImageResource().DisplayPath, new ImageResource().DisplayName));
        }
    }
}
