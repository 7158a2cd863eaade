namespace data
{
	/// <summary>
	/// Named by main/AppData.RoomGarageSponsors.cs through a using alias; nothing calls a member of it.
	/// </summary>
	public class JType
	{
	}
}
