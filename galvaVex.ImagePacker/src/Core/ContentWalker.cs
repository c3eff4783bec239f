using Rhino;
using Rhino.Render;
using System.Collections.Generic;

namespace galvaVex.ImagePacker.Core
{
    /// <summary>
    /// Every render content in the document, child contents included.
    /// </summary>
    internal static class ContentWalker
    {
        /// <summary>
        /// Depth first gathering, starting from the document's render materials,
        /// environments and textures and going down through all their children.
        /// </summary>
        public static List<RenderContent> All(RhinoDoc p_doc)
        {
            List<RenderContent> rls_all = new List<RenderContent>();
            // Keyed by content id, so a child reached through two parents, or a content listed
            // both as a root and as a child, is added only once across all roots.
            HashSet<System.Guid> rhs_visited = new HashSet<System.Guid>();
            List<RenderContent> rls_roots = new List<RenderContent>();

            foreach (RenderMaterial rcn_material in p_doc.RenderMaterials)
                rls_roots.Add(rcn_material);
            foreach (RenderEnvironment rcn_environment in p_doc.RenderEnvironments)
                rls_roots.Add(rcn_environment);
            foreach (RenderTexture rcn_texture in p_doc.RenderTextures)
                rls_roots.Add(rcn_texture);

            // Roots are gathered first in a fixed order (materials, environments, textures), so a
            // content shared between them is recorded under the first root that reaches it.
            foreach (RenderContent rcn_root in rls_roots)
                Descend(rcn_root, rls_all, rhs_visited);

            return rls_all;
        }

        private static void Descend(RenderContent p_root,
                                    List<RenderContent> p_found,
                                    HashSet<System.Guid> p_visited)
        {
            if (p_root == null)
                return;

            // A real render content does not refer to itself, but a document someone has
            // got wrong could, and the guard is what keeps that from running away.
            Stack<RenderContent> rhs_pending = new Stack<RenderContent>();

            rhs_pending.Push(p_root);

            while (rhs_pending.Count > 0)
            {
                RenderContent rcn_current = rhs_pending.Pop();

                // Checking the id here, not when pushing, is what stops a cycle in the child
                // links: a content already taken is dropped on its second pop.
                if (rcn_current == null || !p_visited.Add(rcn_current.Id))
                    continue;

                p_found.Add(rcn_current);

                // Children are pushed in sibling order and popped in reverse, so within one parent
                // the last sibling is visited first.
                for (RenderContent rcn_child = rcn_current.FirstChild; rcn_child != null;
                     rcn_child = rcn_child.NextSibling)
                    rhs_pending.Push(rcn_child);
            }
        }

        /// <summary>
        /// The file the content refers to, or `null` when the content carries no file.
        /// </summary>
        public static string FileOf(RenderContent p_content)
        {
            // Any exception from reading Filename is treated the same as an empty name, so callers
            // only ever see a path or null.
            try
            {
                string str_path = p_content.Filename;

                return string.IsNullOrEmpty(str_path) ? null : str_path;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Repoints the content's file inside a `BeginChange` / `EndChange` block.
        /// </summary>
        public static bool SetFile(RenderContent p_content, string s_path)
        {
            try
            {
                // Filename is set between BeginChange and EndChange; if the setter throws,
                // EndChange is never reached and false is returned.
                p_content.BeginChange(RenderContent.ChangeContexts.Program);
                p_content.Filename = s_path;
                p_content.EndChange();

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
