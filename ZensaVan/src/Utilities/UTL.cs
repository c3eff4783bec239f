using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace ZensaVan.Utilities
{
    /// <summary>
    /// Settings kept in ini files ([section] then key=value lines), the folder that holds them,
    /// and angle conversions.
    /// </summary>
    public static class UTL
    {
        /// <summary>
        /// The shared preferences folder of galvaVex: it holds galvaVex.ini and the plug-in's
        /// other working files. It is created when missing.
        /// </summary>
        public static string GalvaVexDirectory()
        {
            string s_dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData,
                                                                  Environment.SpecialFolderOption.Create), "galvaVex");
            Directory.CreateDirectory(s_dir);
            return s_dir;
        }

        /// <summary>Reads a text value; the default when the file, section or key is missing.</summary>
        public static string GetSetting(string s_ini, string s_section, string s_key, string s_default)
        {
            return ReadValue(s_ini, s_section, s_key) ?? s_default;
        }

        /// <summary>Reads a bool value; the default when it is missing or no bool.</summary>
        public static bool GetSetting(string s_ini, string s_section, string s_key, bool b_default)
        {
            return bool.TryParse(ReadValue(s_ini, s_section, s_key), out var b_value) ? b_value : b_default;
        }

        /// <summary>Reads an int value; the default when it is missing or no integer.</summary>
        public static int GetSetting(string s_ini, string s_section, string s_key, int n_default)
        {
            return int.TryParse(ReadValue(s_ini, s_section, s_key), NumberStyles.Integer, CultureInfo.InvariantCulture,
                                out var n_value) ? n_value : n_default;
        }

        /// <summary>Reads a double value; the default when it is missing or no number.</summary>
        public static double GetSetting(string s_ini, string s_section, string s_key, double d_default)
        {
            return double.TryParse(ReadValue(s_ini, s_section, s_key), NumberStyles.Float, CultureInfo.InvariantCulture,
                                   out var d_value) ? d_value : d_default;
        }

        /// <summary>
        /// Writes a value under the section and key, keeping the file's other lines; false when the
        /// file cannot be written.
        /// </summary>
        public static bool SaveSetting<T>(string s_ini, string s_section, string s_key, T v_value)
        {
            try
            {
                WriteValue(s_ini, s_section, s_key, v_value);
                return true;
            }
            catch (Exception v_ex) when (v_ex is IOException || v_ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static void WriteValue<T>(string s_ini, string s_section, string s_key, T v_value)
        {
            string s_value = Convert.ToString(v_value, CultureInfo.InvariantCulture) ?? "";
            var v_lines = File.Exists(s_ini) ? new List<string>(File.ReadAllLines(s_ini)) : new List<string>();
            int n_section = v_lines.FindIndex(l => IsSection(l, s_section));
            if (n_section < 0)
            {
                v_lines.Add("[" + s_section + "]");
                v_lines.Add(s_key + "=" + s_value);
            }
            else
            {
                int n_end = n_section + 1;
                while (n_end < v_lines.Count && !v_lines[n_end].TrimStart().StartsWith("[")) n_end++;
                int n_key = v_lines.FindIndex(n_section + 1, n_end - n_section - 1, l => KeyOf(l) == s_key);
                if (n_key >= 0) v_lines[n_key] = s_key + "=" + s_value;
                else v_lines.Insert(n_end, s_key + "=" + s_value);
            }
            string s_dir = Path.GetDirectoryName(s_ini);
            if (!string.IsNullOrEmpty(s_dir)) Directory.CreateDirectory(s_dir);
            File.WriteAllLines(s_ini, v_lines);
        }

        /// <summary>Degrees to radians.</summary>
        public static double ToRadian(double d_degree) => d_degree * Math.PI / 180.0;

        /// <summary>Radians to degrees.</summary>
        public static double ToAngle(double d_radian) => d_radian * 180.0 / Math.PI;

        private static string ReadValue(string s_ini, string s_section, string s_key)
        {
            if (!File.Exists(s_ini)) return null;
            bool b_inSection = false;
            foreach (string s_line in File.ReadLines(s_ini))
            {
                if (s_line.TrimStart().StartsWith("[")) b_inSection = IsSection(s_line, s_section);
                else if (b_inSection && KeyOf(s_line) == s_key) return s_line.Substring(s_line.IndexOf('=') + 1);
            }
            return null;
        }

        private static bool IsSection(string s_line, string s_section) => s_line.Trim() == "[" + s_section + "]";

        private static string KeyOf(string s_line)
        {
            int n_eq = s_line.IndexOf('=');
            return n_eq < 0 ? null : s_line.Substring(0, n_eq).Trim();
        }
    }
}
