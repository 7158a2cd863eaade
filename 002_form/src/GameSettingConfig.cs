/// <summary>
/// Reads a "Configs" XML element into game settings keyed by integer ID, each row keeping nine text
/// values and a description. Load fills the shared dictionary, GetSettingConfig returns a whole
/// row, and the two convoy helpers each read one fixed row and convert its first five values to
/// integers.
/// </summary>
public class GameSettingConfig : ConfigBase 
{
	public  System.Collections.Generic.Dictionary<int,GameSettingData> _dictGameSetting = new System.Collections.Generic.Dictionary<int, GameSettingData>();

	public GameSettingConfig()
	{
	}

	public override bool Load(System.Security.SecurityElement element)
	{
		if(element.Tag != "Configs") // 是不是自己想要的节点
			return false;
		if(element.Children != null)
		{
			foreach(System.Security.SecurityElement xmlData in element.Children)
			{
				GameSettingData data=new GameSettingData();
				
				data._ID = StrParser.ParseDecInt(StrParser.ParseStr(xmlData.Attribute("ID"), string.Empty), 0);
				data._value1=StrParser.ParseStr(xmlData.Attribute("Value1"), string.Empty);
				data._value2=StrParser.ParseStr(xmlData.Attribute("Value2"), string.Empty);
				data._value3=StrParser.ParseStr(xmlData.Attribute("Value3"), string.Empty);
				data._value4=StrParser.ParseStr(xmlData.Attribute("Value4"), string.Empty);
				data._value5=StrParser.ParseStr(xmlData.Attribute("Value5"), string.Empty);
				data._value6=StrParser.ParseStr(xmlData.Attribute("Value6"), string.Empty);
				data._value7=StrParser.ParseStr(xmlData.Attribute("Value7"), string.Empty);
				data._value8=StrParser.ParseStr(xmlData.Attribute("Value8"), string.Empty);
				data._value9=StrParser.ParseStr(xmlData.Attribute("Value9"), string.Empty);
				data._desc = StrParser.ParseStr(xmlData.Attribute("Desc"), string.Empty);
				// The indexer lets a later row with a repeated ID replace the earlier one instead
				// of throwing, and since nothing is cleared, a second Load merges into the first.
				_dictGameSetting[data._ID] = data;
			}
		}
		else {
			return false;
		}
		return true; // 读取完成
	}
	public bool GetSettingConfig(int ID, out GameSettingData element)
	{
		element = null;
		// On a miss, element is null, so check the result before using it.
		if (!_dictGameSetting.TryGetValue(ID, out element))
		{
			return false;
		}
		return true;
	}
	
	//护送船队 - 荣誉货币奖励数据列表 
	public System.Collections.Generic.List<int> GetConvoyHonorList()
	{
		System.Collections.Generic.List<int> honorList = new System.Collections.Generic.List<int>();
		GameSettingData mData = null;
		// If row 10000032 is absent, the list comes back empty; otherwise Value1 to Value5 must
		// all be decimal integer text, because int.Parse throws on anything else, such as an empty
		// value.
		if (_dictGameSetting.TryGetValue(10000032, out mData))
		{
			honorList.Add(int.Parse(mData._value1));
			honorList.Add(int.Parse(mData._value2));
			honorList.Add(int.Parse(mData._value3));
			honorList.Add(int.Parse(mData._value4));
			honorList.Add(int.Parse(mData._value5));
		}
		return honorList;
	}
	//护送船队 - 金币货币奖励
	public System.Collections.Generic.List<int> GetConvoyCoinList()
	{
		System.Collections.Generic.List<int> coinList = new System.Collections.Generic.List<int>();
		GameSettingData mData = null;
		// Same as GetConvoyHonorList, but for row 10000031.
		if (_dictGameSetting.TryGetValue(10000031, out mData))
		{
			coinList.Add(int.Parse(mData._value1));
			coinList.Add(int.Parse(mData._value2));
			coinList.Add(int.Parse(mData._value3));
			coinList.Add(int.Parse(mData._value4));
			coinList.Add(int.Parse(mData._value5));
		}
		return coinList;
	}
}
