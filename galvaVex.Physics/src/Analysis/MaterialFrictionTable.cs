/*
 * Keeps friction coefficients per material in galvaVex.ini as one "name:value" list separated by
 * "//". Table loads it lazily under a lock. When the new section yields nothing, it falls back to
 * an older key in the density section. Save writes the list and calls Invalidate so the next read
 * reloads it. EnsureDefaults seeds the new section once, from the older key or the built-in list.
 * Lookups trim the name and ignore case.
 */
using ZensaVan.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
namespace galvaVex.Physics.Analysis
{
    public static class MaterialFrictionTable
    {
        private static readonly object _lock = new object();
        private static Dictionary<string, double> _table;
        private const string SECTION = "material friction";
        private const string KEY_MATERIAL = "material";
        private const string LEGACY_SECTION = "weightdensity";
        private const string LEGACY_KEY = "friction";
        private const string DELIMITER = "//";
        private const char PAIR = ':';
        private const int MAX_LENGTH = 8000;
        /// <summary>
        /// Built-in coefficients used only by Defaults and EnsureDefaults; Table reads nothing but
        /// the file, so these apply only once they are saved.
        /// </summary>
        private static readonly (string s_name, double f_friction)[] BUILTIN = new (string, double)[]
        {
            ("ABS", 0.35),
            ("Acrylic", 0.45),
            ("Acetal", 0.3),
            ("Nylon6", 0.35),
            ("Nylon12", 0.3),
            ("Polycarboate(PC)", 0.4),
            ("Polyester PET", 0.2),
            ("LDPE", 0.3),
            ("HDPE", 0.2),
            ("Polypropylene(PP)", 0.25),
            ("PVC-Rigid", 0.45),
            ("PVC-Flexible", 0.6),
            ("SAN", 0.45),
            ("T/P Ruber", 0.9),
            ("T/P Elastomer", 0.8),
            ("Polystyrene(PS)", 0.4),
            ("Aluminum", 0.45),
            ("Aluminum6061", 0.45),
            ("Copper", 0.4),
            ("Silver", 0.5),
            ("Platinum", 0.55),
            ("14k Palladium White Gold", 0.45),
            ("18k Palladium White Gold", 0.45),
            ("14k Yellow Gold", 0.45),
            ("18k Yellow Gold", 0.45),
            ("14k Rose Gold", 0.45),
            ("24K Gold", 0.5),
            ("Steel", 0.6),
            ("Stainless Steel", 0.5),
            ("Iron", 0.6),
            ("Brass", 0.35),
            ("Bronze", 0.35),
            ("Titanium", 0.4),
            ("Zinc", 0.6),
            ("Lead", 0.4),
            ("Glass", 0.4),
            ("Ceramic", 0.4),
            ("Concrete", 0.7),
            ("Stone", 0.6),
            ("Wood", 0.45),
            ("Plywood", 0.45),
            ("MDF", 0.4),
            ("Paper", 0.4),
            ("Leather", 0.6),
            ("Rubber", 0.9),
            ("Silicone", 0.9),
            ("PTFE(Teflon)", 0.05),
            ("Ice", 0.05)
        };
        public static bool TryGetFriction(string s_material, out double f_friction)
        {
            f_friction = 0.0;
            if (string.IsNullOrWhiteSpace(s_material))
            {
                return false;
            }
            return Table().TryGetValue(s_material.Trim(), out f_friction);
        }
        public static void Invalidate()
        {
            lock (_lock)
            {
                _table = null;
            }
        }
        public static int Count => Table().Count;
        /// <summary>
        /// Shares the density table's ini file.
        /// </summary>
        public static string IniPath => MaterialDensityTable.IniPath;
        public static List<KeyValuePair<string, double>> All()
        {
            // Returns a sorted copy, so callers may change it without touching the cached table;
            // sorting is culture-aware and ignores case.
            List<KeyValuePair<string, double>> v_all = new List<KeyValuePair<string, double>>(Table());
            v_all.Sort((KeyValuePair<string, double> a, KeyValuePair<string, double> b) => string.Compare(a.Key, b.Key, StringComparison.CurrentCultureIgnoreCase));
            return v_all;
        }
        public static Dictionary<string, double> Defaults()
        {
            Dictionary<string, double> v_defaults = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            foreach (var v_builtin in BUILTIN)
            {
                v_defaults[v_builtin.s_name] = v_builtin.f_friction;
            }
            return v_defaults;
        }
        /// <summary>
        /// Returns false without writing if the path is empty, the entries are null, or the built
        /// text exceeds MAX_LENGTH characters.
        /// </summary>
        public static bool Save(IEnumerable<KeyValuePair<string, double>> v_entries)
        {
            string s_ini = IniPath;
            if (string.IsNullOrEmpty(s_ini) || v_entries == null)
            {
                return false;
            }
            HashSet<string> v_seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            StringBuilder v_builder = new StringBuilder();
            foreach (KeyValuePair<string, double> v_entry in v_entries)
            {
                string s_name = ((v_entry.Key == null) ? "" : v_entry.Key.Trim());
                // A "//" inside a name would split the entry on reload, so it becomes "/"; names
                // are trimmed and blank ones dropped.
                s_name = s_name.Replace(DELIMITER, "/");
                // Duplicates are compared ignoring case, so the first spelling and value win.
                if (s_name.Length == 0 || !v_seen.Add(s_name))
                {
                    continue;
                }
                if (v_builder.Length > 0)
                {
                    v_builder.Append(DELIMITER);
                }
                // Values keep at most three decimals in invariant culture: 0.4567 is written as
                // "0.457" and 0.5 as "0.5".
                v_builder.Append(s_name).Append(PAIR).Append(v_entry.Value.ToString("0.###", CultureInfo.InvariantCulture));
            }
            if (v_builder.Length > MAX_LENGTH)
            {
                return false;
            }
            bool b_saved = UTL.SaveSetting(s_ini, SECTION, KEY_MATERIAL, v_builder.ToString());
            // Invalidate runs even when writing fails, so the next read goes back to the file.
            Invalidate();
            return b_saved;
        }
        public static bool EnsureDefaults()
        {
            string s_ini = IniPath;
            if (string.IsNullOrEmpty(s_ini))
            {
                return false;
            }
            // Returns false and writes nothing when the new section already parses to at least one
            // entry.
            if (Parse(UTL.GetSetting(s_ini, SECTION, KEY_MATERIAL, "")).Count > 0)
            {
                return false;
            }
            Dictionary<string, double> v_legacy = Parse(UTL.GetSetting(s_ini, LEGACY_SECTION, LEGACY_KEY, ""));
            // Legacy values are kept as they are; the built-ins are used only when the legacy key
            // yields nothing.
            if (v_legacy.Count == 0)
            {
                foreach (var v_builtin in BUILTIN)
                {
                    v_legacy[v_builtin.s_name] = v_builtin.f_friction;
                }
            }
            return Save(v_legacy);
        }
        private static Dictionary<string, double> Table()
        {
            lock (_lock)
            {
                if (_table != null)
                {
                    return _table;
                }
                string s_ini = IniPath;
                // A missing file caches an empty table until Invalidate.
                if (string.IsNullOrEmpty(s_ini) || !File.Exists(s_ini))
                {
                    return _table = Parse("");
                }
                _table = Parse(UTL.GetSetting(s_ini, SECTION, KEY_MATERIAL, ""));
                // The legacy key is read only if the new section parses to no entries.
                if (_table.Count == 0)
                {
                    _table = Parse(UTL.GetSetting(s_ini, LEGACY_SECTION, LEGACY_KEY, ""));
                }
                return _table;
            }
        }
        private static Dictionary<string, double> Parse(string s_raw)
        {
            Dictionary<string, double> v_dictionary = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrWhiteSpace(s_raw))
            {
                return v_dictionary;
            }
            foreach (string s_segment in s_raw.Split(new string[] { DELIMITER }, StringSplitOptions.None))
            {
                if (string.IsNullOrWhiteSpace(s_segment))
                {
                    continue;
                }
                // The last colon splits name from value, so names may contain colons; "Mix:A:0.4"
                // gives the name "Mix:A" and the value 0.4.
                int n_colon = s_segment.LastIndexOf(PAIR);
                // Segments without a colon, with nothing before it, or with nothing after it are
                // skipped.
                if (n_colon <= 0 || n_colon == s_segment.Length - 1)
                {
                    continue;
                }
                string s_name = s_segment.Substring(0, n_colon).Trim();
                // Unparsable values drop the entry; a repeated name keeps the later value.
                if (s_name.Length != 0 && FrictionResolver.TryParseFriction(s_segment.Substring(n_colon + 1), out var f_value))
                {
                    v_dictionary[s_name] = f_value;
                }
            }
            return v_dictionary;
        }
    }
}
