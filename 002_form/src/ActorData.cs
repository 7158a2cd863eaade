using System.Collections.Generic;

/// <summary>
/// The logged-in player: account and role ids, the server chosen, the session key, the login
/// bulletins and the buy counts of the shop goods.
/// </summary>
public class ActorData
{
	public long PlayerID;
	public int PortID;
	public string SessionKey = string.Empty;

	public string PresentServerID = string.Empty;
	public string PresentServerName = string.Empty;
	public int PresentServerPort;
	public string PresentPlayerName = string.Empty;
	public string PresentPlayerIcon = string.Empty;
	public int PresentPlayerLv;

	public PlayerBasicData BasicData = new PlayerBasicData();
	public ShopListManager MShopListManager = new ShopListManager();
	public Queue<NoticeInfo> NoticeStr = new Queue<NoticeInfo>();

	/// <summary>The oldest bulletin still queued, or an empty one.</summary>
	public NoticeInfo GetNoticeInfo()
	{
		if (NoticeStr.Count > 0)
		{
			return NoticeStr.Peek();
		}
		return new NoticeInfo();
	}

	public void UpdateFromServerData(rennotia.Player_Role role)
	{
		PlayerID = role.roleId;
		BasicData.Name = role.roleName;
		BasicData.AvatarName = role.roleAvatar;
		BasicData.Gender = (PlayerGender)role.roleSex;
		BasicData.LevelRole = role.roleLevel;
	}

	/// <summary>Fills the shop list from the packaged pay table (PayConfig), keyed by register id.</summary>
	public void LoadLocalPayData()
	{
		PayConfig config = Singleton<Globals>.Instance.MDataTableManager.GetConfig<PayConfig>();
		if (config == null)
		{
			return;
		}
		foreach (PayConfig.PayObject pay in config._mTaskObjectDic.Values)
		{
			ShopListInfo info;
			if (!MShopListManager.shopListDictionary.TryGetValue(pay.goods_register_id, out info))
			{
				info = new ShopListInfo();
				MShopListManager.shopListDictionary.Add(pay.goods_register_id, info);
			}
			info.goods_register_id = pay.goods_register_id;
			info.goods_name = pay.game_name;
			info.goods_price = pay.game_price.ToString();
			info.goods_number = pay.game_num.ToString();
			info.goods_icon = pay.game_icon;
			info.game_num = pay.game_num;
			info.game_firstPayOtherNum = pay.game_firstPayOtherNum;
			info.game_price = pay.game_price;
			info.game_name = pay.game_name;
			info.game_icon = pay.game_icon;
			info.game_firstPayStr = pay.game_firstPayStr;
			info.game_general_id = pay.game_general_id;
			info.game_FirstLibaoID = pay.game_FirstLibaoID;
			info.game_FirstLibaoDes = pay.game_FirstLibaoDes;
			info.game_dayget = pay.game_dayget;
			info.game_firstPayReward = pay.game_firstPayReward;
			info.game_firstPayDesc = pay.game_firstPayDesc;
		}
	}

	/// <summary>A player who has bought anything at all has had the first charge.</summary>
	public void UpdatePlayerTotalBuyNum(int totalBuyTimes)
	{
		MShopListManager.IsHasFirstCharge = totalBuyTimes > 0;
	}

	public void UpdatePlayerShopState(string goodRegId, int buyTimes, int totalBuyTimes)
	{
		ShopListInfo info;
		if (MShopListManager.shopListDictionary.TryGetValue(goodRegId, out info))
		{
			info.player_byNumber = buyTimes;
		}
		UpdatePlayerTotalBuyNum(totalBuyTimes);
	}
}
