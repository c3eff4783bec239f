// Stand-in for RhinoCommon's Rhino.UI.RhinoEtoApp and EtoExtensions: the main window is a plain Eto Form made on first use.
using System;
using Eto.Forms;

namespace Rhino.UI
{
    public static class RhinoEtoApp
    {
        static Window s_main;

        /// <summary>Rhino's main window as an Eto window; null while no Eto platform is initialised.</summary>
        public static Window MainWindow
        {
            get
            {
                if (s_main == null)
                {
                    try { s_main = new Form { Title = "Rhinoceros" }; }
                    catch (Exception) { s_main = null; }
                }
                return s_main;
            }
        }
    }

    public static class EtoExtensions
    {
        public static void UseRhinoStyle(this Window window) { }

        /// <summary>Shows a modeless form over the main window.</summary>
        public static void Show(this Form form, RhinoDoc doc)
        {
            if (form == null) return;
            if (form.Owner == null && RhinoEtoApp.MainWindow != null && !ReferenceEquals(form, RhinoEtoApp.MainWindow))
                form.Owner = RhinoEtoApp.MainWindow;
            form.Show();
        }

        /// <summary>Semi-modal is modal here: the dialog is shown modally and its result returned.</summary>
        public static T ShowSemiModal<T>(this Dialog<T> dialog, RhinoDoc doc, Window parent)
            => dialog == null ? default(T) : (parent != null ? dialog.ShowModal(parent) : dialog.ShowModal());

        static readonly System.Collections.Generic.Dictionary<string, Eto.Drawing.Rectangle> s_positions
            = new System.Collections.Generic.Dictionary<string, Eto.Drawing.Rectangle>();

        /// <summary>Remembers the window's place for this session, keyed by its type.</summary>
        public static void SavePosition(this Window window)
        {
            if (window == null) return;
            try { s_positions[window.GetType().FullName] = new Eto.Drawing.Rectangle(window.Location, window.Size); }
            catch (Exception) { }
        }

        /// <summary>Puts the window back where SavePosition left one of its type; false when none was saved.</summary>
        public static bool RestorePosition(this Window window)
        {
            if (window == null || !s_positions.TryGetValue(window.GetType().FullName, out var r)) return false;
            try
            {
                window.Location = r.Location;
                if (r.Width > 0 && r.Height > 0) window.Size = r.Size;
                return true;
            }
            catch (Exception) { return false; }
        }

        public static Eto.Drawing.Bitmap ToEto(this System.Drawing.Bitmap bitmap) => null;
        public static Eto.Drawing.Color ToEto(this System.Drawing.Color color) => Eto.Drawing.Color.FromArgb(color.R, color.G, color.B, color.A);
        public static System.Drawing.Color ToSystemDrawing(this Eto.Drawing.Color color) => System.Drawing.Color.FromArgb(color.Ab, color.Rb, color.Gb, color.Bb);
    }
}
