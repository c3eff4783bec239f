/*
 * Plug-in entry point that loads at Rhino startup and defers its work to the first idle moment. On
 * that idle it tries to remove an obsolete startup command, keeping a retry handler on every later
 * idle until removal succeeds, and then loads each sibling plug-in file found beside its own
 * installed file.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using System;

namespace galvaVex
{
    public class galvaVex_Plugin : PlugIn
    {
        private const string SELF_PLUGIN_ID = "745de2c1-6042-4acb-9827-caf24ce3c863";

        // Sibling galvaVex plug-ins shipped separately, with the same parent folder.
        // ( s_fileName, s_plugInId )
        private static readonly (string s_fileName, string s_plugInId)[] SIBLING_PLUGINS =
        {
            ("lorneVo.rhp", "1bbbca76-9972-4029-a799-d6b9aa5c0a1e"),
        };

        public galvaVex_Plugin()
        {
            // Only the first constructed instance is kept as Instance.
            if (Instance == null)
                Instance = this;
        }

        public static galvaVex_Plugin Instance { get; private set; }

        public override PlugInLoadTime LoadTime => PlugInLoadTime.AtStartup;

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            RhinoApp.Idle += OnRhinoIdle;
            return LoadReturnCode.Success;
        }

        private void OnRhinoIdle(object sender, EventArgs e)
        {
            // Unsubscribing first makes this handler run once, even if a later step throws.
            RhinoApp.Idle -= OnRhinoIdle;

            if (!ObsoleteStartupCommand.TryRemove())
                RhinoApp.Idle += OnRetryStartupCleanup;

            // The plug-in's own file path comes from its registered ID; if Rhino reports none, no
            // sibling is loaded.
            var s_selfPath = PlugIn.PathFromId(new Guid(SELF_PLUGIN_ID));
            if (string.IsNullOrEmpty(s_selfPath))
                return;
            var s_folder = System.IO.Path.GetDirectoryName(s_selfPath);
            if (string.IsNullOrEmpty(s_folder))
                return;

            foreach (var o_sibling in SIBLING_PLUGINS)
                LoadSiblingPlugIn(s_folder, o_sibling.s_fileName, o_sibling.s_plugInId);
        }

        private void OnRetryStartupCleanup(object sender, EventArgs e)
        {
            // Stays subscribed, calling TryRemove on every idle, until one call returns true.
            if (ObsoleteStartupCommand.TryRemove())
                RhinoApp.Idle -= OnRetryStartupCleanup;
        }

        // The sibling is loaded only when no registration exists by ID or English command
        // name, and never when its file is absent.
        private static void LoadSiblingPlugIn( string s_folder, string s_fileName, string s_plugInId )
        {
            var o_id = new Guid( s_plugInId );

            // b_installed true means Rhino already knows this ID, so loading again is skipped.
            PlugIn.PlugInExists( o_id, out var b_installed, out _ );
            if ( b_installed )
                return;

            var a_commandNames = PlugIn.GetEnglishCommandNames( o_id );
            if ( a_commandNames is not null && a_commandNames.Length > 0 )
                return;

            var s_filePath = System.IO.Path.Combine( s_folder, s_fileName );
            if ( !System.IO.File.Exists( s_filePath ) )
                return;

            // The load result and message are discarded; nothing retries a failed load.
            PlugIn.LoadPlugIn( s_filePath, out _ );
        }
    }
}
