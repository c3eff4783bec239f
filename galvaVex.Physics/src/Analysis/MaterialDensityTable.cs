/*
 * Supplies material densities read lazily from galvaVex.ini in the program directory. The section
 * holds two "//"-separated lists, names and densities, paired by position. The table is built once
 * under a lock and kept until Invalidate clears it, so later edits to the file are not seen until
 * then. Lookups trim the name and ignore case.
 */
using ZensaVan.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
namespace galvaVex.Physics.Analysis
{
    public static class MaterialDensityTable
    {
        private static readonly object _lock = new object();
        private static Dictionary<string, double> _table;
        private const string SECTION = "weightdensity";
        private const string KEY_MATERIAL = "material";
        private const string KEY_DENSITY = "density";
        private const string DELIMITER = "//";
        public static string IniPath => System.IO.Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");
        public static bool TryGetDensity(string s_material, out double f_density)
        {
            f_density = 0.0;
            if (string.IsNullOrWhiteSpace(s_material))
            {
                return false;
            }
            // Names are trimmed here and when loading, so " Steel " and "steel" find the same
            // entry.
            return Table().TryGetValue(s_material.Trim(), out f_density);
        }
        public static void Invalidate()
        {
            lock (_lock)
            {
                _table = null;
            }
        }
        public static int Count => Table().Count;
        public static List<string> Names()
        {
            return new List<string>(Table().Keys);
        }
        private static Dictionary<string, double> Table()
        {
            lock (_lock)
            {
                if (_table != null)
                {
                    return _table;
                }
                _table = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                string s_ini = IniPath;
                // A missing file still caches an empty table, so a file created later is read only
                // after Invalidate.
                if (string.IsNullOrEmpty(s_ini) || !File.Exists(s_ini))
                {
                    return _table;
                }
                string s_materialRaw = UTL.GetSetting(s_ini, SECTION, KEY_MATERIAL, "");
                string s_densityRaw = UTL.GetSetting(s_ini, SECTION, KEY_DENSITY, "");
                if (string.IsNullOrWhiteSpace(s_materialRaw) || string.IsNullOrWhiteSpace(s_densityRaw))
                {
                    return _table;
                }
                string[] v_materials = s_materialRaw.Split(new string[] { DELIMITER }, StringSplitOptions.None);
                string[] v_densities = s_densityRaw.Split(new string[] { DELIMITER }, StringSplitOptions.None);
                // Extra items in the longer list are ignored; for example, three names and two
                // densities give at most two entries.
                int n_count = Math.Min(v_materials.Length, v_densities.Length);
                int v_index = 0;
                while (v_index < n_count)
                {
                    string s_name = v_materials[v_index]?.Trim();
                    // Blank names and unparsable densities are skipped; a repeated name keeps the
                    // later density.
                    if (!string.IsNullOrEmpty(s_name) && DensityResolver.TryParseDensity(v_densities[v_index], out double f_value))
                    {
                        _table[s_name] = f_value;
                    }
                    v_index++;
                }
                return _table;
            }
        }
    }
}
