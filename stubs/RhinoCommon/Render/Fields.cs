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
        public bool ContainsField(string fieldName) => GetField(fieldName) != null;
        public bool RemoveField(string fieldName) => fieldName != null && m_fields.Remove(fieldName);
        public int Count => m_fields.Count;
        public IEnumerable<Field> AllFields => m_fields.Values;

        public void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (m_fields.TryGetValue(key, out var f)) f.Value = value;
            else m_fields[key] = new Field(key, value);
        }

        public void Set(string key, string value) => Set(key, (object)value);
        public void Set(string key, bool value) => Set(key, (object)value);
        public void Set(string key, int value) => Set(key, (object)value);
        public void Set(string key, float value) => Set(key, (object)value);
        public void Set(string key, double value) => Set(key, (object)value);
        public void Set(string key, System.Drawing.Color value) => Set(key, (object)value);
        public void Set(string key, Guid value) => Set(key, (object)value);

        public bool TryGetValue<T>(string key, out T value)
        {
            var f = GetField(key);
            if (f == null) { value = default(T); return false; }
            try { value = f.GetValue<T>(); return true; }
            catch (InvalidCastException) { value = default(T); return false; }
            catch (FormatException) { value = default(T); return false; }
        }
    }

    public class Field
    {
        internal Field(string name, object value) { Name = name; Value = value; }

        public string Name { get; }
        internal object Value { get; set; }

        public object ValueAsObject() => Value;

        /// <summary>The value as T, converted where a plain conversion exists (a double read as float, a number read from text).</summary>
        public T GetValue<T>()
        {
            if (Value is T t) return t;
            if (Value == null) return default(T);
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(Value, target, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
    }
}
