using Rhino.DocObjects;
using System;
using System.Globalization;

namespace galvaVex.Physics.Analysis
{
	/// <summary>
	/// Defaults to density 1 from the default source until resolution fills it in.
	/// </summary>
	public class DensityInfo
	{
		public double Density = 1.0;
		public DensityOrigin Origin = DensityOrigin.Default;
		public string MaterialName;
		public string UnparsableValue;

		public bool UsedDefault => Origin == DensityOrigin.Default;
	}

	/// <summary>
	/// Resolves a body's density: the object's attribute user text, then the geometry's user
	/// text, then the material table entry for the named material, then a density inherited
	/// from a resolved parent, and only then 1 reported as the default.
	/// </summary>
	public static class DensityResolver
	{
		public static DensityInfo Resolve(RhinoObject p_object, DensityInfo p_inherited = null)
		{
			DensityInfo info = new DensityInfo();
			if (p_object == null)
				return info;

			// The material name is read first so it is reported even when an explicit density
			// wins.
			info.MaterialName = FirstUserString(p_object, "Material");

			string raw = p_object.Attributes?.GetUserString("Density");
			if (TryParseDensity(raw, out double density))
			{
				info.Density = density;
				info.Origin = DensityOrigin.AttributeUserText;
				return info;
			}
			// Text that is there but did not parse is kept so it can be reported; the attribute
			// value comes before the geometry value.
			string attributeValue = string.IsNullOrWhiteSpace(raw) ? null : raw;

			raw = p_object.Geometry?.GetUserString("Density");
			if (TryParseDensity(raw, out density))
			{
				info.Density = density;
				info.Origin = DensityOrigin.GeometryUserText;
				return info;
			}
			if (attributeValue == null && !string.IsNullOrWhiteSpace(raw))
				attributeValue = raw;

			if (MaterialDensityTable.TryGetDensity(info.MaterialName, out density))
			{
				info.Density = density;
				info.Origin = DensityOrigin.MaterialTable;
				info.UnparsableValue = attributeValue;
				return info;
			}

			// A parent's density passes down only when the parent did not itself fall back to the
			// default.
			if (p_inherited != null && !p_inherited.UsedDefault)
			{
				info.Density = p_inherited.Density;
				info.Origin = DensityOrigin.Inherited;
				if (info.MaterialName == null)
					info.MaterialName = p_inherited.MaterialName;
				info.UnparsableValue = attributeValue;
				return info;
			}

			info.Density = 1.0;
			info.Origin = DensityOrigin.Default;
			info.UnparsableValue = attributeValue;
			return info;
		}

		/// <summary>
		/// Change stamp over the density and material user text on the object's attributes and
		/// its geometry. Each value keeps its own slot, so moving a value from one level to the
		/// other changes the stamp.
		/// </summary>
		public static string Stamp(RhinoObject p_object)
		{
			if (p_object == null)
				return "";
			ObjectAttributes attributes = p_object.Attributes;
			Rhino.Geometry.GeometryBase geometry = p_object.Geometry;
			// Null parts join as empty text, so a missing value and an empty one give the same
			// stamp.
			return attributes?.GetUserString("Density")
				+ '\x1' + geometry?.GetUserString("Density")
				+ '\x1' + attributes?.GetUserString("Material")
				+ '\x1' + geometry?.GetUserString("Material");
		}

		private static string FirstUserString(RhinoObject p_object, string s_key)
		{
			string value = p_object.Attributes?.GetUserString(s_key);
			if (!string.IsNullOrWhiteSpace(value))
				return value;
			value = p_object.Geometry?.GetUserString(s_key);
			if (!string.IsNullOrWhiteSpace(value))
				return value;
			return null;
		}

		public static bool TryParseDensity(string s_raw, out double f_density)
		{
			f_density = 0;
			if (string.IsNullOrWhiteSpace(s_raw))
				return false;

			string trimmed = s_raw.Trim();
			// Invariant culture is tried first, so "1.5" is read as one and a half even under a
			// culture that uses a decimal comma.
			if (!double.TryParse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) &&
				!double.TryParse(trimmed, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
				return false;

			// Only finite positive densities are accepted; zero, negatives, NaN and infinities
			// count as unparsable.
			if (double.IsNaN(value) || double.IsInfinity(value) || value <= 0)
				return false;

			f_density = value;
			return true;
		}
	}
}
