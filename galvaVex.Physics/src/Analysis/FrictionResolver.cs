using System;
using System.Globalization;
using Rhino.DocObjects;

namespace galvaVex.Physics.Analysis
{
  // resolves the Friction value of a single physics object with an explicit precedence list:
  //   1. the object's own `Friction` user-text    (RhinoObject.Attributes)
  //   2. the object's geometry's `Friction` user-text  (e.g. Brep.SetUserString)
  //   3. the built-in MaterialFrictionTable keyed off the `Material` user-text
  //   4. the f_default that was passed in
  public static class FrictionResolver
  {
    /// <summary>
    /// Upper bound for accepted friction values; anything parsed above it is rejected and the
    /// lookup falls through to the next source.
    /// </summary>
    public const double MAX_FRICTION = 10.0;

    public static FrictionInfo Resolve(RhinoObject p_object, double f_default, string s_material = null)
    {
      var t_result = new FrictionInfo() { Friction = f_default };
      if (p_object == null) return t_result;

      // own attributes win over the geometry's

      string t_raw = p_object.Attributes?.GetUserString("Friction");
      if (TryParseFriction(t_raw, out double t_friction))
      {
        t_result.Friction = t_friction;
        t_result.Origin = FrictionOrigin.UserText;
        return t_result;
      }
      // Remember the first non-blank value that failed to parse, so a typo is reported even when a
      // later source supplies the friction.
      string t_badRaw = string.IsNullOrWhiteSpace(t_raw) ? null : t_raw;

      t_raw = p_object.Geometry?.GetUserString("Friction");
      if (TryParseFriction(t_raw, out t_friction))
      {
        t_result.Friction = t_friction;
        t_result.Origin = FrictionOrigin.UserText;
        return t_result;
      }
      // Only kept if the object's own text was blank; an unparsable attribute value takes priority
      // over the geometry's.
      if (t_badRaw == null && !string.IsNullOrWhiteSpace(t_raw)) t_badRaw = t_raw;

      // An explicit material name overrides the Material user-text on the object or its geometry.
      if (MaterialFrictionTable.TryGetFriction(s_material ?? MaterialName(p_object), out t_friction))
      {
        t_result.Friction = t_friction;
        t_result.Origin = FrictionOrigin.MaterialTable;
        t_result.UnparsableValue = t_badRaw;
        return t_result;
      }

      // Origin Default with UnparsableValue set means a Friction text existed but was invalid.
      t_result.Friction = f_default;
      t_result.Origin = FrictionOrigin.Default;
      t_result.UnparsableValue = t_badRaw;
      return t_result;
    }

    // snapshot of the object's and the geometry's Friction user-texts
    public static string Stamp(RhinoObject p_object)
    {
      if (p_object == null) return "";
      // The separator keeps "a"+"" distinct from ""+"a", so comparing stamps detects a value
      // moving between object and geometry.
      return p_object.Attributes?.GetUserString("Friction") + "\x01" + p_object.Geometry?.GetUserString("Friction");
    }

    private static string MaterialName(RhinoObject p_object)
    {
      string t_raw = p_object.Attributes?.GetUserString("Material");
      if (!string.IsNullOrWhiteSpace(t_raw)) return t_raw;
      t_raw = p_object.Geometry?.GetUserString("Material");
      return string.IsNullOrWhiteSpace(t_raw) ? null : t_raw;
    }

    public static bool TryParseFriction(string s_raw, out double f_friction)
    {
      f_friction = 0;
      if (string.IsNullOrWhiteSpace(s_raw)) return false;
      string t_raw = s_raw.Trim();
      // invariant first (so a stray decimal comma doesn't change meaning on comma-decimal cultures),
      // then the current culture so a locale-formatted "0,38" typed by the user is still accepted
      if (!double.TryParse(t_raw, NumberStyles.Float, CultureInfo.InvariantCulture, out double t_value)
       && !double.TryParse(t_raw, NumberStyles.Float, CultureInfo.CurrentCulture, out t_value)) return false;
      // "NaN" and "Infinity" parse successfully, so they are excluded explicitly.
      if (double.IsNaN(t_value) || double.IsInfinity(t_value)) return false;
      // Bounds are inclusive: 0 and 10 are both accepted.
      if (t_value < 0 || t_value > MAX_FRICTION) return false;
      f_friction = t_value;
      return true;
    }
  }
}
