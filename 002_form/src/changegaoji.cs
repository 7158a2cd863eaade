/// <summary>
/// Reads a from/to string pair from each child XML element into a dictionary keyed 1, 2, 3… in
/// document order.
/// </summary>
public class changegaoji : ConfigBase 
{
	public class changegaojiObject
	{
		public	string from;
		public	string to;
	}
	
	public System.Collections.Generic.Dictionary<int,changegaojiObject> _mTaskObjectDic = new System.Collections.Generic.Dictionary<int, changegaojiObject>();


	public changegaoji()
	{
	}

	public override bool Load(System.Security.SecurityElement element)
	{
		int nIndex = 1;

		if(element.Children!=null)
		{
			foreach (System.Security.SecurityElement xmlData in element.Children)
			{	
				changegaojiObject mPayObject=new changegaojiObject();
				
				mPayObject.from=StrParser.ParseStr(xmlData.Attribute("from"), string.Empty);
				mPayObject.to=StrParser.ParseStr(xmlData.Attribute("to"), string.Empty);
				
				// Keys restart at 1 on every call and Add rejects duplicates, so Load works only
				// once per instance.
				_mTaskObjectDic.Add(nIndex, mPayObject);
				nIndex += 1;
			}
			
			return true;
		}
		return false;
	}
}
