namespace system.tjx
{
	/// <summary>
	/// Table class named by main/AppData.RandomItemsTraining.cs through a using alias; nothing calls a member of it.
	/// </summary>
	public class Tjx_TableText
	{
	}
}
