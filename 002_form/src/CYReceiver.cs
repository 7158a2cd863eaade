using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receives what the platform SDK reports (payments, ads) and holds the error the game shows
/// when the connection to the server breaks.
/// </summary>
public class CYReceiver : MonoBehaviour
{
	public static bool RealTimeError = false;
	public static string RealTimeErrorMsg = string.Empty;
	public static bool IsKickOutByServer = false;
	public static bool PayFailed = false;
	public static string ADchannelStr = string.Empty;

	/// <summary>Orders the server has made and the platform payment has not closed yet, by id.</summary>
	private readonly Dictionary<string, string> _openOrders = new Dictionary<string, string>();

	/// <summary>
	/// The server made an order: it stays open until the server tells how its delivery ended.
	/// </summary>
	public void GetPayOrderIDSucess(string orderId, string goodsId, string extra)
	{
		Debug.Log("[CYReceiver]: pay order " + orderId + " goods " + goodsId);
		_openOrders[orderId] = goodsId;
	}

	/// <summary>The platform's notice is up: the next tap enters the login server.</summary>
	public void NoticeLoginServer()
	{
		ThirdPartyPlatform.NoticeContralLoginServer = true;
	}

	/// <summary>The platform's ad could not be loaded: the grounds say so (JifenADShow 3).</summary>
	public void JifenADShowFailed()
	{
		ThirdPartyPlatform.JifenADShow = 3;
	}

	public void FinishPayOrder(string orderId)
	{
		_openOrders.Remove(orderId);
	}
}
