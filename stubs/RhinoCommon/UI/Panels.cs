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
        public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, System.Drawing.Icon icon, PanelType panelType2)
            => Register(plugin, panelType, caption, icon, panelType2);
        public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, Eto.Drawing.Icon icon)
            => Register(plugin, panelType, caption, icon, PanelType.PerDoc);
        public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, Eto.Drawing.Icon icon, PanelType panelType2)
            => Register(plugin, panelType, caption, icon, panelType2);
        public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, Assembly iconAssembly, string iconResourceId, PanelType panelType2)
            => Register(plugin, panelType, caption, null, panelType2);

        static void Register(PlugIn plugin, Type type, string caption, object icon, PanelType kind)
        {
            if (type == null) return;
            s_registered[type.GUID] = new Registration { PlugIn = plugin, Type = type, Caption = caption, Icon = icon, PanelType = kind };
        }

        public static bool IsPanelRegistered(Guid panelId) => s_registered.ContainsKey(panelId);
        public static string PanelCaption(Guid panelId) => s_registered.TryGetValue(panelId, out var r) ? r.Caption : null;
        public static Guid[] RegisteredPanelIds => s_registered.Keys.ToArray();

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

        public static void OpenPanel(Guid panelId, bool makeSelectedPanel) => OpenPanel(panelId);
        public static Guid OpenPanel(Guid dockBarId, Guid panelId) { OpenPanel(panelId); return dockBarId; }
        public static Guid OpenPanel(Guid dockBarId, Guid panelId, bool makeSelectedPanel) { OpenPanel(panelId); return dockBarId; }

        public static void ClosePanel(Guid panelId)
        {
            if (s_visible.Remove(panelId))
            {
                Show?.Invoke(null, new ShowPanelEventArgs(panelId, RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0, false));
                Closed?.Invoke(null, new PanelEventArgs(panelId, RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0));
            }
        }

        public static bool IsPanelVisible(Guid panelId) => s_visible.Contains(panelId);
        public static bool IsPanelVisible(Guid panelId, bool isSelectedTab) => s_visible.Contains(panelId);

        public static object GetPanel(Guid panelId) => s_instances.TryGetValue(panelId, out var p) ? p : null;
        public static object GetPanel(Guid panelId, uint documentSerialNumber) => GetPanel(panelId);
        public static object GetPanel(Guid panelId, RhinoDoc rhinoDoc) => GetPanel(panelId);
        public static T GetPanel<T>() where T : class => GetPanel(typeof(T).GUID) as T;
        public static T GetPanel<T>(uint documentSerialNumber) where T : class => GetPanel(typeof(T).GUID) as T;
        public static T GetPanel<T>(RhinoDoc rhinoDoc) where T : class => GetPanel(typeof(T).GUID) as T;
        public static object[] GetPanels(Guid panelId, RhinoDoc doc) { var p = GetPanel(panelId); return p == null ? new object[0] : new[] { p }; }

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
        public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber);
    }

    public class ShowPanelEventArgs : PanelEventArgs
    {
        public ShowPanelEventArgs(Guid panelId, uint documentSerialNumber, bool show) : base(panelId, documentSerialNumber) { Show = show; }
        public bool Show { get; }
    }

    /// <summary>Ids of Rhino's own panels (the stand-in host holds none of them, so opening one does nothing).</summary>
    public static class PanelIds
    {
        public static Guid Layers => new Guid("3610bf83-047d-4f7f-93fd-163ea305b493");
        public static Guid ObjectProperties => new Guid("34ffb674-c504-49d9-9fcd-99cc811dcda2");
        public static Guid Materials => new Guid("6df2a057-f16a-4a2e-9a7e-9fd8e7a56f07");
        public static Guid Environment => new Guid("0a8c4e9b-9e63-4c35-a1e5-7e2ba5b4c2a7");
        public static Guid Texture => new Guid("1c4e6f3a-7d2b-4a56-8e0f-2b3c4d5e6f70");
        public static Guid LightManager => new Guid("86777b3d-3d68-4965-84f8-9e01ef51c472");
        public static Guid Sun => new Guid("1012681e-d276-49d3-9cd9-7de92dc2404a");
        public static Guid GroundPlane => new Guid("987b1930-ecde-4e62-8282-97ab4ad32e3e");
        public static Guid Rendering => new Guid("d9ac0269-811b-47d1-aa33-77a4e3c6b3c8");
        public static Guid Display => new Guid("b68e9e9f-c79c-473c-a7ef-843ab2f4b5a8");
        public static Guid Help => new Guid("f8fb4f9c-2b7b-4a74-9e2c-6d3c7f5e1a20");
        public static Guid Notes => new Guid("1d3d1785-2332-428b-a838-b2fe39ec50f4");
        public static Guid NamedViews => new Guid("e1b8b6e8-3f1d-4b8a-9f0e-3a1c5b7d9e21");
        public static Guid NamedPositions => new Guid("2a9c5d4e-6f7a-4b8c-9d0e-1f2a3b4c5d62");
    }
}
