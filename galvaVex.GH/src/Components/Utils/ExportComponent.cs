using System;
using System.Collections.Generic;
using System.IO;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.FileIO;
using Rhino.Geometry;

namespace galvaVex.GH.Components.Utils
{
    /// <summary>
    /// Export Grasshopper geometry to a file.
    ///
    /// The write-options object given in Opt names the format, through its own file
    /// extension: a FileObjWriteOptions gives an .obj, a FilePdfWriteOptions a .pdf, and
    /// so on down the whole FileIO list. FileWriteOptions, the generic one, covers .3dm.
    /// </summary>
    public class ExportComponent : GadgetComponent
    {
        public ExportComponent()
          : base(
                "Export",
                "Export",
                "Export Grasshopper geometry to a file; the write-options type picks the format",
                "galvaVex",
                "Util"
          )
        { }

        public override Guid ComponentGuid => new Guid("48ce0a31-6ff0-4a64-83ca-2311cce48e21");
        protected override System.Drawing.Bitmap Icon => Res.Icon("Export_extension_option");
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Save", "Save", "Set to true to write the file", GH_ParamAccess.item, false);
            pManager.AddGenericParameter("Objs", "Objs", "Objects to export", GH_ParamAccess.list);
            pManager.AddTextParameter("Path", "Path", "Folder to write into", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "Name", "File name without extension", GH_ParamAccess.item);
            pManager.AddGenericParameter("Opt", "Opt", "A Rhino.FileIO write-options object; its type picks the file format", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("R", "R", "What happened", GH_ParamAccess.item);
        }

        /// <summary>
        /// Nothing is written or reported unless Save is true; each check below returns its own
        /// message in R.
        /// </summary>
        protected override void Solve(IGH_DataAccess DA)
        {
            bool b_save = false;
            List<IGH_Goo> v_objs = new List<IGH_Goo>();
            string s_folder = null, s_name = null;
            IGH_Goo v_optGoo = null;

            DA.GetData(0, ref b_save);
            DA.GetDataList(1, v_objs);
            DA.GetData(2, ref s_folder);
            DA.GetData(3, ref s_name);
            DA.GetData(4, ref v_optGoo);

            // With Save false, R stays empty rather than repeating the last result.
            if (!b_save)
                return;

            if (v_objs.Count == 0)
            {
                DA.SetData(0, "No objects to save.");
                return;
            }
            if (string.IsNullOrWhiteSpace(s_folder))
            {
                DA.SetData(0, "No folder given.");
                return;
            }
            if (string.IsNullOrWhiteSpace(s_name))
            {
                DA.SetData(0, "No file name given.");
                return;
            }

            object v_opt = Unwrap(v_optGoo);
            if (v_opt == null)
            {
                DA.SetData(0, "No write options given.");
                return;
            }

            string s_ext = ExtensionFor(v_opt);
            if (s_ext == null)
            {
                DA.SetData(0, "Extension error.");
                return;
            }

            DA.SetData(0, Write(v_objs, s_folder, s_name, s_ext, v_opt));
        }


        /// <summary>
        /// The grasshopper goo may be a wrapper around what the caller actually wired up.
        /// </summary>
        private static object Unwrap(IGH_Goo v_goo)
        {
            if (v_goo == null)
                return null;
            // A GH_ObjectWrapper is opened to its Value; any other goo gives its ScriptVariable.
            GH_ObjectWrapper v_w = v_goo as GH_ObjectWrapper;
            return v_w != null ? v_w.Value : v_goo.ScriptVariable();
        }


        /// <summary>
        /// The file extension an options object stands for, by its own type name.
        /// FileObjWriteOptions gives .obj, FilePdfWriteOptions gives .pdf, a generic
        /// FileWriteOptions gives .3dm. Null when the type is not a write options at all.
        /// </summary>
        private static string ExtensionFor(object v_opt)
        {
            // Checked before the name rule because the generic FileWriteOptions name has nothing
            // between "File" and "WriteOptions".
            if (v_opt is FileWriteOptions || v_opt is File3dmWriteOptions)
                return ".3dm";

            // The format comes from the type name alone, so any type named File<Fmt>WriteOptions
            // is accepted.
            string s_type = v_opt.GetType().Name;
            if (!s_type.StartsWith("File", StringComparison.Ordinal) ||
              !s_type.EndsWith("WriteOptions", StringComparison.Ordinal))
                return null;

            // Strips the 4-letter "File" prefix and the 12-letter "WriteOptions" suffix:
            // FileObjWriteOptions (19 chars) gives "Obj", returned as ".obj".
            string s_fmt = s_type.Substring(4, s_type.Length - 4 - "WriteOptions".Length);
            // An empty middle gives null, which Solve reports as an extension error.
            return s_fmt.Length == 0 ? null : "." + s_fmt.ToLowerInvariant();
        }


        /// <summary>
        /// Bake the goo into a headless document, then write it.
        ///
        /// Anything that neither bakes nor converts to a geometry is skipped.
        /// </summary>
        private string Write(List<IGH_Goo> v_objs, string s_folder, string s_name, string s_ext, object v_opt)
        {
            // Tolerances and units are copied from the active document, when there is one, so the
            // written geometry keeps the same scale and precision.
            RhinoDoc v_active = RhinoDoc.ActiveDoc;
            // Disposed in finally, so the headless document is released on every return path and
            // on exceptions.
            RhinoDoc v_doc = RhinoDoc.CreateHeadless(null);
            try
            {
                if (v_active != null)
                {
                    v_doc.ModelAbsoluteTolerance = v_active.ModelAbsoluteTolerance;
                    v_doc.ModelAngleToleranceRadians = v_active.ModelAngleToleranceRadians;
                    v_doc.ModelUnitSystem = v_active.ModelUnitSystem;
                }

                int i_added = 0;
                foreach (IGH_Goo v_goo in v_objs)
                {
                    if (v_goo == null)
                       continue;

                    // Bake-aware goo is baked and then skipped, even when baking fails; only goo
                    // that is not bake-aware goes to GH_Convert.
                    if (v_goo is IGH_BakeAwareData v_bake)
                    {
                        if (v_bake.BakeGeometry(v_doc, null, out _))
                            i_added++;
                        continue;
                    }

                    GeometryBase v_gb = GH_Convert.ToGeometryBase(v_goo);
                    if (v_gb != null)
                    {
                        v_doc.Objects.Add(v_gb, v_doc.CreateDefaultAttributes());
                        i_added++;
                    }
                }

                // Counts only objects that actually reached the document, so a list of nulls or
                // unconvertible items still ends here.
                if (i_added == 0)
                    return "No objects to save.";

                if (!Directory.Exists(s_folder))
                {
                    try { Directory.CreateDirectory(s_folder); }
                    catch (Exception v_Ex) { return "Could not create the folder. " + v_Ex.Message; }
                }

                // The folder must exist before this path is written; it is created above if
                // needed.
                string s_file = Path.Combine(s_folder, s_name + s_ext);

                bool b_ok;
                if (s_ext == ".3dm")
                {
                    // a generic FileWriteOptions is as good as any for .3dm.
                    FileWriteOptions v_o = v_opt as FileWriteOptions ?? new FileWriteOptions();
                    b_ok = v_doc.WriteFile(s_file, v_o);
                }
                else
                {
                    // the remaining FileIO writers carry their settings in a dictionary.
                    // Read it back if there is one.
                    ArchivableDictionary v_dict = ToDictionary(v_opt);
                    // When the options expose no ToDictionary, Export runs with its default
                    // settings for the format.
                    b_ok = v_dict != null ? v_doc.Export(s_file, v_dict) : v_doc.Export(s_file);
                }

                // For example 3 objects gives "3 objects saved to ..." and 1 gives "1 object saved
                // to ...".
                return b_ok
                  ? string.Format("{0} object{1} saved to {2}", i_added, i_added > 1 ? "s" : "", s_file)
                  : "Could not save file. Check save permissions.";
            }
            catch (Exception v_Ex)
            {
                return "Export failed. " + v_Ex.Message;
            }
            finally
            {
                v_doc.Dispose();
            }
        }


        /// <summary>
        /// ToDictionary is not part of the FileWriteOptions base, so it is read back
        /// by reflection.
        /// </summary>
        private static ArchivableDictionary ToDictionary(object v_opt)
        {
            // Only a public parameterless ToDictionary is found; any other signature gives null.
            System.Reflection.MethodInfo v_m = v_opt.GetType().GetMethod(
              "ToDictionary",
              System.Type.EmptyTypes);
            return v_m?.Invoke(v_opt, null) as ArchivableDictionary;
        }

    }
}
