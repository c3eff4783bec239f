// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.BitmapTable: bitmaps named by file; export copies the file.
using System;
using System.IO;

namespace Rhino.DocObjects.Tables
{
    public sealed class BitmapTable : Rhino.FileIO.CommonComponentTable<BitmapEntry>
    {
        internal BitmapTable() { }

        /// <summary>Adds a bitmap by its file; true when added (or already there and not replaced).</summary>
        public bool AddBitmap(string bitmapFilename, bool replaceExisting)
        {
            if (string.IsNullOrEmpty(bitmapFilename) || !File.Exists(bitmapFilename)) return false;
            for (int i = 0; i < m_items.Count; i++)
                if (string.Equals(m_items[i].FileName, bitmapFilename, StringComparison.OrdinalIgnoreCase))
                    return true;
            m_items.Add(new BitmapEntry { FileName = bitmapFilename });
            return true;
        }

        /// <summary>Writes the bitmap at the index to the file: a copy of its source file, when that is on disk.</summary>
        public bool ExportToFile(int index, string path)
        {
            var entry = this[index];
            if (entry == null || string.IsNullOrEmpty(path) || !File.Exists(entry.FileName)) return false;
            try { File.Copy(entry.FileName, path, true); return true; }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }
    }
}
