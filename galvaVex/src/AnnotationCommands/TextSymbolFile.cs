using ZensaVan.Utilities;
using Rhino;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace galvaVex.AnnotationCommands
{
    // The editable list behind TextSymbols.
    //
    // One symbol per line, the glyph first then a free name:  °  Degree
    // Lines starting with '#' are skipped.
    //
    // STORAGE: the packaged file shipped next to the assembly is the *seed*;
    // the working copy lives in UTL.GalvaVexDirectory() (the shared
    // preferences folder). On first use the seed is copied there if the
    // working copy is missing.
    //
    // The file is read as UTF-8, line by line.

    internal static class TextSymbolFile
    {
        const string FILE = "TextSymbols.txt";

        public struct Symbol
        {
            public string Glyph;
            public string Name;
        }

        // Full path of the working copy, copying the seed into place on the
        // first use.
        public static string Path()
        {
            // The working copy is returned whenever it exists, so user edits are never overwritten
            // by the seed.
            string target = System.IO.Path.Combine(UTL.GalvaVexDirectory(), FILE);
            if (File.Exists(target))
                return target;

            string location = Assembly.GetExecutingAssembly().Location;
            string plugin_dir = string.IsNullOrEmpty(location) ? null : System.IO.Path.GetDirectoryName(location);
            if (!string.IsNullOrEmpty(plugin_dir))
            {
                string seed = System.IO.Path.Combine(plugin_dir, FILE);
                if (File.Exists(seed))
                {
                    // File.Copy without overwrite. A failure is reported and the returned path may
                    // still not exist, which callers check.
                    try { File.Copy(seed, target); }
                    catch (Exception ex) { RhinoApp.WriteLine(ex.Message); }
                }
            }
            return target;
        }

        public static List<Symbol> Read()
        {
            List<Symbol> symbols = new List<Symbol>();
            string path = Path();
            if (!File.Exists(path))
                return symbols;

            string[] lines;
            try { lines = File.ReadAllLines(path, Encoding.UTF8); }
            catch (Exception ex) { RhinoApp.WriteLine(ex.Message); return symbols; }

            foreach (string line in lines)
            {
                // Lines shorter than two characters are skipped: a glyph alone with no name is not
                // listed.
                if (line == null || line.Length < 2 || line[0] == '#')
                    continue;
                symbols.Add(new Symbol
                {
                    Glyph = line.Substring(0, 1),
                    Name  = line.Substring(1).Trim(),
                });
            }
            return symbols;
        }

        // Open the list in the default text editor so it can be hand edited.
        public static void OpenForEditing()
        {
            string path = Path();
            if (!File.Exists(path))
                return;
            try
            {
                // UseShellExecute is needed under .NET 8 to open a document with its associated
                // editor, because it defaults to false there.
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // The path is printed so the file can be found and opened by hand if launching
                // fails.
                RhinoApp.WriteLine(path);
                RhinoApp.WriteLine(ex.Message);
            }
        }
    }
}
