/*
 * Declares a name-and-width provider and the kinds of UGUI screens that can be opened.
 */
namespace main
{
	public interface IName
	{
		string GetName();
		int GetNameWidth();
	}

	public enum OpenUGUIType
	{
		Vip = 0,
		Weixin = 1,
		GameExplain = 2,
	}
}
