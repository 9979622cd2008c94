/// <summary>
/// Holds a mutable int level and a bool flag, with plain getters and setters and no validation.
/// </summary>
internal sealed class FlagState
{
	private int level;
	private bool enabled;

	public FlagState()
	{
	}

	public int GetLevel()
	{
		return this.level;
	}

	public void SetLevel(int value)
	{
		this.level = value;
	}

	public bool IsEnabled()
	{
		return this.enabled;
	}

	public void SetEnabled(bool value)
	{
		this.enabled = value;
	}
}
