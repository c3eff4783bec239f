// Stand-in for RhinoCommon's Rhino.Commands.Command: the base of every command and the table of registered commands.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.PlugIns;

namespace Rhino.Commands
{
    public abstract class Command
    {
        static readonly List<Command> s_registered = new List<Command>();
        static readonly List<Command> s_stack = new List<Command>();

        protected Command()
        {
            // As in Rhino, a command made while its plug-in loads knows its plug-in from the start.
            PlugIn = PlugIn.Loading;
        }

        public abstract string EnglishName { get; }
        public virtual string LocalName => EnglishName;
        public PlugIn PlugIn { get; internal set; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        /// <summary>Runs the command the way the command line does: while it runs, InCommand() is true.</summary>
        public Result Run(RhinoDoc doc, RunMode mode)
        {
            s_stack.Add(this);
            try { return RunCommand(doc, mode); }
            finally { s_stack.RemoveAt(s_stack.Count - 1); }
        }

        public static bool InCommand() => s_stack.Count > 0;

        public static bool IsCommand(string name) => Find(name) != null;

        /// <summary>Adds a command to the table that RhinoApp.RunScript looks names up in.</summary>
        public static void Register(Command command, PlugIn plugIn)
        {
            if (command == null) return;
            command.PlugIn = plugIn;
            if (!s_registered.Contains(command))
                s_registered.Add(command);
        }

        public static void Unregister(Command command) => s_registered.Remove(command);

        /// <summary>The registered command with this English (or local) name, case-insensitive, or null.</summary>
        public static Command Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return s_registered.FirstOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase))
                ?? s_registered.FirstOrDefault(c => string.Equals(c.LocalName, name, StringComparison.OrdinalIgnoreCase));
        }

        internal static Guid DeterministicId(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text ?? "")));
        }
    }
}
