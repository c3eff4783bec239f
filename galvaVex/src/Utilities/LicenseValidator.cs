/*
 * Exposes two RCL calls as galvaVex license checks, each returning that call's result unchanged.
 */
using ZensaVan.RhinoCommonLib;

namespace galvaVex.Utilities
{
    public static class LicenseValidator
    {
        public static bool Check_galvaVex()
        {
            return RCL.CheckGalvaVex();
        }

        public static bool ValidateOrPromptUser()
        {
            return RCL.CheckGalvaVexAndLog();
        }
    }
}
