/*
 * IsAllowed casts to bool the result of ActionDispatcher.hz().abw, called with
 * ActionDispatcher.ia(), an empty string and null.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

// ReSharper disable All

#pragma warning disable 1591, 0162


public static class PlatformCheck {

	public static bool IsAllowed() {
		return (bool)ActionDispatcher.hz()
			.abw(ActionDispatcher.ia(), "", null);
	}
    

	[DllImport("shlwapi.dll", SetLastError = true, EntryPoint = "#437")]
	private static extern bool IsOperatingSystem( int p0 );

}

#pragma warning restore 1591, 0162
