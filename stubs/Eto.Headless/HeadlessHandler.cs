// Headless stand-in platform for Eto.Forms: one DispatchProxy handler that keeps what is set on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Eto.Drawing;
using Eto.Forms;

namespace Eto.Headless
{
    /// <summary>
    /// Handler for any Eto handler interface: property setters store, getters answer the stored value
    /// (or a plain default), a changed value calls the widget's <c>On{Property}Changed</c> callback.
    /// </summary>
    public partial class HeadlessHandler : DispatchProxy
    {
        internal Type Iface;
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal static T Make<T>() where T : class
        {
            T proxy = Create<T, HeadlessHandler>();
            ((HeadlessHandler)(object)proxy).Iface = typeof(T);
            return proxy;
        }

        /// <summary>Values kept by a shared handler's <c>Create</c> as the drawing object's control object.</summary>
        internal sealed class Bag : Dictionary<string, object>
        {
            public Bag() : base(StringComparer.OrdinalIgnoreCase) { }
        }

        bool Is<T>() => typeof(T).IsAssignableFrom(Iface);

        Widget Owner => _values.TryGetValue("Widget", out object w) ? w as Widget : null;

        /// <summary>
        /// Every call on the handler interface lands here. Unlike the handlers of a real Eto
        /// platform, which drive native controls, nothing is shown or drawn here. A call that none
        /// of the branches below matches gets only Default's empty answer.
        /// </summary>
        protected override object Invoke(MethodInfo p_method, object[] p_args)
        {
            string s_name = p_method.Name;
            p_args = p_args ?? new object[0];
            if (TryDrawing(s_name, p_args, p_method.ReturnType, out object result)
                || TryForms(s_name, p_args, p_method.ReturnType, out result))
                return result;

            if (p_method.IsSpecialName && s_name.StartsWith("get_", StringComparison.Ordinal) && p_args.Length == 0)
                return Get(s_name.Substring(4), p_method.ReturnType);
            if (p_method.IsSpecialName && s_name.StartsWith("set_", StringComparison.Ordinal) && p_args.Length == 1)
            {
                Set(s_name.Substring(4), p_args[0], p_method.GetParameters()[0].ParameterType);
                return null;
            }

            if (s_name.StartsWith("Create", StringComparison.Ordinal))
            {
                // Widget handlers keep the creation arguments as properties; shared handlers hand back a bag.
                var bag = p_method.ReturnType == typeof(void) ? null : new Bag();
                ParameterInfo[] a_params = p_method.GetParameters();
                for (int i = 0; i < a_params.Length; i++)
                {
                    string s_key = Capital(a_params[i].Name);
                    if (bag != null) bag[s_key] = p_args[i];
                    else _values[s_key] = p_args[i];
                }
                return bag;
            }

            // Shared handlers: GetX(obj) / SetX(obj, value) read and write the bag made by Create.
            if (p_args.Length >= 1 && s_name.Length > 3 && ControlObjectOf(p_args[0]) is Bag v_bag)
            {
                string s_key = s_name.Substring(3);
                if (s_name.StartsWith("Set", StringComparison.Ordinal) && p_args.Length == 2)
                {
                    v_bag[s_key] = p_args[1];
                    return null;
                }
                if (s_name.StartsWith("Get", StringComparison.Ordinal) && v_bag.TryGetValue(s_key, out object v_value))
                    return v_value ?? Default(s_key, p_method.ReturnType);
            }

            return Default(s_name, p_method.ReturnType);
        }

        static string Capital(string s) => string.IsNullOrEmpty(s) ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);

        static object ControlObjectOf(object o) => (o as IControlObjectSource)?.ControlObject;

        /// <summary>The stored value of a property, or its starting value.</summary>
        object Get(string s_name, Type type)
        {
            if (Is<Control.IHandler>() && (s_name == "Width" || s_name == "Height"))
            {
                var size = (Size)Get("Size", typeof(Size));
                return s_name == "Width" ? size.Width : size.Height;
            }
            if (_values.TryGetValue(s_name, out object value) && (value != null || !type.IsValueType || Nullable.GetUnderlyingType(type) != null))
                return value;
            value = Start(s_name, type);
            if (value == null && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                value = Activator.CreateInstance(type);
            _values[s_name] = value;
            return value;
        }

        /// <summary>Stores a value; a changed value raises the widget's matching Changed callback.</summary>
        void Set(string s_name, object value, Type type)
        {
            if (Is<Control.IHandler>() && (s_name == "Width" || s_name == "Height"))
            {
                var size = (Size)Get("Size", typeof(Size));
                size = s_name == "Width" ? new Size((int)value, size.Height) : new Size(size.Width, (int)value);
                Set("Size", size, typeof(Size));
                return;
            }
            object old = s_name == "Widget" || s_name == "ID" || (type == typeof(Font) && !_values.ContainsKey(s_name))
                ? null : Get(s_name, type);
            if (value != null && type.IsValueType && Nullable.GetUnderlyingType(type) == null && value.GetType() != type)
                value = Convert.ChangeType(value, type);
            bool b_same = Equals(old, value)
                || (old is IEnumerable<int> a && value is IEnumerable<int> b && a.SequenceEqual(b));
            _values[s_name] = value;
            if (b_same || s_name == "Widget" || s_name == "ID")
                return;
            AfterSet(s_name, value);
            Raise(Is<Grid.IHandler>() && s_name == "SelectedRows" ? "SelectionChanged" : s_name + "Changed", EventArgs.Empty);
        }

        /// <summary>
        /// Calls the widget's callback <c>On{p_event}(widget, e)</c> when its callback interface has it.
        /// </summary>
        internal void Raise(string s_event, EventArgs e)
        {
            Widget widget = Owner;
            object callback = (widget as ICallbackSource)?.Callback;
            if (callback == null)
                return;
            string s_method = "On" + s_event;
            MethodInfo method = callback.GetType().GetInterfaces()
                .SelectMany(i => i.GetMethods())
                .FirstOrDefault(m => m.Name == s_method && m.GetParameters().Length == 2
                    && m.GetParameters()[0].ParameterType.IsInstanceOfType(widget)
                    && m.GetParameters()[1].ParameterType.IsInstanceOfType(e));
            if (method == null)
                return;
            try
            {
                method.Invoke(callback, new object[] { widget, e });
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        /// <summary>Starting value of a property that was never set.</summary>
        object Start(string s_name, Type type)
        {
            object special = StartDrawing(s_name, type) ?? StartForms(s_name, type);
            if (special != null)
                return special;
            switch (s_name)
            {
                case "Enabled":
                case "Visible":
                case "TabStop":
                case "ShowHeader":
                case "Closeable":
                case "AllowEmptySelection":
                case "RecurseToChildren":
                    if (type == typeof(bool)) return true;
                    break;
                case "SelectedIndex":
                case "SelectedRow":
                    if (type == typeof(int)) return -1;
                    break;
                case "Checked":
                    if (type == typeof(bool?)) return (bool?)false;
                    break;
                case "Text":
                case "Title":
                    if (type == typeof(string)) return "";
                    break;
                case "Font":
                    if (type == typeof(Font)) return new Font(SystemFont.Default);
                    break;
                case "DataStore":
                    return null;
            }
            return Default(s_name, type);
        }

        /// <summary>Answer of a call or property that has nothing better: empty lists, default values.</summary>
        static object Default(string s_name, Type type)
        {
            if (type == typeof(void))
                return null;
            if (type.IsValueType)
                return Nullable.GetUnderlyingType(type) != null ? null : Activator.CreateInstance(type);
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsInterface && type.IsGenericType && type.GetGenericArguments().Length == 1)
            {
                Type element = type.GetGenericArguments()[0];
                Type array = element.MakeArrayType();
                if (type.IsAssignableFrom(array))
                    return Array.CreateInstance(element, 0);
            }
            if (type == typeof(IEnumerable))
                return new object[0];
            return null;
        }
    }
}
