/// <summary>
/// Reads one pay item per child XML element into a dictionary keyed by its register_id string, with
/// no check on the root tag. PayObject holds the raw values; the same game_* field names appear on
/// ShopListInfo.
/// </summary>
public class PayConfig : ConfigBase 
{
	public class PayObject
	{
		public	string goods_register_id;
		public	int    game_num;
		public	int    game_firstPayOtherNum;
		public	int    game_price;
		public	string game_name;
		public	string game_icon;
		public	string game_firstPayStr;
		public	int game_general_id;
		public	int game_FirstLibaoID;
		public	string game_FirstLibaoDes;
		public	int	   game_dayget;
		public	string game_firstPayReward;
		public  string game_firstPayDesc;
	}
	
	/// <summary>
	/// Filled by Load and keyed by goods_register_id.
	/// </summary>
	public System.Collections.Generic.Dictionary<string,PayObject> _mTaskObjectDic = new System.Collections.Generic.Dictionary<string, PayObject>();
	
	
	public PayConfig()
	{
	}

	public override bool Load(System.Security.SecurityElement element)
	{
		if(element.Children!=null)
		{
			foreach (System.Security.SecurityElement xmlData in element.Children)
			{	
				PayObject mPayObject=new PayObject();
				
				mPayObject.goods_register_id=StrParser.ParseStr(xmlData.Attribute("register_id"), string.Empty);
				// num, firstPayOtherNum and price are given -1 as their default, while generalID,
				// libaoID and dayGet are given 0.
				mPayObject.game_num=StrParser.ParseDecInt(StrParser.ParseStr(xmlData.Attribute("num"), string.Empty), -1);
				mPayObject.game_firstPayOtherNum=StrParser.ParseDecInt(StrParser.ParseStr(xmlData.Attribute("firstPayOtherNum"), string.Empty), -1);
				mPayObject.game_price=StrParser.ParseDecInt(StrParser.ParseStr(xmlData.Attribute("price"), string.Empty), -1);
				mPayObject.game_name=StrParser.ParseStr(xmlData.Attribute("name"), string.Empty);
				mPayObject.game_icon=StrParser.ParseStr(xmlData.Attribute("icon"), string.Empty);
				mPayObject.game_firstPayStr = StrParser.ParseStr(xmlData.Attribute("firstPayStr"), string.Empty);
				mPayObject.game_general_id = StrParser.ParseDecInt(StrParser.ParseStr(xmlData.Attribute("generalID"), string.Empty), 0);
				mPayObject.game_FirstLibaoID = StrParser.ParseDecInt(StrParser.ParseStr(xmlData.Attribute("libaoID"), string.Empty), 0);
				mPayObject.game_FirstLibaoDes = StrParser.ParseStr(xmlData.Attribute("libaoDes"), string.Empty);
				mPayObject.game_dayget = StrParser.ParseDecInt(StrParser.ParseStr(xmlData.Attribute("dayGet"), string.Empty), 0);
				mPayObject.game_firstPayReward = StrParser.ParseStr(xmlData.Attribute("FirstPayReward"), string.Empty);
				mPayObject.game_firstPayDesc = StrParser.ParseStr(xmlData.Attribute("FirstPayDes"), string.Empty);
				
				// Add throws ArgumentException on a repeated key, so each register_id must be
				// unique across the rows and Load can run only once per instance; two rows both
				// lacking register_id also collide, since both get string.Empty.
				_mTaskObjectDic.Add(mPayObject.goods_register_id, mPayObject);
			}
			
			return true;
		}
		return false;
	}
}
