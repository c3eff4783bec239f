// Stand-in for RhinoCommon's Rhino.PlugIns.PlugIn: the plug-in base class and the host's plug-in loader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Rhino.Commands;

namespace Rhino.PlugIns
{
    public abstract class PlugIn
    {
        sealed class Record
        {
            public Guid Id;
            public string Path;
            public PlugIn Instance;
            public bool Loaded;
            public readonly List<Command> Commands = new List<Command>();
        }

        static readonly List<Record> s_records = new List<Record>();

        protected PlugIn() { }

        /// <summary>The plug-in whose commands are being created by the loader (null otherwise).</summary>
        internal static PlugIn Loading { get; private set; }

        public virtual string Name => Assembly.GetName().Name;
        public Assembly Assembly => m_assembly ?? GetType().Assembly;
        Assembly m_assembly;

        public PersistentSettings Settings => m_settings ?? (m_settings = new PersistentSettings());
        PersistentSettings m_settings;

        public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

        // ---- statics the callers use ----

        public static string PathFromId(Guid pluginId)
            => s_records.FirstOrDefault(r => r.Id == pluginId)?.Path;

        public static Guid IdFromName(string pluginName)
            => s_records.FirstOrDefault(r => r.Instance != null && string.Equals(r.Instance.Name, pluginName, StringComparison.OrdinalIgnoreCase))?.Id ?? Guid.Empty;

        public static PlugIn Find(Guid plugInId) => s_records.FirstOrDefault(r => r.Id == plugInId)?.Instance;

        public static bool PlugInExists(Guid id, out bool loaded, out bool loadProtected)
        {
            var r = s_records.FirstOrDefault(x => x.Id == id);
            loaded = r != null && r.Loaded;
            // Always false in this stub, whereas RhinoCommon reports whether the plug-in is load
            // protected.
            loadProtected = false;
            return r != null;
        }

        public static string[] GetEnglishCommandNames(Guid pluginId)
            => s_records.FirstOrDefault(r => r.Id == pluginId)?.Commands.Select(c => c.EnglishName).ToArray() ?? new string[0];

        /// <summary>
        /// The host's loader: loads the assembly at <paramref name="path"/>, takes its Guid attribute as the plug-in id,
        /// creates its PlugIn subclass and every non-abstract Command subclass, registers the commands by English name
        /// for RhinoApp.RunScript, then calls OnLoad. Returns false when the file is missing, has no PlugIn class, is
        /// already loaded, or OnLoad does not answer Success.
        /// </summary>
        public static bool LoadPlugIn(string path, out Guid plugInId)
        {
            plugInId = Guid.Empty;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return false;
            string full = System.IO.Path.GetFullPath(path);

            var existing = s_records.FirstOrDefault(r => SamePath(r.Path, full));
            if (existing != null && existing.Loaded)
            {
                plugInId = existing.Id;
                return false;
            }

            Assembly asm;
            try { asm = Assembly.LoadFrom(full); }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("Unable to load plug-in " + full + ": " + ex.Message);
                return false;
            }

            Type[] types;
            try { types = asm.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }

            var guidAttr = asm.GetCustomAttribute<GuidAttribute>();
            Guid id = guidAttr != null ? new Guid(guidAttr.Value) : Command.DeterministicId(asm.FullName);
            plugInId = id;
            if (s_records.Any(r => r.Id == id && r.Loaded))
                return false;

            var pluginType = types.FirstOrDefault(t => typeof(PlugIn).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
            if (pluginType == null)
            {
                RhinoApp.WriteLine("Unable to load plug-in " + full + ": it holds no PlugIn class.");
                return false;
            }

            var record = existing ?? new Record();
            record.Id = id;
            record.Path = full;
            if (existing == null) s_records.Add(record);

            PlugIn plugin;
            try { plugin = (PlugIn)Activator.CreateInstance(pluginType); }
            catch (TargetInvocationException ex)
            {
                RhinoApp.WriteLine("Unable to load plug-in " + full + ": " + (ex.InnerException ?? ex).Message);
                s_records.Remove(record);
                return false;
            }
            plugin.m_assembly = asm;
            record.Instance = plugin;

            Loading = plugin;
            try
            {
            foreach (var t in types.Where(t => typeof(Command).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
                                               && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null))
            {
                try
                {
                    var cmd = (Command)Activator.CreateInstance(t, true);
                    Command.Register(cmd, plugin);
                    record.Commands.Add(cmd);
                }
                catch (Exception ex)
                {
                    RhinoApp.WriteLine("Unable to create command " + t.FullName + ": " + (ex.InnerException ?? ex).Message);
                }
            }
            }
            finally { Loading = null; }

            string error = string.Empty;
            LoadReturnCode rc;
            try { rc = plugin.OnLoad(ref error); }
            catch (Exception ex)
            {
                rc = LoadReturnCode.ErrorNoDialog;
                error = ex.Message;
            }
            if (rc != LoadReturnCode.Success)
            {
                if (!string.IsNullOrEmpty(error)) RhinoApp.WriteLine(error);
                foreach (var c in record.Commands) Command.Unregister(c);
                record.Commands.Clear();
                return false;
            }
            record.Loaded = true;
            return true;
        }

        static bool SamePath(string a, string b)
        {
            if (a == null || b == null) return false;
            try { return string.Equals(System.IO.Path.GetFullPath(a), System.IO.Path.GetFullPath(b), StringComparison.Ordinal); }
            catch { return false; }
        }
    }
}
