/// <summary>
/// Plain data holders for player state. Only PlayerModelData has behaviour: SetModelNode creates or
/// updates a per-ID open flag, and isModelOpen reads it back, treating unknown IDs as closed.
/// </summary>
public class PlayerBasicData
{
	public  string		   Name;
	public	string		   AvatarName;
	public	string		   FleetName;
	public	PlayerGender   Gender;
	public	string		   GenderName;
	public	int			   CountryID;
	public	string		   CountryName;
	public	CampType	   CampID;
	public	string         CampName;
	public	long		   CurrentExp;
	public	long		   PreCurrentExp;
	public	long		   NextLevelExp;
	public	int			   LevelRole;
}
public class PlayerWealthData
{
	public	int BossBattleCash;
	public	int ArmyCash;
	public	int PVPCash;
	public	int ConveyCash;
	public	int Money;
	public	int PreMoney;
	public	int GoldIngot;
	public	int Oil;
	public	int PreOil;
	public int MaxOil;
	public	int AlterationValue;
	public	int PreTechnologyValue;
	public  int TechnologyValue;
	public	int TechnologyLevel;
	public  int PlayerLevel;
	public  int i_oil;
	public	int i_metal;
	public 	int i_tin;
	public	int MaxStorageOil;
	public	int MaxStorageMetal;

	public	int	Gain_Oil_1;
	public	int	Gain_Oil_2;
	public	int	Gain_Oil_3;
	public	int	Gain_Oil_4;	
	public	int	Gain_Metal_1;
	public	int	Gain_Metal_2;
	public	int	Gain_Metal_3;
	public	int	Gain_Metal_4;
	public	int	Gain_Tin_1;
	public	int	Gain_Tin_2;
	public	int	Gain_Tin_3;
	public	int	Gain_Tin_4;
	public	int MaxStorageTin;
	public	int Gained_Oil;
	public	int Gained_Metal;
	public	int Gained_Tin;
	
}
public class PlayerVipData
{
	public int		RechargeVal;						// 充值额度
	/// <summary>
	/// Starts at -1 rather than 0 until something assigns a level.
	/// </summary>
	public int		Level = -1;							// Vip级别
	public int 		NextLevelRechargeVal;				// 距离下一个级别玩家所要达到的充值额
	public int		NeedCoin;							// 距离下一个级别玩家所需要的充值额
	public int      curCoin;							// 当前充值额
	public int      LevelNeedCoin;						//  当前等级所需的充值型
}
public class PlayerModelNode
{
	public int ModelID;
	public bool Open;
}
public class PlayerModelData
{
	/// <summary>
	/// One node per model ID; nodes are created on the first SetModelNode for that ID and never
	/// removed.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, PlayerModelNode > ModelData = new System.Collections.Generic.Dictionary<int, PlayerModelNode>();
	
	public void SetModelNode(int modelID, bool open)
	{
		PlayerModelNode node = null;
		// An existing node is updated in place rather than replaced, so the dictionary never holds
		// a duplicate ID and the Add below cannot throw.
		if(ModelData.TryGetValue(modelID, out node))
		{
			node.Open = open;
		}
		else
		{
			node = new PlayerModelNode();
			node.ModelID = modelID;
			node.Open = open;
			ModelData.Add(modelID, node);
		}
	}
	
	public bool isModelOpen(int modelID)
	{
		PlayerModelNode node = null;
		if(ModelData.TryGetValue(modelID, out node))
		{
			return node.Open;
		}
		// IDs never passed to SetModelNode count as closed, the same as an explicit false.
		return false;
	}
}
public class PlayerEventData
{
	public int minNum;
	public int maxNum;
	/// <summary>
	/// New instances start as EventPlayerLog until the type is set.
	/// </summary>
	public EN_PlayerGetGameEvent_Type eventType = EN_PlayerGetGameEvent_Type.EventPlayerLog;
	public System.Collections.Generic.Dictionary<int, string> eventContent=new System.Collections.Generic.Dictionary<int, string>();
}
