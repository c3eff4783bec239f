using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Render;
using System;
using System.Collections.Generic;
using System.IO;

namespace galvaVex.ImagePacker.Core
{
    /// <summary>
    /// One row in packed images list.
    /// </summary>
    public class ImageResource
    {
        public string SourcePath { get; set; }       // full path taken from 3dm file

        public string FileName { get; set; }         // file name of SourcePath

        public bool IsEmbedded { get; set; }         // is it embedded to 3dm file?

        public string ExportedPath { get; set; }     // new file path (only if exported)

        public long Bytes { get; set; } = -1;        // file size in bytes / -1 = not available (searching file failed)

        /// <summary>
        /// Bytes written with the largest unit that keeps the number >= 1.
        /// </summary>
        public string SizeText
        {
            get
            {
                if (Bytes < 0)
                    return "-";

                double dbl_kb = Bytes / 1024.0;
                double dbl_mb = dbl_kb / 1024.0;

                if (dbl_mb >= 1.0)
                    return string.Format("{0:F2} MB", dbl_mb);
                if (dbl_kb >= 1.0)
                    return string.Format("{0:F2} KB", dbl_kb);

                return string.Format("{0} B", Bytes);
            }
        }

        public string DisplayPath
        {
            get
            {
                string str_path = ExportedPath ?? SourcePath;

                if (string.IsNullOrEmpty(str_path))
                    return "";

                return Path.GetDirectoryName(str_path);
            }
        }

        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(ExportedPath))
                    return Path.GetFileName(ExportedPath);

                return FileName ?? "";
            }
        }

        public string Extension
        {
            get
            {
                string str_ext = Path.GetExtension(DisplayName);

                // no extension, or only the dot
                if (str_ext.Length <= 1)
                    return "";

                return str_ext.Substring(1);
            }
        }

        public string NameWithoutExtension => Path.GetFileNameWithoutExtension(DisplayName);
    }

    /// <summary>
    /// The result of a pack, to be shown in the dialog next to the image list.
    /// </summary>
    public class PackResult
    {
        public List<ImageResource> Exported = new List<ImageResource>();
        public List<string> Unresolved = new List<string>();
        public int RelinkedContents { get; set; }
        public int RelinkedMaterials { get; set; }
        /// <summary>
        /// Set only when embedded files were to be deleted and a non-empty selection was turned
        /// into "export everything".
        /// </summary>
        public bool SelectionWidened { get; set; }  // the whole pool was exported because embedded files get deleted
        public bool EmbeddedDeleted { get; set; }   // document was saved without its embedded files
        public string SavedPath { get; set; }
        /// <summary>
        /// Filled only when deletion was requested; a value above 0 clears EmbeddedDeleted.
        /// </summary>
        public int EmbeddedLeft { get; set; }  // embedded file entries still in table after saving (should be 0)
        public int EmbeddedBefore { get; set; }
        public int AlreadyInPlace { get; set; }   // linked file is already in export dir
        /// <summary>
        /// Counts render contents whose path contains a "Render Content" folder; such files are
        /// never copied or relinked.
        /// </summary>
        public int SkippedFactory { get; set; }   // left at the factory install folder on purpose
        public string BackupPath { get; set; }
        public bool BackupFailed { get; set; }
        public string Error { get; set; }
    }

    public static class PackerEngine
    {
        /// <summary>
        /// Fills the pool from the render contents, the bitmap table and the embedded files
        /// of the saved 3dm file.
        /// </summary>
        public static List<ImageResource> Scan(RhinoDoc p_doc, string s_exportDir)
        {
            List<ImageResource> rls_pool = new List<ImageResource>();

            // An unsaved document has no 3dm file to read embedded entries from, so an empty pool
            // is returned.
            if (p_doc == null || string.IsNullOrEmpty(p_doc.Path))
                return rls_pool; // <- return

            // 1) embedded files from 3dm
            List<string> rls_embeddedPaths = new List<string>();
            // Names, not full paths, because a render content's path and the embedded entry's
            // stored path can differ in folder while naming the same image.
            HashSet<string> rhs_embeddedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // A failed read only loses the embedded list; the render contents and the bitmap table
            // are still scanned.
            try
            {
                using File3dm fl3_file = File3dm.Read(p_doc.Path);

                if (fl3_file != null)
                {
                    foreach (File3dmEmbeddedFile fle_e in fl3_file.EmbeddedFiles)
                    {
                        if (string.IsNullOrEmpty(fle_e.Filename))
                            continue; // <- continue

                        rls_embeddedPaths.Add(fle_e.Filename);
                        rhs_embeddedNames.Add(Path.GetFileName(fle_e.Filename));
                    }
                }
            }
            catch (Exception exc_e)
            {
                RhinoApp.WriteLine(GL.STR("ImagePacker: failed - {0}", exc_e.Message));
            }

            // 2) every file the render contents point at
            HashSet<string> rhs_names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            HashSet<string> rhs_seenPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (RenderContent rcn_content in ContentWalker.All(p_doc))
            {
                string str_path = ContentWalker.FileOf(rcn_content);

                // Duplicate paths are skipped case-insensitively, so two contents sharing one file
                // give one row.
                if (str_path == null || !rhs_seenPaths.Add(str_path))
                    continue; // <- continue

                string str_name = Path.GetFileName(str_path);
                rhs_names.Add(str_name);

                rls_pool.Add(new ImageResource
                {
                    SourcePath = str_path,
                    FileName = str_name,
                    IsEmbedded = rhs_embeddedNames.Contains(str_name),
                    Bytes = ProbeSize(p_doc, str_path, s_exportDir)
                });
            }

            // 3) bitmap table
            CommonComponentTable<BitmapEntry> tbl_bitmaps = p_doc.Bitmaps;
            for (int i = 0; i < tbl_bitmaps.Count; i++)
            {
                BitmapEntry bmp = tbl_bitmaps[i];
                // Reference bitmaps and entries without a file name are left out, in the same way
                // as during export.
                if (bmp == null || bmp.IsReference || string.IsNullOrEmpty(bmp.FileName))
                    continue; // <- continue

                string str_name = Path.GetFileName(bmp.FileName);
                // Names already listed from render contents are skipped, so the pool holds one row
                // per file name from step 3 on.
                if (!rhs_names.Add(str_name))
                    continue; // <- continue

                rls_pool.Add(new ImageResource
                {
                    SourcePath = bmp.FileName,
                    FileName = str_name,
                    IsEmbedded = true,
                    Bytes = ProbeSize(p_doc, bmp.FileName, s_exportDir)
                });
            }

            // 4) embedded files that nothing points at any more
            foreach (string str_path in rls_embeddedPaths)
            {
                string str_name = Path.GetFileName(str_path);

                // Only embedded entries whose name no content and no bitmap uses are added here,
                // so each one appears once.
                if (!rhs_names.Add(str_name))
                    continue; // <- continue

                rls_pool.Add(new ImageResource
                {
                    SourcePath = str_path,
                    FileName = str_name,
                    IsEmbedded = true,
                    Bytes = ProbeSize(p_doc, str_path, s_exportDir)
                });
            }

            return rls_pool;
        }

        /// <summary>
        /// Exports the files, repoints the content files, saves and deletes the embedded ones.
        /// </summary>
        /// <param name="p_onlyFileNames">Null exports all the files.</param>
        public static PackResult Pack(RhinoDoc p_doc,
                                      string s_exportDir,
                                      ICollection<string> p_onlyFileNames,
                                      bool b_deleteEmbedded,
                                      bool b_backup)
        {
            PackResult prl_result = new PackResult();

            if (p_doc == null || string.IsNullOrEmpty(p_doc.Path))
            {
                prl_result.Error = GL.STR("3dm file is not openned");
                return prl_result;
            }

            if (string.IsNullOrEmpty(s_exportDir))
            {
                prl_result.Error = GL.STR("Select the export folder first");
                return prl_result;
            }

            // Read before anything is saved, so it reflects the 3dm on disk as it was when the
            // pack began.
            prl_result.EmbeddedBefore = CountEmbeddedFiles(p_doc.Path);

            // deleting the embedded files takes every entry with it, exported or not, so a
            // selection has to be widened to all of them or the rest would vanish without a
            // copy.
            ICollection<string> rls_onlyFileNames = p_onlyFileNames;

            // An empty selection is left as it is and not widened; only a non-empty one is
            // replaced with null (export all).
            if (b_deleteEmbedded && rls_onlyFileNames != null && rls_onlyFileNames.Count > 0)
            {
                prl_result.SelectionWidened = true;
                rls_onlyFileNames = null;
            }

            try
            {
                // Creates missing parent folders too and does nothing if the folder already
                // exists; a failure ends the pack before any file is written.
                Directory.CreateDirectory(s_exportDir);
            }
            catch (Exception exc_e)
            {
                prl_result.Error = exc_e.Message;
                return prl_result;
            }

            // original full path -> new full path, so the content files get the right new path
            Dictionary<string, string> dic_byFullPath = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> dic_byFileName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            HashSet<string> rhs_takenNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Order matters: every step skips a source path an earlier step already registered, so
            // embedded copies win over bitmap-table copies, and both win over copying a linked
            // file.
            bool b_embeddedSaved = ExportEmbeddedFiles(p_doc, s_exportDir, rls_onlyFileNames, prl_result, dic_byFullPath, dic_byFileName, rhs_takenNames);
            ExportBitmapTable(p_doc, s_exportDir, rls_onlyFileNames, prl_result, dic_byFullPath, dic_byFileName, rhs_takenNames);
            ExportLinkedFiles(p_doc, s_exportDir, rls_onlyFileNames, prl_result, dic_byFullPath, dic_byFileName, rhs_takenNames);

            // AlreadyInPlace counts as success: files already in the export folder still need the
            // save step even though nothing was copied.
            if (prl_result.Exported.Count == 0 && prl_result.AlreadyInPlace == 0 && prl_result.Error == null)
            {
                prl_result.Error = rls_onlyFileNames != null
                                     ? GL.STR("None of the selected images could be exported")
                                     : GL.STR("No image to export");

                return prl_result; // <- return
            }

            // Render contents are relinked first; the material table relink runs afterwards
            // through the same maps.
            prl_result.RelinkedContents = RelinkRenderContents(p_doc, dic_byFullPath, dic_byFileName);
            prl_result.RelinkedMaterials = RelinkMaterialTable(p_doc, dic_byFullPath, dic_byFileName);

            // every file the document points at and that is still not on disk; take a
            // look AFTER the relink, which fixes the content tree
            HashSet<string> rhs_exportedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (ImageResource img_r in prl_result.Exported)
                rhs_exportedNames.Add(img_r.FileName);

            bool b_noneCanWrite = false;
            // Missing files are listed whether or not they were exported; only those that share a
            // name with an exported image block the delete.
            foreach (string str_unresolved in CollectMissingFiles(p_doc))
            {
                prl_result.Unresolved.Add(str_unresolved);

                if (rhs_exportedNames.Contains(Path.GetFileName(str_unresolved)))
                    b_noneCanWrite = true;
            }

            // deleting is skipped when a file the document still points at, with the name of an exported image, is missing,
            // or when an embedded file was not exported
            bool b_delete = b_deleteEmbedded && !b_noneCanWrite && b_embeddedSaved;

            // The backup is made only when a delete will really happen; if it fails, the delete is
            // dropped rather than risking the only copy.
            if (b_delete && b_backup)
            {
                prl_result.BackupPath = MakeBackup(p_doc.Path);
                if (prl_result.BackupPath == null)
                {
                    prl_result.BackupFailed = true;
                    b_delete = false;
                }
            }

            // The document is saved in every case; EmbeddedBefore decides whether textures are
            // kept embedded when nothing is deleted.
            prl_result.SavedPath = Save(p_doc, b_delete, prl_result.EmbeddedBefore > 0);
            prl_result.EmbeddedDeleted = b_delete;

            // the saved file is read again to check that the embedded files are really gone
            if (b_delete)
            {
                // Reads the file written by Save; if it is missing or unreadable the count is 0
                // and the delete is still reported.
                prl_result.EmbeddedLeft = CountEmbeddedFiles(prl_result.SavedPath);
                if (prl_result.EmbeddedLeft > 0)
                    prl_result.EmbeddedDeleted = false;
            }

            return prl_result;
        }

        // -- export -------------------------------------------------------------------

        /// <summary>
        /// Saves every embedded file of the 3dm file through `File3dmEmbeddedFile.SaveToFile`,
        /// keeping the original name where it is free.
        /// </summary>
        /// <returns>False when reading the 3dm threw or an embedded file could not be saved.</returns>
        private static bool ExportEmbeddedFiles(RhinoDoc p_doc,
                                                string s_exportDir,
                                                ICollection<string> p_only,
                                                PackResult p_result,
                                                Dictionary<string, string> p_byFullPath,
                                                Dictionary<string, string> p_byFileName,
                                                HashSet<string> p_takenNames)
        {
            bool b_allSaved = true;

            // The 3dm on disk is read again, so embedded files added since the last save are not
            // seen.
            try
            {
                using File3dm fl3_file = File3dm.Read(p_doc.Path);
                if (fl3_file == null)
                    return b_allSaved; // <- return

                foreach (File3dmEmbeddedFile fle_file in fl3_file.EmbeddedFiles)
                {
                    string str_path = fle_file.Filename;

                    if (string.IsNullOrEmpty(str_path))
                        continue; // <- continue

                    string str_name = Path.GetFileName(str_path);

                    if (p_only != null && !p_only.Contains(str_name))
                        continue; // <- continue

                    // Two entries with one stored path are written once; the second is skipped.
                    if (p_byFullPath.ContainsKey(str_path))
                        continue; // <- continue;

                    // UniqueName reserves the name before the save; a failed save keeps it
                    // reserved, so later files with that name get "(2)".
                    string str_destination = Path.Combine(s_exportDir, UniqueName(str_name, p_takenNames));

                    if (!fle_file.SaveToFile(str_destination))
                    {
                        RhinoApp.WriteLine(GL.STR("ImagePacker: failed - {0}", str_path));
                        b_allSaved = false;
                        continue; // <- continue
                    }

                    Register(str_path, str_destination, p_byFullPath, p_byFileName);

                    p_result.Exported.Add(new ImageResource
                    {
                        SourcePath = str_path,
                        FileName = str_name,
                        ExportedPath = str_destination,
                        IsEmbedded = true,
                        Bytes = SizeOf(str_destination)
                    });
                }
            }
            catch (Exception exc_e)
            {
                p_result.Error = exc_e.Message;
                b_allSaved = false;
            }

            return b_allSaved;
        }

        /// <summary>
        /// Exports the entries of the document's bitmap table.
        /// </summary>
        private static void ExportBitmapTable(RhinoDoc p_doc,
                                              string s_exportDir,
                                              ICollection<string> p_only,
                                              PackResult p_result,
                                              Dictionary<string, string> p_byFullPath,
                                              Dictionary<string, string> p_byFileName,
                                              HashSet<string> p_takenNames)
        {
            // The table index is passed to ExportToFile, so the loop goes by index and not by
            // enumeration.
            for (int i = 0; i < p_doc.Bitmaps.Count; i++)
            {
                BitmapEntry u_bitmap = p_doc.Bitmaps[i];

                if (u_bitmap == null || u_bitmap.IsReference || string.IsNullOrEmpty(u_bitmap.FileName))
                    continue; // <- continue

                string str_path = u_bitmap.FileName;
                string str_name = Path.GetFileName(str_path);

                if (p_only != null && !p_only.Contains(str_name))
                    continue; // <- continue

                if (p_byFullPath.ContainsKey(str_path))
                    continue; // <- continue

                string str_destination = Path.Combine(s_exportDir, UniqueName(str_name, p_takenNames));

                bool b_saved;
                try
                {
                    b_saved = p_doc.Bitmaps.ExportToFile(i, str_destination);
                }
                catch (Exception exc_e)
                {
                    RhinoApp.WriteLine(GL.STR("ImagePacker: failed - {0}", exc_e.Message));
                    continue; // <- continue
                }

                // A false return is skipped quietly; only exceptions are logged.
                if (!b_saved)
                    continue; // <- continue

                Register(str_path, str_destination, p_byFullPath, p_byFileName);

                p_result.Exported.Add(new ImageResource
                {
                    SourcePath = str_path,
                    FileName = str_name,
                    ExportedPath = str_destination,
                    IsEmbedded = true,
                    Bytes = SizeOf(str_destination)
                });
            }
        }

        /// <summary>
        /// Copies the files the render contents link to and that exist on disk, skipping
        /// factory content and files already in the export folder.
        /// </summary>
        private static void ExportLinkedFiles(RhinoDoc p_doc,
                                              string s_exportDir,
                                              ICollection<string> p_only,
                                              PackResult p_result,
                                              Dictionary<string, string> p_byFullPath,
                                              Dictionary<string, string> p_byFileName,
                                              HashSet<string> p_takenNames)
        {
            string str_dir = NormalizeDir(s_exportDir);

            // Files already in the export folder keep their names, so no copy may take them.
            foreach (RenderContent rcn_content in ContentWalker.All(p_doc))
            {
                string str_inPlace = ContentWalker.FileOf(rcn_content);
                if (str_inPlace != null && File.Exists(str_inPlace)
                    && string.Equals(NormalizeDir(Path.GetDirectoryName(str_inPlace)), str_dir, StringComparison.OrdinalIgnoreCase))
                {
                    p_takenNames.Add(Path.GetFileName(str_inPlace));
                    // and their name leads back to them, so the relink does not move them onto a renamed copy
                    if (!p_byFileName.ContainsKey(Path.GetFileName(str_inPlace)))
                        p_byFileName[Path.GetFileName(str_inPlace)] = str_inPlace;
                }
            }

            foreach (RenderContent rcn_content in ContentWalker.All(p_doc))
            {
                string str_path = ContentWalker.FileOf(rcn_content);
                if (str_path == null)
                    continue; // <- continue

                string str_name = Path.GetFileName(str_path);

                if (p_only != null && !p_only.Contains(str_name))
                    continue; // <- continue

                if (p_byFullPath.ContainsKey(str_path))
                    continue; // <- continue

                // Factory files are counted before the existence check, so a missing factory file
                // still counts as skipped.
                if (IsFactoryContent(str_path))
                {
                    p_result.SkippedFactory++;
                    continue; // <- continue
                }

                // A missing linked file is not counted anywhere here; it shows up later through
                // CollectMissingFiles.
                if (!File.Exists(str_path))
                    continue; // <- continue

                // Both sides go through NormalizeDir, so "C:\out\" and "C:\out" compare as equal.
                if (string.Equals(NormalizeDir(Path.GetDirectoryName(str_path)), str_dir, StringComparison.OrdinalIgnoreCase))
                {
                    p_result.AlreadyInPlace++;
                    continue; // <- continue
                }

                string str_destination = Path.Combine(s_exportDir, UniqueName(str_name, p_takenNames));

                try
                {
                    // Overwrite is on: UniqueName only knows names given out in this pack, so a
                    // file of that name left in the folder by an earlier run is replaced.
                    File.Copy(str_path, str_destination, true);
                }
                catch (Exception exc_e)
                {
                    RhinoApp.WriteLine(GL.STR("ImagePacker: failed - {0}", exc_e.Message));
                    continue; // <- continue
                }

                Register(str_path, str_destination, p_byFullPath, p_byFileName);

                p_result.Exported.Add(new ImageResource
                {
                    SourcePath = str_path,
                    FileName = str_name,
                    ExportedPath = str_destination,
                    IsEmbedded = false,
                    Bytes = SizeOf(str_destination)
                });
            }
        }

        /// <summary>
        /// A file inside a "Render Content" folder ships with the application and is left
        /// where it is.
        /// </summary>
        private static bool IsFactoryContent(string s_path)
        {
            // Matches backslash separators only, so a path written with forward slashes is not
            // recognised.
            return s_path.IndexOf("\\Render Content\\", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static string NormalizeDir(string s_dir)
        {
            if (string.IsNullOrEmpty(s_dir))
                return "";

            try
            {
                // Trailing separators are trimmed so folders can be compared by string; if
                // GetFullPath throws, the raw text is trimmed instead.
                return Path.GetFullPath(s_dir).TrimEnd(Path.DirectorySeparatorChar);
            }
            catch
            {
                return s_dir.TrimEnd(Path.DirectorySeparatorChar);
            }
        }

        // -- relink -------------------------------------------------------------------

        private static int RelinkRenderContents(RhinoDoc p_doc,
                                                Dictionary<string, string> p_byFullPath,
                                                Dictionary<string, string> p_byFileName)
        {
            int i_count = 0;

            foreach (RenderContent rcn_content in ContentWalker.All(p_doc))
            {
                string str_current = ContentWalker.FileOf(rcn_content);

                if (str_current == null)
                    continue; // <- continue

                string str_new = Lookup(str_current, p_byFullPath, p_byFileName);

                if (str_new == null)
                    continue;

                // Counts contents whose file was actually set, not distinct files; three contents
                // sharing one image count 3.
                if (ContentWalker.SetFile(rcn_content, str_new))
                    i_count++;
            }

            return i_count;
        }

        /// <summary>
        /// Repoints the textures of the material table.
        /// </summary>
        private static int RelinkMaterialTable(RhinoDoc p_doc,
                                               Dictionary<string, string> p_byFullPath,
                                               Dictionary<string, string> p_byFileName)
        {
            int i_count = 0;
            for (int i = 0; i < p_doc.Materials.Count; i++)
            {
                Material mtl_m = p_doc.Materials[i];
                if (mtl_m == null || mtl_m.IsDeleted)
                    continue; // <- continue

                bool b_changed = false;

                foreach (Texture tex_t in mtl_m.GetTextures())
                {
                    if (tex_t == null || string.IsNullOrEmpty(tex_t.FileName))
                        continue; // <- continue

                    string str_new = Lookup(tex_t.FileName, p_byFullPath, p_byFileName);
                    if (str_new == null)
                        continue; // <- continue

                    // Changing the Texture object alone does not change the material; it has to be
                    // set back, through the PBR slot when the material is physically based.
                    tex_t.FileName = str_new;

                    bool b_set = mtl_m.IsPhysicallyBased ? mtl_m.PhysicallyBased.SetTexture(tex_t, tex_t.TextureType)
                                                         : mtl_m.SetTexture(tex_t, tex_t.TextureType);
                    b_changed |= b_set;
                }

                // Modify is called only when at least one texture was set back, and the count
                // rises only when Modify succeeds.
                if (b_changed && p_doc.Materials.Modify(mtl_m, i, true))
                    i_count++;
            }

            return i_count;
        }

        /// <summary>
        /// Collects every content file (and material texture) the document still points at and that is not on disk.
        /// </summary>
        private static List<string> CollectMissingFiles(RhinoDoc p_doc)
        {
            List<string> rls_missing = new List<string>();
            HashSet<string> rhs_checked = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (RenderContent rcn_content in ContentWalker.All(p_doc))
            {
                string str_path = ContentWalker.FileOf(rcn_content);

                if (str_path == null || !rhs_checked.Add(str_path))
                    continue; // <- continue

                if (!File.Exists(str_path))
                    rls_missing.Add(str_path);
            }

            for (int i = 0; i < p_doc.Materials.Count; i++)
            {
                Material mtl_m = p_doc.Materials[i];

                if (mtl_m == null || mtl_m.IsDeleted)
                    continue; // <- continue

                foreach (Texture tex_t in mtl_m.GetTextures())
                {
                    if (tex_t == null || string.IsNullOrEmpty(tex_t.FileName))
                        continue; // <- continue

                    // Shares the checked set with the content loop, so a path used by both a
                    // content and a material is reported once.
                    if (!rhs_checked.Add(tex_t.FileName))
                        continue; // <- continue

                    if (!File.Exists(tex_t.FileName))
                        rls_missing.Add(tex_t.FileName);
                }
            }

            return rls_missing;
        }

        // -- save ---------------------------------------------------------------------

        /// <summary>
        /// Saves through the command line so the "save textures" question can be answered.
        /// A document without any texture is asked nothing.
        /// </summary>
        private static string Save(RhinoDoc p_doc, bool b_deleteEmbedded, bool b_hadEmbedded)
        {
            // Deleting always answers No; otherwise embedded textures are kept only if the file
            // had some before.
            bool b_withTextures = b_deleteEmbedded ? false : b_hadEmbedded;
            // The SaveTextures option is given only when the document has textures; with none,
            // Save does not ask and an extra answer would be wrong.
            string str_command = HasTextureToSave(p_doc)
                                   ? string.Format("! -_Save _SaveTextures={0} _Enter", b_withTextures ? "_Yes" : "_No")
                                   : "! -_Save _Enter";

            RhinoApp.RunScript(str_command, true);

            // RunScript's result is not checked; the path returned is the document path whether or
            // not the save worked.
            return p_doc.Path; // <- return
        }

        /// <summary>
        /// Next to the 3dm, with a stamp, so the original 3dm is never lost.
        /// </summary>
        private static string MakeBackup(string s_path)
        {
            try
            {
                string str_dir = Path.GetDirectoryName(s_path);
                string str_name = Path.GetFileNameWithoutExtension(s_path);
                // Second-level stamp with overwrite off: two backups within the same second fail,
                // and a failed backup stops the delete.
                string str_stamp = DateTime.Now.ToString("yyyyMMdd-HHmmss");

                string str_backup = Path.Combine(str_dir, string.Format("{0}_Backup_{1}.3dm", str_name, str_stamp));
                File.Copy(s_path, str_backup, false);

                return str_backup; // <- return
            }
            catch (Exception exc_e)
            {
                RhinoApp.WriteLine(GL.STR("ImagePacker: failed - {0}", exc_e.Message));
                return null;
            }
        }

        // -- helpers ------------------------------------------------------------------

        private static int CountEmbeddedFiles(string s_path)
        {
            try
            {
                if (string.IsNullOrEmpty(s_path) || !File.Exists(s_path))
                    return 0;

                using File3dm fl3_file = File3dm.Read(s_path);

                if (fl3_file == null)
                    return 0;

                int i_count = 0;
                // EmbeddedFiles is only enumerated here, so the entries are counted one by one.
                foreach (File3dmEmbeddedFile fle_e in fl3_file.EmbeddedFiles)
                    i_count++;

                return i_count;
            }
            catch
            {
                return 0;
            }
        }

        private static bool HasTextureToSave(RhinoDoc p_doc)
        {
            // Any bitmap entry counts, even a reference or one with no file name.
            if (p_doc.Bitmaps.Count > 0)
                return true;

            foreach (RenderContent rcn_content in ContentWalker.All(p_doc))
            {
                if (ContentWalker.FileOf(rcn_content) != null)
                    return true;
            }

            return false;
        }

        private static void Register(string s_source, string s_destination,
                                     Dictionary<string, string> p_byFullPath,
                                     Dictionary<string, string> p_byFileName)
        {
            p_byFullPath[s_source] = s_destination;

            string str_name = Path.GetFileName(s_source);
            // The first file registered under a name wins the name fallback; later same-named
            // files are reached only by their full path.
            if (!p_byFileName.ContainsKey(str_name))
                p_byFileName[str_name] = s_destination;
        }

        /// <summary>
        /// The new path of a content file, found by the whole path first and by the file name when that does not match.
        /// null if nothing was exported for this content file.
        /// </summary>
        private static string Lookup(string s_current,
                                     Dictionary<string, string> p_byFullPath,
                                     Dictionary<string, string> p_byFileName)
        {
            string str_new;

            // The full path is tried first; the name fallback lets a content whose stored path
            // differs from the exported source, but which shares its file name, still be relinked.
            if (!p_byFullPath.TryGetValue(s_current, out str_new))
            {
                string str_name = Path.GetFileName(s_current);
                if (string.IsNullOrEmpty(str_name) || !p_byFileName.TryGetValue(str_name, out str_new))
                    return null;
            }

            // A content already pointing at its target gives null, so it is not set again and not
            // counted.
            if (string.Equals(str_new, s_current, StringComparison.OrdinalIgnoreCase))
                return null;

            return str_new;
        }

        /// <summary>
        /// First free name: ``radiance.hdr``, ``radiance (2).hdr``, ``radiance (3).hdr``, ...
        /// </summary>
        private static string UniqueName(string s_fileName, HashSet<string> p_taken)
        {
            // Add both tests and reserves the name, so every name returned is unique within one
            // pack, compared case-insensitively.
            if (p_taken.Add(s_fileName))
                return s_fileName; // <- return

            string str_name = Path.GetFileNameWithoutExtension(s_fileName);
            string str_ext = Path.GetExtension(s_fileName);

            // Tries "(2)" to "(999)", then falls back to a random GUID name with the same
            // extension.
            for (int i = 2; i < 1000; i++)
            {
                string str_candidate = string.Format("{0} ({1}){2}", str_name, i, str_ext);

                if (p_taken.Add(str_candidate))
                    return str_candidate; // <- return
            }

            return Guid.NewGuid().ToString("N") + str_ext;
        }

        /// <summary>
        /// Looks at the source file, then in the 3dm's "_embedded_files" folder, and finally
        /// in the export folder.
        /// </summary>
        private static long ProbeSize(RhinoDoc p_doc, string s_source, string s_exportDir)
        {
            long lng_bytes = SizeOf(s_source);
            if (lng_bytes >= 0)
                return lng_bytes;

            string str_name = Path.GetFileName(s_source);
            string str_docDir = Path.GetDirectoryName(p_doc.Path);
            string str_docName = Path.GetFileNameWithoutExtension(p_doc.Path);

            // For "C:\a\model.3dm" and "wood.jpg" this looks at
            // "C:\a\model_embedded_files\wood.jpg".
            lng_bytes = SizeOf(Path.Combine(str_docDir, str_docName + "_embedded_files", str_name));
            if (lng_bytes >= 0)
                return lng_bytes;

            if (!string.IsNullOrEmpty(s_exportDir))
            {
                // Finds a copy from an earlier pack by its plain name only; renamed copies such as
                // "wood (2).jpg" are not matched.
                lng_bytes = SizeOf(Path.Combine(s_exportDir, str_name));
                if (lng_bytes >= 0)
                    return lng_bytes;
            }

            return -1;
        }

        private static long SizeOf(string s_path)
        {
            try
            {
                if (string.IsNullOrEmpty(s_path))
                    return -1;

                FileInfo fli_info = new FileInfo(s_path);

                // -1 means no size (missing file, empty path, or an access error), and SizeText
                // shows it as "-".
                return fli_info.Exists ? fli_info.Length : -1;
            }
            catch
            {
                return -1;
            }
        }
    }
}
