using System;
using System.Runtime.InteropServices;
using AutoAttachmentDownloader;

/// <summary>
/// The window message a second start posts to tell the running instance to show its window.
/// Registered only on Windows; elsewhere the id is 0, which no posted message carries.
/// </summary>
internal static class WindowMessageNative
{
	public static readonly int RegisteredMessageId =
		Environment.OSVersion.Platform == PlatformID.Win32NT ? RegisterWindowMessage(AssemblyHelper.GetAssemblyTitle()) : 0;

	[DllImport("user32.dll", CharSet = CharSet.Unicode)]
	private static extern int RegisterWindowMessage(string message);

	[DllImport("user32.dll")]
	public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
}
