// Stand-in for RhinoCommon's Rhino.Render.Fields (FieldDictionary, Field): only the members this project calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.Fields
{
    /// <summary>A content's named values; names are case-sensitive.</summary>
    public class FieldDictionary
    {
        readonly Dictionary<string, Field> m_fields = new Dictionary<string, Field>(StringComparer.Ordinal);

        public Field GetField(string fieldName) => fieldName != null && m_fields.TryGetValue(fieldName, out var f) ? f : null;

        public void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (m_fields.TryGetValue(key, out var f)) f.Value = value;
            else m_fields[key] = new Field(value);
        }

        public void Set(string key, string value) => Set(key, (object)value);
        public void Set(string key, System.Drawing.Color value) => Set(key, (object)value);
    }

    public class Field
    {
        internal Field(object value) { Value = value; }

        internal object Value { get; set; }

        /// <summary>The value as T, converted where a plain conversion exists (a double read as float, a number read from text).</summary>
        public T GetValue<T>()
        {
            if (Value is T t) return t;
            if (Value == null) return default(T);
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(Value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
