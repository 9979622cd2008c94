/// <summary>
/// Keeps only the top eight bits, e.g. 0x12345678 gives 0x12000000.
/// </summary>
internal static class IntBits
{
	public static int MaskHighByte(int value)
	{
		return value & ~0xffffff;
	}
}
