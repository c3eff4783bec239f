using System;
using System.Linq;
using galvaVex.Physics.Localization;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using ZensaVan.Localization;
using System.Security.Cryptography;

namespace galvaVex.Physics
{
    public static partial class GL
    {
        /// <summary>
        /// <para>Call GL.L.STR() to get the translated string based on the current Language settings, and the key string passed.</para>
        /// <para>You can also use LocalizerHelper to get the directory path.</para>
        /// </summary>
        public static readonly Localizer L;

        #region Physical constants and default values
        // ---- Physical constants ----

        /// <summary>Standard gravity in mm/s^2</summary>
        public const double GRAVITY_MM_S2 = 9806.65;

        /// <summary>Default body density</summary>
        public const double DEFAULT_DENSITY = 1.0;

        // ---- SafeDynamicData keys ----

        /// <summary>Per-rigid-body density override (double)</summary>
        public const string KEY_DENSITY = "Density";

        /// <summary>Per-rigid-body material preset name (string)</summary>
        public const string KEY_MATERIAL = "Material";

        /// <summary>Per-rigid-body friction coefficient (double)</summary>
        public const string KEY_FRICTION = "Friction";

        /// <summary>Default static friction coefficient</summary>
        public const double DEFAULT_FRICTION = 0.4;
        #endregion

        /// <summary>
        /// gravity value converted to model units
        /// </summary>
        /// <param name="p_doc"></param>
        /// <returns></returns>
        public static double GravityInModelUnits(RhinoDoc p_doc)
        {
            // Gravity is defined in mm, so convert to model units
            double scale = RhinoMath.UnitScale(p_doc.ModelUnitSystem, UnitSystem.Millimeters);
            // The scale is millimetres per model unit; in meters it is 1000, so 9806.65 / 1000 =
            // 9.80665. A non-positive scale falls back to the millimetre value.
            return (scale > 0) ? (GRAVITY_MM_S2 / scale) : GRAVITY_MM_S2;
        }

        /// <summary>Newton -> model force unit conversion factor</summary>
        public static double NewtonToModelForce(RhinoDoc p_doc)
        {
            double scale = RhinoMath.UnitScale(p_doc.ModelUnitSystem, UnitSystem.Millimeters);
            // Same scale as gravity: in meters this gives 1e6 / 1000 = 1000; in millimetres it
            // stays 1e6. A non-positive scale returns 1e6 unchanged.
            return (scale > 0) ? (1e6 / scale) : 1e6;
        }

        /// <summary>
        /// A call with only a key binds to this overload, so no formatting is attempted.
        /// </summary>
        public static string STR(string s_key)
        {
            return L.STR(s_key);
        }

        /// <summary>
        /// A localized string keyed by <paramref name="s_key"/>, formatted with <paramref name="v_args"/>.
        /// </summary>
        public static string STR(string s_key, params object[] v_args)
        {
            // If the translated text and arguments don't match, the raw text is returned with the
            // arguments appended, e.g. "Text [3, abc]". Null arguments show as empty entries.
            try { return L.STR(s_key, v_args); }
            catch (System.FormatException)
            {
                string text = L.STR(s_key);
                if (v_args == null || v_args.Length == 0) return text;
                return text + " [" + string.Join(", ", System.Array.ConvertAll(v_args, a => a?.ToString() ?? "")) + "]";
            }
        }
    }
}
