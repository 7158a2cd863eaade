namespace data
{
	/// <summary>
	/// Named by main/AppData.11.cs through a using alias; nothing calls a member of it.
	/// </summary>
	public class JType
	{
	}
}
