/// <summary>
/// Event publisher named "PlayerData" that forwards received player payment data to its
/// subscribers, with one event for each payment channel and the MonkeyPlayerData passed along.
/// </summary>
public class PlayerDataPublisher : EventManager.Publisher
{
	public static string NAME = "PlayerData";
	public static string EVENT_RevicePlayerWeiXinPay = "RevicePlayerWeiXinPay";
	public static string EVENT_RevicePlayerAliPay = "RevicePlayerAliPay";


	public override string Name
	{
		get
		{
			return NAME;
		}
	}

    //Events
    public void OnEVENT_RevicePlayerWeiXinPay(MonkeyPlayerData _data)
	{
		Notify(EVENT_RevicePlayerWeiXinPay, _data);		
	}

	//Events
	public void OnEVENT_RevicePlayerAliPay(MonkeyPlayerData _data)
	{
		Notify(EVENT_RevicePlayerAliPay, _data);		
	}
}
