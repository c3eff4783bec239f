using Rhino;
using System;
using System.Diagnostics;

namespace galvaVex.UtilityCommands
{
	/// <summary>
	/// Open web links in the default browser.
	/// </summary>
	static class WebLink
	{
		/// <summary>
		/// Hand a URL off to the default browser through the shell. If that fails, the URL
		/// and the error message are written to the Rhino command line.
		/// </summary>
		public static void Open(string s_url)
		{
			try
			{
				// UseShellExecute must be true on .NET for a URL to open in the default browser;
				// without it Process.Start tries to run the URL as a file and throws.
				Process.Start(new ProcessStartInfo(s_url) { UseShellExecute = true });
			}
			catch (Exception e)
			{
				// On failure the URL is still shown so it can be copied by hand.
				RhinoApp.WriteLine(s_url);	// the URL itself on the Rhino command line
				RhinoApp.WriteLine(e.Message);
			}
		}
	}
}
