// Stand-in for Grasshopper's plain goo types GH_Number, GH_Integer, GH_Boolean, GH_String, GH_Colour and GH_ObjectWrapper.
using System;
using System.Drawing;
using System.Globalization;

namespace Grasshopper.Kernel.Types
{
    public class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double value) : base(value) { }

        public override string TypeName => "Number";

        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            // Booleans are refused in this stub, while Grasshopper turns true into 1 and false
            // into 0.
            if (source is bool || !(source is IConvertible convertible)) return base.CastFrom(source);
            try
            {
                m_value = convertible.ToDouble(CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception) { return false; }
        }

        public override string ToString() => m_value.ToString(CultureInfo.InvariantCulture);
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int value) : base(value) { }

        public override string TypeName => "Integer";

        /// <summary>Numbers are rounded to the nearest integer, as Grasshopper does.</summary>
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            // Booleans are refused here as well, unlike Grasshopper, where true gives 1.
            if (source is bool || !(source is IConvertible convertible)) return base.CastFrom(source);
            try
            {
                m_value = (int)Math.Round(convertible.ToDouble(CultureInfo.InvariantCulture), MidpointRounding.AwayFromZero);
                return true;
            }
            catch (Exception) { return false; }
        }
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }

        public override string TypeName => "Boolean";

        /// <summary>Also takes numbers (zero is false) and the texts "true" and "false".</summary>
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (!(source is IConvertible convertible)) return base.CastFrom(source);
            try
            {
                m_value = source is string s ? bool.Parse(s.Trim()) : convertible.ToBoolean(CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception) { return false; }
        }
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string value) : base(value) { }

        public override string TypeName => "Text";

        /// <summary>Takes any value as its text.</summary>
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source == null) return false;
            m_value = source is IConvertible convertible ? convertible.ToString(CultureInfo.InvariantCulture) : source.ToString();
            return true;
        }

        public override string ToString() => m_value ?? string.Empty;
    }

    public class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour() { }
        public GH_Colour(Color value) : base(value) { }

        /// <summary>
        /// With no CastFrom override, only Color values cast in this stub, while Grasshopper's
        /// GH_Colour also reads colour names and "R,G,B" text.
        /// </summary>
        public override string TypeName => "Colour";
    }

    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object value) : base(value) { }

        public override string TypeName => "Object";

        public override bool CastFrom(object source)
        {
            m_value = source is IGH_Goo goo ? goo.ScriptVariable() : source;
            return true;
        }
    }
}
