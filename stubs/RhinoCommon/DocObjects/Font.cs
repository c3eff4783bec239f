// Stand-in for RhinoCommon's Rhino.DocObjects.Font and FontQuartet: only the members this project calls.
using System.Collections.Generic;

namespace Rhino.DocObjects
{
    public class Font
    {
        public enum FontWeight { Unset = 0, Thin = 1, Ultralight = 2, Light = 3, Normal = 4, Medium = 5, Semibold = 6, Bold = 7, Ultrabold = 8, Heavy = 9 }
        public enum FontStyle { Unset = 0, Upright = 1, Italic = 2, Oblique = 3 }

        /// <summary>The faces the stand-in knows as installed.</summary>
        static readonly string[] s_installed = { "Arial", "Courier New", "Segoe UI", "Times New Roman" };

        public Font(string familyName) : this(familyName, FontWeight.Normal, FontStyle.Upright, false, false) { }

        /// <summary>
        /// The underlined and strikethrough arguments are dropped here, unlike RhinoCommon's Font,
        /// which keeps them.
        /// </summary>
        public Font(string familyName, FontWeight weight, FontStyle style, bool underlined, bool strikethrough)
        {
            FamilyName = string.IsNullOrEmpty(familyName) ? "Arial" : familyName;
            Weight = weight;
            Style = style;
        }

        public string FamilyName { get; }
        public string FaceName => FamilyName;
        public string QuartetName => FamilyName;
        public FontWeight Weight { get; }
        public FontStyle Style { get; }
        public bool Bold => Weight >= FontWeight.Semibold;
        public bool Italic => Style == FontStyle.Italic || Style == FontStyle.Oblique;
        public int Index { get; internal set; } = -1;

        /// <summary>The face of the named quartet with the given bold and italic; null for an empty name.</summary>
        public static Font FromQuartetProperties(string quartetName, bool bold, bool italic)
        {
            if (string.IsNullOrEmpty(quartetName)) return null;
            return new Font(quartetName, bold ? FontWeight.Bold : FontWeight.Normal, italic ? FontStyle.Italic : FontStyle.Upright, false, false);
        }

        public static FontQuartet[] InstalledFontsAsQuartets()
        {
            var list = new List<FontQuartet>();
            // Always the four fixed names of s_installed, whereas RhinoCommon lists the fonts
            // installed on the system.
            foreach (string s in s_installed) list.Add(new FontQuartet(s));
            return list.ToArray();
        }
    }

    public class FontQuartet
    {
        public FontQuartet(string name) { QuartetName = name; }
        public string QuartetName { get; }
    }
}
