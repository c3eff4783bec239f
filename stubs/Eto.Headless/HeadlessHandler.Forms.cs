// Headless stand-in platform for Eto.Forms: the few window, application and list behaviours beyond storing values.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;

namespace Eto.Headless
{
    public partial class HeadlessHandler
    {
        static readonly ConditionalWeakTable<RadioButton, List<WeakReference<RadioButton>>> s_radioGroups =
            new ConditionalWeakTable<RadioButton, List<WeakReference<RadioButton>>>();

        bool _open;

        bool TryForms(string s_name, object[] p_args, Type returnType, out object result)
        {
            result = null;
            if (Is<Application.IHandler>() && (s_name == "Invoke" || s_name == "AsyncInvoke") && p_args.Length == 1)
            {
                (p_args[0] as Action)?.Invoke();
                return true;
            }
            if (s_name == "get_VisualControls")
            {
                // A container's children are what it shows, so loading recurses to them.
                result = (Owner as Eto.Forms.Container)?.Controls.Where(c => c != null).ToArray() ?? new Control[0];
                return true;
            }
            if (Is<MessageBox.IHandler>() && s_name == "ShowDialog")
            {
                // No box is shown and None comes back at once, whereas Eto shows the message and
                // returns the button the user chose.
                result = DialogResult.None;
                return true;
            }
            if (Is<Window.IHandler>())
            {
                switch (s_name)
                {
                    case "Show":
                        Open();
                        return true;
                    case "ShowModal":
                        // The window opens and closes straight away, whereas in Eto ShowModal
                        // blocks until the window is closed.
                        Open();
                        CloseWindow();
                        return true;
                    case "ShowModalAsync":
                        Open();
                        CloseWindow();
                        result = Task.FromResult(true);
                        return true;
                    case "Close" when p_args.Length == 0:
                        CloseWindow();
                        return true;
                    case "get_Bounds":
                        result = new Rectangle((Point)Get("Location", typeof(Point)), (Size)Get("Size", typeof(Size)));
                        return true;
                    case "set_Bounds":
                        var bounds = (Rectangle)p_args[0];
                        Set("Location", bounds.Location, typeof(Point));
                        Set("Size", bounds.Size, typeof(Size));
                        return true;
                }
            }
            if (Is<RadioButton.IHandler>() && s_name == "Create" && p_args.Length == 1)
            {
                // Buttons made with the same controller form one group: checking one unchecks the others.
                var controller = p_args[0] as RadioButton;
                _values["Controller"] = controller;
                if (Owner is RadioButton self)
                {
                    RadioButton leader = controller ?? self;
                    List<WeakReference<RadioButton>> group = s_radioGroups.GetValue(leader, _ => new List<WeakReference<RadioButton>>());
                    group.Add(new WeakReference<RadioButton>(self));
                    if (leader != self && !group.Any(r => r.TryGetTarget(out RadioButton b) && b == leader))
                        group.Add(new WeakReference<RadioButton>(leader));
                }
                return true;
            }
            if (Is<Grid.IHandler>())
            {
                var rows = ((IEnumerable<int>)Get("SelectedRows", typeof(IEnumerable<int>)) ?? new int[0]).ToList();
                int n_row = p_args.Length == 1 && p_args[0] is int n ? n : -1;
                switch (s_name)
                {
                    case "SelectRow":
                        if (!(bool)Get("AllowMultipleSelection", typeof(bool))) rows.Clear();
                        if (!rows.Contains(n_row)) rows.Add(n_row);
                        break;
                    case "UnselectRow":
                        rows.Remove(n_row);
                        break;
                    case "SelectAll":
                        rows = Enumerable.Range(0, Items().Count).ToList();
                        break;
                    case "UnselectAll":
                        rows.Clear();
                        break;
                    case "get_SelectedItems":
                        List<object> items = Items();
                        result = rows.Where(i => i >= 0 && i < items.Count).Select(i => items[i]).ToArray();
                        return true;
                    default:
                        return false;
                }
                Set("SelectedRows", rows.ToArray(), typeof(IEnumerable<int>));
                return true;
            }
            return false;
        }

        List<object> Items() => (Get("DataStore", typeof(IEnumerable<object>)) as IEnumerable<object>)?.ToList() ?? new List<object>();

        /// <summary>A window is shown: it completes its load and raises Shown.</summary>
        void Open()
        {
            _open = true;
            Set("Visible", true, typeof(bool));
            Raise("LoadComplete", EventArgs.Empty);
            Raise("Shown", EventArgs.Empty);
        }

        /// <summary>Closing (which may cancel), then Closed; a window that is not open stays quiet.</summary>
        void CloseWindow()
        {
            if (!_open)
                return;
            var closing = new CancelEventArgs();
            Raise("Closing", closing);
            if (closing.Cancel)
                return;
            _open = false;
            _values["Visible"] = false;
            Raise("Closed", EventArgs.Empty);
        }

        void AfterSet(string s_name, object value)
        {
            if (s_name == "Checked" && value is bool b_checked && b_checked && Owner is RadioButton self)
            {
                RadioButton leader = _values.TryGetValue("Controller", out object c) && c is RadioButton r ? r : self;
                if (s_radioGroups.TryGetValue(leader, out List<WeakReference<RadioButton>> group))
                {
                    foreach (WeakReference<RadioButton> item in group.ToList())
                        if (item.TryGetTarget(out RadioButton other) && other != self && other.Checked)
                            other.Checked = false;
                }
            }
            if (s_name == "DataStore")
            {
                if (Is<ListControl.IHandler>())
                    Set("SelectedIndex", -1, typeof(int));
                if (Is<Grid.IHandler>())
                    Set("SelectedRows", new int[0], typeof(IEnumerable<int>));
            }
        }

        object StartForms(string s_name, Type type)
        {
            if (Is<Screen.IHandler>())
            {
                switch (s_name)
                {
                    case "Scale":
                    case "RealScale": return 1f;
                    case "BitsPerPixel": return 32;
                    // A fixed 1920 by 1080 screen at scale 1, unlike Eto, which reports the actual
                    // display.
                    case "Bounds": return new RectangleF(0, 0, 1920, 1080);
                    case "WorkingArea": return new RectangleF(0, 0, 1920, 1040);
                    case "IsPrimary": return true;
                }
            }
            if (Is<Screen.IScreensHandler>())
            {
                if (s_name == "PrimaryScreen")
                    return new Screen((Screen.IHandler)Platform.Instance.Create(typeof(Screen.IHandler)));
                if (s_name == "Screens")
                    return new[] { (Screen)Get("PrimaryScreen", typeof(Screen)) };
            }
            if (Is<Application.IHandler>())
            {
                if (s_name == "CommonModifier") return Keys.Control;
                if (s_name == "AlternateModifier") return Keys.Alt;
                if (s_name == "IsActive") return true;
            }
            if (Is<Window.IHandler>())
            {
                if (s_name == "Screen") return Screen.PrimaryScreen;
                if (s_name == "Opacity") return 1.0;
                if (s_name == "LogicalPixelSize") return 1f;
            }
            if (Is<Control.IHandler>() && (s_name == "Size" || s_name == "ClientSize") && type == typeof(Size))
            {
                // A window sized by its client size answers that for its size too, and the other way round.
                string s_other = s_name == "Size" ? "ClientSize" : "Size";
                return _values.TryGetValue(s_other, out object other) && other is Size size ? size : new Size(-1, -1);
            }
            if (Is<NumericStepper.IHandler>())
            {
                if (s_name == "MinValue") return double.MinValue;
                if (s_name == "MaxValue") return double.MaxValue;
                if (s_name == "Increment") return 1.0;
            }
            if ((Is<Slider.IHandler>() || Is<ProgressBar.IHandler>()) && s_name == "MaxValue")
                return 100;
            if (Is<Slider.IHandler>() && s_name == "TickFrequency")
                return 1;
            if (Is<UITimer.IHandler>() && s_name == "Interval")
                return 1.0;
            return null;
        }
    }
}
