namespace resource
{
	/// <summary>
	/// Named by main/AppData.SearchCommandFukidashi.cs through a using alias (ResCom); nothing calls a member of it.
	/// </summary>
	public class ResCommon
	{
	}
}
