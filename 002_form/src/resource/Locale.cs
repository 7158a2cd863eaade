namespace resource
{
	/// <summary>
	/// Named by main/AppData.SearchCommandFukidashi.cs through a using alias; nothing calls a member of it.
	/// </summary>
	public class Locale
	{
	}
}
