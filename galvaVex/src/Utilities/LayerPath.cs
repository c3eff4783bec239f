/*
 * Returns the index of the layer at a "::"-separated full path, creating each missing level under
 * the one before it; null or empty input gives -1. For "A::B::C" with only A present, B is added
 * under A, C under B, and C's index is returned.
 */
using Rhino;
using Rhino.DocObjects;

namespace galvaVex.Utilities
{
    internal static class LayerPath
    {
        public const string SEPARATOR = "::";

        public static int Ensure(RhinoDoc doc, string s_fullPath)
        {
            if (string.IsNullOrEmpty(s_fullPath)) return -1;

            int n_existing = doc.Layers.FindByFullPath(s_fullPath, -1);
            if (n_existing >= 0) return n_existing;

            string[] a_parts = s_fullPath.Split(new string[] { SEPARATOR }, System.StringSplitOptions.None);
            int n_parentIndex = -1;
            string s_accum = null;

            for (int i = 0; i < a_parts.Length; i++)
            {
                string s_part = a_parts[i];
                // An empty segment, as in "A::::B" or a leading "::", returns -1; levels already
                // created before it remain in the document.
                if (string.IsNullOrEmpty(s_part)) return -1;
                s_accum = s_accum == null ? s_part : s_accum + SEPARATOR + s_part;

                int n_index = doc.Layers.FindByFullPath(s_accum, -1);
                if (n_index < 0)
                {
                    Layer v_layer = new Layer { Name = s_part };
                    if (n_parentIndex >= 0)
                    {
                        Layer v_parent = doc.Layers[n_parentIndex];
                        if (v_parent != null)
                            v_layer.ParentLayerId = v_parent.Id;
                    }

                    n_index = doc.Layers.Add(v_layer);
                    if (n_index < 0) return -1;
                }

                n_parentIndex = n_index;
            }

            return n_parentIndex;
        }
    }
}
