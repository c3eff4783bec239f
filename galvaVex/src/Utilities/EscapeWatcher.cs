/*
 * Sets a flag when Escape is pressed while the watcher lives; Cancelled calls RhinoApp.Wait so
 * pending events, including that handler, run first. The flag never resets, and Dispose must run
 * to unsubscribe.
 */
using System;
using Rhino;

namespace galvaVex.Utilities
{
    internal sealed class EscapeWatcher : IDisposable
    {
        public EscapeWatcher()
        {
            RhinoApp.EscapeKeyPressed += OnEscape;
        }

        private void OnEscape(object sender, EventArgs e)
        {
            _pressed = true;
        }

        public bool Cancelled
        {
            get
            {
                RhinoApp.Wait();
                return _pressed;
            }
        }

        public void Dispose()
        {
            RhinoApp.EscapeKeyPressed -= OnEscape;
        }

        private bool _pressed;
    }
}
