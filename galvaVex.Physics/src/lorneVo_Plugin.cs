using System.Linq;
using Eto.Forms;
using galvaVex.Physics.Analysis;
using galvaVex.Physics.Localization;
using Rhino;
using Rhino.UI;
using ZensaVan.Localization;

namespace galvaVex.Physics
{
    ///<summary>
    ///<para>Every RhinoCommon .rhp plug-in must have a public class that inherits</para>
    ///<para>from Rhino.PlugIns.PlugIn and overrides the virtual constructor,</para>
    ///<para>OnLoad method or/and OnShutdown method if it needs to. Only one instance of the plug-in</para>
    ///<para>is created when Rhino loads the plug-in.</para>
    ///</summary>
    public class lorneVo_Plugin : Rhino.PlugIns.PlugIn
    {
        public lorneVo_Plugin()
        {
            // Only the first constructed instance is published through Instance; any later one
            // leaves it unchanged.
            if (Instance == null) Instance = this;
        }

        ///<summary>Gets the only instance of the galvaVex.Physics_Plugin plug-in.</summary>
        public static lorneVo_Plugin Instance { get; private set; }

        protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
        {
            // Any exception from seeding the friction table is swallowed, so the plug-in still
            // reports a successful load without the defaults.
            try
            {
                // Ensure default material-friction table is present
                MaterialFrictionTable.EnsureDefaults();
            }
            catch { /* non-fatal */ }
            return Rhino.PlugIns.LoadReturnCode.Success;
        }
    }
}
