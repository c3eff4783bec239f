// Stand-in for RhinoCommon's Rhino.Input.Custom option types: OptionToggle, OptionDouble, OptionInteger, OptionColor and CommandLineOption.

namespace Rhino.Input.Custom
{
    public class OptionToggle
    {
        public OptionToggle(bool initialValue, string offValue, string onValue)
        {
            CurrentValue = initialValue;
            OffValue = offValue ?? "No";
            OnValue = onValue ?? "Yes";
        }
        public bool CurrentValue { get; set; }
        public string OffValue { get; }
        public string OnValue { get; }
    }

    public class OptionDouble
    {
        public OptionDouble(double initialValue) { CurrentValue = initialValue; }
        public OptionDouble(double initialValue, double lowerLimit, double upperLimit) : this(initialValue)
        {
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
        }
        public OptionDouble(double initialValue, bool setLowerLimit, double limit) : this(initialValue)
        {
            if (setLowerLimit) LowerLimit = limit; else UpperLimit = limit;
        }
        public double CurrentValue { get; set; }
        public double? LowerLimit { get; }
        public double? UpperLimit { get; }
        internal bool Accepts(double v) => !double.IsNaN(v) && (LowerLimit == null || v >= LowerLimit) && (UpperLimit == null || v <= UpperLimit);
    }

    public class OptionInteger
    {
        public OptionInteger(int initialValue) { CurrentValue = initialValue; }
        public OptionInteger(int initialValue, int lowerLimit, int upperLimit) : this(initialValue)
        {
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
        }
        public OptionInteger(int initialValue, bool setLowerLimit, int limit) : this(initialValue)
        {
            if (setLowerLimit) LowerLimit = limit; else UpperLimit = limit;
        }
        public int CurrentValue { get; set; }
        public int? LowerLimit { get; }
        public int? UpperLimit { get; }
        internal bool Accepts(int v) => (LowerLimit == null || v >= LowerLimit) && (UpperLimit == null || v <= UpperLimit);
    }

    /// <summary>An option added to a Get call; Option() returns the one picked.</summary>
    public class CommandLineOption
    {
        internal enum Kind { Plain, Value, Toggle, Double, Integer, List, Color }

        internal Kind OptionKind;
        internal OptionToggle Toggle;
        internal OptionDouble Double;
        internal OptionInteger Integer;
        internal string[] ListValues;

        internal CommandLineOption(int index, string englishName, string localName)
        {
            Index = index;
            EnglishName = englishName ?? string.Empty;
            LocalName = localName ?? EnglishName;
        }

        public int Index { get; }
        public string EnglishName { get; }
        public string LocalName { get; }
        public string StringOptionValue { get; internal set; }
        public int CurrentListOptionIndex { get; internal set; } = -1;
        public string ListValue => ListValues != null && CurrentListOptionIndex >= 0 && CurrentListOptionIndex < ListValues.Length ? ListValues[CurrentListOptionIndex] : null;

        internal string Display()
        {
            switch (OptionKind)
            {
                case Kind.Toggle: return EnglishName + "=" + (Toggle.CurrentValue ? Toggle.OnValue : Toggle.OffValue);
                case Kind.Double: return EnglishName + "=" + Double.CurrentValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case Kind.Integer: return EnglishName + "=" + Integer.CurrentValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case Kind.List: return EnglishName + "=" + (ListValue ?? "");
                case Kind.Value: return EnglishName + "=" + StringOptionValue;
                default: return EnglishName;
            }
        }
    }
}
