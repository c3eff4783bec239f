/*
 * Keeps a table of material names and densities in an ini file in the galvaVex directory, stored
 * as two parallel lists joined with DELIMITER under one section, and finds an object's density
 * from its user strings. Load reads both lists, seeds them when either is blank and pairs them by
 * position; Save writes a table back in the same shape, so both depend on matching order. Of tries
 * a density string on the object first and only then looks its material name up with Find, and
 * Assign writes both strings that Of reads.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Rhino;
using Rhino.DocObjects;
using ZensaVan.Localization;
using ZensaVan.Utilities;

namespace galvaVex.Utilities
{
    internal static class DensityLibrary
    {
        public static string IniPath
        {
            get { return Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini"); }
        }

        /// <summary>
        /// Pairs names[i] with values[i] only for i below the shorter list's length. A blank name
        /// or a value that Parse rejects skips that pair without shifting later ones: names
        /// "A//B//C" with values "1.2//x//3" give A=1.2 and C=3.
        /// </summary>
        public static List<DensityEntry> Load()
        {
            string path = IniPath;

            string names = UTL.GetSetting(path, SECTION, KEY_MATERIAL, "");
            string values = UTL.GetSetting(path, SECTION, KEY_DENSITY, "");

            // Both keys are reseeded and saved together even when only one is blank, so the two
            // lists that follow have equal length.
            if (string.IsNullOrWhiteSpace(names) || string.IsNullOrWhiteSpace(values))
            {
                names = SEED_NAMES;
                values = SEED_VALUES;
                UTL.SaveSetting(path, SECTION, KEY_MATERIAL, names);
                UTL.SaveSetting(path, SECTION, KEY_DENSITY, values);
            }

            // StringSplitOptions.None keeps empty pieces, so a blank slot still holds its index
            // and names and values at the same index stay paired.
            string[] sep = new string[] { DELIMITER };
            string[] a_names = names.Split(sep, System.StringSplitOptions.None);
            string[] a_values = values.Split(sep, System.StringSplitOptions.None);

            List<DensityEntry> v_out = new List<DensityEntry>();
            int n = System.Math.Min(a_names.Length, a_values.Length);
            for (int i = 0; i < n; i++)
            {
                string s_name = (a_names[i] ?? "").Trim();
                double f_density;
                if (s_name.Length == 0) continue;
                if (!Parse(a_values[i], out f_density)) continue;
                v_out.Add(new DensityEntry(s_name, f_density));
            }
            return v_out;
        }

        /// <summary>
        /// Writes each entry's Name and Text in list order with no filtering; pairs with a blank
        /// name or unparseable text are dropped on the next Load.
        /// </summary>
        public static void Save(List<DensityEntry> v_entries)
        {
            List<string> names = new List<string>(v_entries.Count);
            List<string> values = new List<string>(v_entries.Count);
            foreach (DensityEntry d in v_entries)
            {
                names.Add(d.Name);
                values.Add(d.Text);
            }

            string path = IniPath;
            UTL.SaveSetting(path, SECTION, KEY_MATERIAL, string.Join(DELIMITER, names));
            UTL.SaveSetting(path, SECTION, KEY_DENSITY, string.Join(DELIMITER, values));
        }

        /// <summary>
        /// Compares trimmed names ordinally, ignoring case, and returns the first match, so with
        /// duplicate names the earlier entry wins; a blank name gives false with f_density 0.
        /// </summary>
        public static bool Find(List<DensityEntry> v_entries, string s_name, out double f_density)
        {
            f_density = 0;
            if (string.IsNullOrWhiteSpace(s_name)) return false;
            string s_key = s_name.Trim();
            foreach (DensityEntry d in v_entries)
            {
                if (string.Equals(d.Name.Trim(), s_key, System.StringComparison.OrdinalIgnoreCase))
                {
                    f_density = d.Density;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The invariant culture is tried first, so "1.05" reads as 1.05 everywhere; the current
        /// culture is the fallback for text such as "1,05" under a comma-decimal culture. Only
        /// values above zero pass: "0" or "-2" return false, though f_density then holds the parsed
        /// number.
        /// </summary>
        public static bool Parse(string s_raw, out double f_density)
        {
            f_density = 0;
            if (string.IsNullOrWhiteSpace(s_raw)) return false;
            s_raw = s_raw.Trim();

            if (!double.TryParse(s_raw, NumberStyles.Float, CultureInfo.InvariantCulture, out f_density))
                if (!double.TryParse(s_raw, NumberStyles.Float, CultureInfo.CurrentCulture, out f_density))
                    return false;

            return f_density > 0;
        }

        /// <summary>
        /// Order is the attribute density string, then the geometry density string, then a table
        /// lookup of the material name; a density string that Parse rejects falls through to the
        /// next source. The geometry's material name is used only when the attributes yield null.
        /// </summary>
        public static bool Of(RhinoObject obj, List<DensityEntry> v_table, out double f_density)
        {
            f_density = 0;
            if (obj == null) return false;

            if (obj.Attributes != null && Parse(obj.Attributes.GetUserString(USER_DENSITY), out f_density)) return true;
            if (obj.Geometry != null && Parse(obj.Geometry.GetUserString(USER_DENSITY), out f_density)) return true;

            string s_mat = obj.Attributes?.GetUserString(USER_MATERIAL) ?? obj.Geometry?.GetUserString(USER_MATERIAL);
            return Find(v_table, s_mat, out f_density);
        }

        /// <summary>
        /// Sets both user strings on a duplicate of each object's attributes and commits it
        /// quietly, counting only objects the document accepted. Because Of reads Density first,
        /// the density written here decides later lookups even if the table entry for that name
        /// changes.
        /// </summary>
        public static int Assign(RhinoDoc doc, IEnumerable<RhinoObject> v_objects, DensityEntry entry)
        {
            int n = 0;
            foreach (RhinoObject obj in v_objects)
            {
                if (obj == null) continue;
                ObjectAttributes attr = obj.Attributes.Duplicate();
                attr.SetUserString(USER_DENSITY, entry.Text);
                attr.SetUserString(USER_MATERIAL, entry.Name);
                if (doc.Objects.ModifyAttributes(obj, attr, true)) n++;
            }
            return n;
        }

        public const string USER_DENSITY = "Density";
        public const string USER_MATERIAL = "Material";

        private const string SECTION = "weightdensity";

        private const string KEY_MATERIAL = "material";
        private const string KEY_DENSITY = "density";
        /// <summary>
        /// A material name containing this text would split into two items on the next Load and
        /// misalign the pairs.
        /// </summary>
        private const string DELIMITER = "//";

        /// <summary>
        /// Paired by position with SEED_VALUES; both hold 27 items, so the 19th name, Copper, pairs
        /// with the 19th value, 8.96.
        /// </summary>
        private static readonly string SEED_NAMES =
            "ABS"                       + DELIMITER +
            "Acrylic"                   + DELIMITER +
            "Acetal"                    + DELIMITER +
            "Nylon6"                    + DELIMITER +
            "Nylon12"                   + DELIMITER +
            "Polycarboate(PC)"          + DELIMITER +
            "Polyester PET"             + DELIMITER +
            "LDPE"                      + DELIMITER +
            "HDPE"                      + DELIMITER +
            "Polypropylene(PP)"         + DELIMITER +
            "PVC-Rigid"                 + DELIMITER +
            "PVC-Flexible"              + DELIMITER +
            "SAN"                       + DELIMITER +
            "T/P Ruber"                 + DELIMITER +
            "T/P Elastomer"             + DELIMITER +
            "Polystyrene(PS)"           + DELIMITER +
            "Aluminum"                  + DELIMITER +
            "Aluminum6061"              + DELIMITER +
            "Copper"                    + DELIMITER +
            "Silver"                    + DELIMITER +
            "Platinum"                  + DELIMITER +
            "14k Palladium White Gold"  + DELIMITER +
            "18k Palladium White Gold"  + DELIMITER +
            "14k Yellow Gold"           + DELIMITER +
            "18k Yellow Gold"           + DELIMITER +
            "14k Rose Gold"             + DELIMITER +
            "24K Gold";

        /// <summary>
        /// Written with '.' decimals so Parse's invariant-culture attempt reads them under any
        /// current culture.
        /// </summary>
        private static readonly string SEED_VALUES =
            "1.05"   + DELIMITER +
            "1.16"   + DELIMITER +
            "1.42"   + DELIMITER +
            "1.14"   + DELIMITER +
            "1.03"   + DELIMITER +
            "1.42"   + DELIMITER +
            "1.4"    + DELIMITER +
            "0.92"   + DELIMITER +
            "0.96"   + DELIMITER +
            "0.9"    + DELIMITER +
            "1.39"   + DELIMITER +
            "1.29"   + DELIMITER +
            "1.08"   + DELIMITER +
            "1.08"   + DELIMITER +
            "0.97"   + DELIMITER +
            "1.05"   + DELIMITER +
            "2.6"    + DELIMITER +
            "2.7"    + DELIMITER +
            "8.96"   + DELIMITER +
            "10.2"   + DELIMITER +
            "20.7"   + DELIMITER +
            "14.6"   + DELIMITER +
            "15.9"   + DELIMITER +
            "13"     + DELIMITER +
            "15.6"   + DELIMITER +
            "13"     + DELIMITER +
            "19.3";
    }
}
