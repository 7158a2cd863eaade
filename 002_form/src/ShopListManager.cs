/// <summary>
/// Keeps shop entries in a string-keyed dictionary and finds one by its numeric game_num;
/// ShopListInfo carries display strings with defaults, plus game_* fields named like those on
/// PayConfig.PayObject.
/// </summary>
public class ShopListManager
{	
	public bool IsHasFirstCharge;
	public System.Collections.Generic.Dictionary <string,ShopListInfo> shopListDictionary = new System.Collections.Generic.Dictionary<string, ShopListInfo>();
	
	public ShopListInfo GetShopInfo(string num)
	{
		// Scans every value instead of using the key. num must match game_num's plain decimal form
		// (60 matches "60", not "060"), and null is returned if nothing matches.
		foreach(ShopListInfo shopInfo in shopListDictionary.Values)
		{
			if(shopInfo.game_num.ToString() == num)
			{
				return shopInfo;
			}
		}
		return null;
	}
}
public class ShopListInfo
{
	public	string goods_id = string.Empty;
	public	string goods_name = string.Empty;
	public	string goods_price = "0";
	public	string goods_number = "0";
	public	string goods_DanWei = "￥";
	public	string goods_describe;
	public	string goods_icon;
	public	int    player_byNumber;	
	public	string type;
	public	string goods_register_id;
	
	
	public	int    game_num;
	public	int    game_firstPayOtherNum;
	public	int    game_price;
	public	string game_name;
	public	string game_icon;
	public	string game_firstPayStr;
	public	int    game_general_id;
	public	int    game_FirstLibaoID;
	public	string game_FirstLibaoDes;
	
	public	int	   game_dayget;
	public	string game_firstPayReward;
	public  string game_firstPayDesc;
}
