/// <summary>
/// Loads VIP level descriptions and titles from an "Items" XML element into a list and looks them
/// up by level; rows without a level get -1.
/// </summary>
public class VIPDescriptionConfig : ConfigBase
{
	public class VIPItem
	{
		public int _vipLevel;
		public string _vipDescription;
		public string _vipTitle;
		
		public static VIPItem Load(System.Security.SecurityElement element)
		{
			VIPItem	mObj = new VIPItem();
			mObj._vipLevel = StrParser.ParseDecInt(StrParser.ParseStr(element.Attribute("VIP_Level"), 	string.Empty), -1);
			mObj._vipDescription = StrParser.ParseStr(element.Attribute("VIP_Description"), string.Empty);
			mObj._vipTitle = StrParser.ParseStr(element.Attribute("VIP_Title"), string.Empty);
			return mObj;
		}
	}
	
	
	protected System.Collections.Generic.List<VIPItem>	_vipDescriptionlist = new System.Collections.Generic.List<VIPItem>();
	
	public VIPDescriptionConfig()
	{		
	}
	public override bool Load(System.Security.SecurityElement element)
	{
		// Any other root tag, or a root with no children, makes Load return false without touching
		// the list.
		if(element.Tag!="Items")
			return false;
		
		if(element.Children!=null)
		{			
			foreach (System.Security.SecurityElement xmlNode in element.Children)
			{
				VIPItem	mObj = VIPItem.Load(xmlNode);
				if(mObj != null)
				{
					_vipDescriptionlist.Add(mObj);
				}
			}
			return true;
		}

		return false;
	}

	public VIPItem GetVIPItemByVIPLevel(int nLevel)
	{
		VIPItem	VIPIteminfo = null;

		// The loop runs to the end without breaking, so if two rows share a level, the later one
		// is returned; a level with no row gives null.
		for(int vipIndex =0;vipIndex < _vipDescriptionlist.Count;vipIndex++)
		{
			if(_vipDescriptionlist[vipIndex]._vipLevel == nLevel)
			{
				VIPIteminfo = _vipDescriptionlist[vipIndex];
			}
		}
		
		return VIPIteminfo;
	}
}
