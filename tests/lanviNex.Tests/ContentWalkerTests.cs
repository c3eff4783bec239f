/*
 * Checks ContentWalker on documents built from test render contents. All must return each
 * material, environment and texture, with their children, exactly once, even when a child is also
 * a root or a child chain loops back to its ancestor. FileOf and SetFile must answer null or
 * false, not throw, for contents with no file, a Filename that cannot be set, or one that fails to
 * read.
 */
using galvaVex.ImagePacker.Core;
using Rhino.Render;
using Xunit;

namespace lanviNex.Tests
{
    public class ContentWalkerTests
    {
        [Fact]
        public void All_WalksMaterialsEnvironmentsTexturesAndChildren_EachOnce()
        {
            using var scene = new Scene();
            var m = new TestMaterial { Name = "M" };
            var a = new TestTexture { Name = "A" };
            var b = new TestTexture { Name = "B" };
            var c = new TestTexture { Name = "C" };
            var e = new TestEnvironment { Name = "E" };
            var d = new TestTexture { Name = "D" };
            var t = new TestTexture { Name = "T" };
            m.SetChild(a, "a");
            m.SetChild(b, "b");
            b.SetChild(c, "c");
            e.SetChild(d, "d");
            scene.Doc.RenderTextures.Add(a);       // a child listed as a root too
            scene.Doc.RenderTextures.Add(t);
            scene.Doc.RenderEnvironments.Add(e);
            scene.Doc.RenderMaterials.Add(m);
            c.SetChild(m, "loop");                  // a broken document: the material is its own grandchild's child

            // M comes first, then its last child B, then B's child C, then A; the loop back to M
            // and A's own root entry are skipped as already seen.
            List<RenderContent> rls_all = ContentWalker.All(scene.Doc);

            // materials, then environments, then textures; depth first, last sibling first
            Assert.Equal("M B C A E D T", string.Join(" ", rls_all.Select(x => x.Name)));
        }

        [Fact]
        public void FileOf_And_SetFile_AnswerPlainlyOnEmptyAndFailingContents()
        {
            var tex = new TestTexture();
            Assert.Null(ContentWalker.FileOf(tex));
            tex.Filename = "";
            Assert.Null(ContentWalker.FileOf(tex));

            Assert.True(ContentWalker.SetFile(tex, "/x/wood.jpg"));
            Assert.Equal("/x/wood.jpg", ContentWalker.FileOf(tex));

            // StuckTexture throws on any Filename write, so SetFile reports false; once reading
            // throws as well, FileOf gives null.
            var stuck = new StuckTexture { Stored = "/x/stone.png" };
            Assert.Equal("/x/stone.png", ContentWalker.FileOf(stuck));
            Assert.False(ContentWalker.SetFile(stuck, "/y/stone.png"));
            stuck.ThrowOnRead = true;
            Assert.Null(ContentWalker.FileOf(stuck));
        }
    }
}
