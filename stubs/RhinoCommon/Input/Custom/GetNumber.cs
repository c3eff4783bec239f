// Stand-in for RhinoCommon's Rhino.Input.Custom GetNumber, GetInteger, GetString and GetOption: each reads a typed word.
using System.Globalization;

namespace Rhino.Input.Custom
{
    public class GetNumber : GetBaseClass
    {
        double? m_lower, m_upper;
        bool m_strictLower, m_strictUpper;

        public GetNumber() { }

        public void SetLowerLimit(double lowerLimit, bool strictlyGreaterThan) { m_lower = lowerLimit; m_strictLower = strictlyGreaterThan; }
        public void SetUpperLimit(double upperLimit, bool strictlyLessThan) { m_upper = upperLimit; m_strictUpper = strictlyLessThan; }

        public GetResult Get() => ReadInput();

        internal override bool TryValue(string word, out GetResult result)
        {
            result = GetResult.NoResult;
            if (!CommandLineInput.TryParseNumber(word, out double d)) return base.TryValue(word, out result);
            if (m_lower.HasValue && (m_strictLower ? d <= m_lower.Value : d < m_lower.Value))
            {
                RhinoApp.WriteLine("Number must be " + (m_strictLower ? "greater than " : "at least ") + m_lower.Value.ToString(CultureInfo.InvariantCulture) + ".");
                return false;
            }
            if (m_upper.HasValue && (m_strictUpper ? d >= m_upper.Value : d > m_upper.Value))
            {
                RhinoApp.WriteLine("Number must be " + (m_strictUpper ? "less than " : "at most ") + m_upper.Value.ToString(CultureInfo.InvariantCulture) + ".");
                return false;
            }
            result = SetNumber(d);
            return true;
        }
    }

    public class GetInteger : GetBaseClass
    {
        int? m_lower, m_upper;
        bool m_strictLower, m_strictUpper;

        public void SetLowerLimit(int lowerLimit, bool strictlyGreaterThan) { m_lower = lowerLimit; m_strictLower = strictlyGreaterThan; }
        public void SetUpperLimit(int upperLimit, bool strictlyLessThan) { m_upper = upperLimit; m_strictUpper = strictlyLessThan; }

        public new int Number() => (int)base.Number();

        public GetResult Get() => ReadInput();

        internal override bool TryValue(string word, out GetResult result)
        {
            result = GetResult.NoResult;
            if (!int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n)) return base.TryValue(word, out result);
            if (m_lower.HasValue && (m_strictLower ? n <= m_lower.Value : n < m_lower.Value))
            {
                RhinoApp.WriteLine("Number must be " + (m_strictLower ? "greater than " : "at least ") + m_lower.Value + ".");
                return false;
            }
            if (m_upper.HasValue && (m_strictUpper ? n >= m_upper.Value : n > m_upper.Value))
            {
                RhinoApp.WriteLine("Number must be " + (m_strictUpper ? "less than " : "at most ") + m_upper.Value + ".");
                return false;
            }
            result = SetNumber(n);
            return true;
        }
    }

    public class GetString : GetBaseClass
    {
        public GetResult Get() => ReadInput();

        internal override bool TryValue(string word, out GetResult result)
        {
            result = SetString(word);
            return true;
        }
    }

    public class GetOption : GetBaseClass
    {
        public GetResult Get() => ReadInput();
    }
}
