using Rhino;
using System.Globalization;

namespace galvaVex.Utilities;

/// <summary>
/// Decimal precision needed to display a value at the document's absolute tolerance. Tolerance
/// 0.001 -> 3; 0.01 -> 2; 0.016 -> 3; 0.160 -> 2 (round-trip formatting drops the trailing
/// zero, giving "0.16"); plain whole numbers land back at 0.
/// </summary>
static class ToleranceDigits
{
    public static int Of(RhinoDoc doc)
    {
        // R = round-trip format, shortest string that still parses back to the same double,
        // so scientific notation ("1E-08") and plain ("0.001") both flow through one
        // path with no extra normalisation.
        string s_tolerance = doc.ModelAbsoluteTolerance.ToString("R", CultureInfo.InvariantCulture);

        // Scientific case: digits after the E are the negated exponent (E-3 -> 3, E+2 -> 0).
        int n_e = s_tolerance.IndexOfAny(['E', 'e']);
        if (n_e >= 0)
        {
            // A positive or zero exponent (E+2, E0) means a tolerance of at least 1, which needs
            // no decimals.
            if (int.TryParse(s_tolerance[(n_e + 1) ..], NumberStyles.Integer, CultureInfo.InvariantCulture, out int exp) && exp < 0)
                return -exp;
            // This also catches an exponent that fails to parse.
            return 0;
        }

        // Plain literal: count fractional digits after the decimal point (3 in "0.001", 2 in "0.16").
        int n_dot = s_tolerance.IndexOf('.');
        // For "0.001", the length is 5 and the dot is at 1, so 5 − 1 − 1 = 3. A whole number such
        // as "1" has no dot and gives 0.
        return n_dot < 0 ? 0 : s_tolerance.Length - n_dot - 1;
    }
}
