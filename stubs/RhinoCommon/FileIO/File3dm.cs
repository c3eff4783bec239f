// Stand-in for RhinoCommon's Rhino.FileIO.File3dm: no 3dm reader here, so a read file holds nothing.
using System.Collections.Generic;

namespace Rhino.FileIO
{
    public class File3dm : System.IDisposable
    {
        readonly List<File3dmEmbeddedFile> m_embedded = new List<File3dmEmbeddedFile>();

        public File3dm() { }

        /// <summary>An empty model for an existing file (its contents are not parsed); null when the file is missing.</summary>
        public static File3dm Read(string path)
        {
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path)) return null;
            return new File3dm();
        }

        public IEnumerable<File3dmEmbeddedFile> EmbeddedFiles => m_embedded.ToArray();

        public void Dispose() { }
    }

    public class File3dmEmbeddedFile
    {
        internal File3dmEmbeddedFile() { }
        public string Filename { get; internal set; } = "";
        public bool SaveToFile(string path) => false;
    }
}
