/// <summary>
/// Small time helpers.
/// </summary>
public static class HelpUtil
{
	/// <summary>
	/// Whole seconds from the given time until now; negative when the clock went back.
	/// </summary>
	public static long GetTimeSpan(System.DateTime from)
	{
		return (long)(System.DateTime.Now - from).TotalSeconds;
	}
}
