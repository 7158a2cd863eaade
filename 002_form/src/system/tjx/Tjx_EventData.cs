namespace system.tjx
{
	/// <summary>
	/// Table class named by main/AppData.15.cs through a using alias; nothing calls a member of it.
	/// </summary>
	public class Tjx_EventData
	{
	}
}
