/// <summary>
/// A player's payment reply from the WeiXin or Alipay platform, handed to PlayerData subscribers.
/// </summary>
public class MonkeyPlayerData
{
}
