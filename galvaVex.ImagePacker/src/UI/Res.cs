/*
 * Loads the dialogs' svg icons from the running assembly's embedded resources as square Eto
 * bitmaps at the requested size. Any failure in loading gives null instead of an exception, so a
 * dialog can still open without its icon.
 */
using Eto.Drawing;

using Rhino.Runtime;
using Rhino.UI;

namespace galvaVex.ImagePacker.UI;

//===============================================================
/// <summary>
/// The two svg icons the dialogs use, loaded from the embedded resources.
/// The folder icon follows HostUtils.RunningInDarkMode.
/// </summary>
internal static class Res
{
    /// <summary>
    /// Joined with the file name to form the full manifest resource name passed to CreateEtoBitmap.
    /// </summary>
    private const string PREFIX = "lanviNex.EmbeddedResources.";

    //===============================================================
    public static Bitmap? OpenFolder(int n_size)
    {
        return Load("folder.svg", n_size, HostUtils.RunningInDarkMode);
    }

    //===============================================================
    public static Bitmap? Warning(int n_size)
    {
        // Always requested with dark mode off, unlike the folder icon, so the warning looks the
        // same in either theme.
        return Load("warning.svg", n_size, false);
    }

    //-------------------------------------------------------------------
    private static Bitmap? Load(string s_name, int n_size, bool b_darkMode)
    {
        try
        {
            return ImageResources.CreateEtoBitmap(PREFIX + s_name, System.Reflection.Assembly.GetExecutingAssembly(), n_size, n_size, b_darkMode);
        }
        catch
        {
            return null;
        }
    }
}
