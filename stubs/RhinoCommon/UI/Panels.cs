// Stand-in for RhinoCommon's Rhino.UI.Panels and PanelIds: registered panel types are created (as Eto controls) when opened and remembered.
using System;
using System.Collections.Generic;
using System.Reflection;
using Rhino.PlugIns;

namespace Rhino.UI
{
    public static class Panels
    {
        static readonly Dictionary<Guid, Type> s_registered = new Dictionary<Guid, Type>();
        static readonly Dictionary<Guid, object> s_instances = new Dictionary<Guid, object>();
        static readonly HashSet<Guid> s_visible = new HashSet<Guid>();

        public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, System.Drawing.Icon icon)
        {
            if (panelType != null) s_registered[panelType.GUID] = panelType;
        }

        /// <summary>Shows a registered panel, creating its instance the first time (constructor (uint documentSerialNumber) or ()).</summary>
        public static void OpenPanel(Guid panelId)
        {
            if (!s_registered.TryGetValue(panelId, out var type))
                return; // one of Rhino's own panels: the stand-in host has none
            if (!s_instances.TryGetValue(panelId, out var panel))
            {
                panel = Create(type);
                if (panel == null) return;
                s_instances[panelId] = panel;
            }
            s_visible.Add(panelId);
        }

        public static void ClosePanel(Guid panelId) => s_visible.Remove(panelId);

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

    /// <summary>Ids of Rhino's own panels (the stand-in host holds none of them, so opening one does nothing).</summary>
    public static class PanelIds
    {
        public static Guid LightManager => new Guid("86777b3d-3d68-4965-84f8-9e01ef51c472");
    }
}
