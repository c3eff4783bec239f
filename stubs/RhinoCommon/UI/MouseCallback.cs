// Stand-in for RhinoCommon's Rhino.UI.MouseCallback, MouseCallbackEventArgs and MouseButton: enabled callbacks hear
// the mouse events a host raises through MouseCallback.Raise* (a headless host has no mouse, so none come by themselves).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;

namespace Rhino.UI
{
    public enum MouseButton { None = 0, Left = 1, Right = 2, Middle = 4, XButton1 = 8, XButton2 = 16 }

    public abstract class MouseCallback
    {
        static readonly List<MouseCallback> s_enabled = new List<MouseCallback>();
        bool m_enabled;

        public bool Enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (value) s_enabled.Add(this); else s_enabled.Remove(this);
            }
        }

        protected virtual void OnMouseDown(MouseCallbackEventArgs e) { }
        protected virtual void OnMouseMove(MouseCallbackEventArgs e) { }
        protected virtual void OnMouseUp(MouseCallbackEventArgs e) { }

        /// <summary>
        /// Raise* do not check Cancel, so setting it has no effect in this stub; in Rhino, setting
        /// Cancel stops Rhino's own handling of the event.
        /// </summary>
        public static void RaiseMouseDown(MouseCallbackEventArgs e) { foreach (var c in s_enabled.ToList()) c.OnMouseDown(e); }
        public static void RaiseMouseMove(MouseCallbackEventArgs e) { foreach (var c in s_enabled.ToList()) c.OnMouseMove(e); }
        public static void RaiseMouseUp(MouseCallbackEventArgs e) { foreach (var c in s_enabled.ToList()) c.OnMouseUp(e); }
    }

    public class MouseCallbackEventArgs : EventArgs
    {
        public MouseCallbackEventArgs(RhinoView view, MouseButton button, System.Drawing.Point viewportPoint)
        {
            View = view;
            MouseButton = button;
            ViewportPoint = viewportPoint;
        }
        public RhinoView View { get; }
        public MouseButton MouseButton { get; }
        public System.Drawing.Point ViewportPoint { get; }
        public bool Cancel { get; set; }
    }
}
