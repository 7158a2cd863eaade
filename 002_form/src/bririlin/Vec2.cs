namespace bririlin
{
	/// <summary>
	/// Named by game/DataPack.cs through a using alias; nothing calls a member of it.
	/// </summary>
	public class Vec2
	{
	}
}
