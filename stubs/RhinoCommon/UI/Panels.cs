// Stand-in for RhinoCommon's Rhino.UI.Panels, PanelType and PanelIds: registered panel types are created (as Eto controls) when opened and remembered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.PlugIns;

namespace Rhino.UI
{
    public enum PanelType { PerDoc = 0, System = 1 }

    public static class Panels
    {
        sealed class Registration
        {
            public PlugIn PlugIn;
            public Type Type;
            public string Caption;
            public object Icon;
            public PanelType PanelType;
        }

        static readonly Dictionary<Guid, Registration> s_registered = new Dictionary<Guid, Registration>();
        static readonly Dictionary<Guid, object> s_instances = new Dictionary<Guid, object>();
        static readonly HashSet<Guid> s_visible = new HashSet<Guid>();

        public static event EventHandler<ShowPanelEventArgs> Show;
        public static event EventHandler<PanelEventArgs> Closed;

        public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, System.Drawing.Icon icon)
            => Register(plugin, panelType, caption, icon, PanelType.PerDoc);

        static void Register(PlugIn plugin, Type type, string caption, object icon, PanelType kind)
        {
            if (type == null) return;
            s_registered[type.GUID] = new Registration { PlugIn = plugin, Type = type, Caption = caption, Icon = icon, PanelType = kind };
        }

        /// <summary>Shows a registered panel, creating its instance the first time (constructor (uint documentSerialNumber) or ()).</summary>
        public static void OpenPanel(Guid panelId)
        {
            if (!s_registered.TryGetValue(panelId, out var reg))
                return; // one of Rhino's own panels: the stand-in host has none
            if (!s_instances.TryGetValue(panelId, out var panel))
            {
                panel = Create(reg.Type);
                if (panel == null) return;
                s_instances[panelId] = panel;
            }
            if (s_visible.Add(panelId))
                Show?.Invoke(null, new ShowPanelEventArgs(panelId, RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0, true));
        }

        public static void ClosePanel(Guid panelId)
        {
            if (s_visible.Remove(panelId))
            {
                Show?.Invoke(null, new ShowPanelEventArgs(panelId, RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0, false));
                Closed?.Invoke(null, new PanelEventArgs(panelId, RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0));
            }
        }

        public static bool IsPanelVisible(Guid panelId) => s_visible.Contains(panelId);

        public static object GetPanel(Guid panelId) => s_instances.TryGetValue(panelId, out var p) ? p : null;

        static object Create(Type type)
        {
            try
            {
                uint serial = RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0;
                var withSerial = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(uint) }, null);
                if (withSerial != null) return withSerial.Invoke(new object[] { serial });
                var plain = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (plain != null) return plain.Invoke(null);
                RhinoApp.WriteLine("Panel " + type.FullName + " has no constructor Rhino can call.");
            }
            catch (TargetInvocationException ex)
            {
                RhinoApp.WriteLine("Unable to create panel " + type.FullName + ": " + (ex.InnerException ?? ex).Message);
            }
            return null;
        }
    }

    public class PanelEventArgs : EventArgs
    {
        public PanelEventArgs(Guid panelId, uint documentSerialNumber) { PanelId = panelId; DocumentSerialNumber = documentSerialNumber; }
        public Guid PanelId { get; }
        public uint DocumentSerialNumber { get; }
    }

    public class ShowPanelEventArgs : PanelEventArgs
    {
        public ShowPanelEventArgs(Guid panelId, uint documentSerialNumber, bool show) : base(panelId, documentSerialNumber) { Show = show; }
        public bool Show { get; }
    }

    /// <summary>Ids of Rhino's own panels (the stand-in host holds none of them, so opening one does nothing).</summary>
    public static class PanelIds
    {
        public static Guid LightManager => new Guid("86777b3d-3d68-4965-84f8-9e01ef51c472");
    }
}
