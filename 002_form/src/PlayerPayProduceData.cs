/// <summary>
/// Two plain payment-order result holders: prepay signing fields with a JSON backup string, or a
/// single order string, each with an isOK flag.
/// </summary>
public class PlayerPayProduceWchatData
{
	public string		partnerid;		//商户id
	public string		prepayid;		//预支付订单
	public string		package;
	public string		noncestr;		//随机串
	public long			timestamp;		//时间戳
	public string		sign;			//签名值
	
	public string		extData;		//预支付信息备份串（json）
	
	public bool			isOK;	
}
public class PlayerPayProduceAliData
{		
	public	string		orderData;	
	public	bool 		isOK;
}
