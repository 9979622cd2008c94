/*
 * Debug-only trace hook; calls vanish in builds without DEBUG.
 */
using System.Diagnostics;

internal sealed class DebugTrace
{
	public DebugTrace()
	{
	}

	[Conditional("DEBUG")]
	public static void Write(string message)
	{
	}
}
