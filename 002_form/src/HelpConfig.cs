/// <summary>
/// Loads help topics from an "Items" XML element into one ordered list and filters it for a
/// two-level help menu. A row is a main topic or a sub topic depending on which of ID_main and
/// ID_second it carries. GetMainHelpObjList picks the main rows, GetSecondHelpObjList the children
/// of one main ID, and GetHelpObjByID a single sub topic.
/// </summary>
public class HelpConfig : ConfigBase
{
	public class HelpObject
	{
		private int		_mainID;
		private int 	_secondID;
		private string	_mainNameStr;
		private string	_secondNameStr;
		private string	_desStr;
		
		public int 		MainID				{get { return _mainID; }	set { _mainID = value; }}
		public int		SecondID			{get { return _secondID; }	set { _secondID = value; }}
		public string	MainNameStr			{get { return _mainNameStr; }	set { _mainNameStr = value; }}
		public string	SecondNameStr		{get { return _secondNameStr; }	set { _secondNameStr = value; }}
		public string	Description			{get { return _desStr; }	set { _desStr = value; }}
		
		public static HelpObject Load(System.Security.SecurityElement element)
		{
			HelpObject	mObj = new HelpObject();
			// -1 is the default passed for both IDs, and the list filters below read -1 as meaning
			// the row has no ID at that level.
			mObj._mainID			=	StrParser.ParseDecInt(StrParser.ParseStr(element.Attribute("ID_main"), 	string.Empty), -1);
			mObj._secondID			=	StrParser.ParseDecInt(StrParser.ParseStr(element.Attribute("ID_second"), 	string.Empty), -1);
			mObj._mainNameStr		=	StrParser.ParseStr(element.Attribute("Main_Name"), 		string.Empty);
			mObj._secondNameStr		=	StrParser.ParseStr(element.Attribute("Second_Name"), 	string.Empty);
			mObj._desStr			=	StrParser.ParseStr(element.Attribute("Description"), 	string.Empty);
			return mObj;
		}
	}
	
	
	protected System.Collections.Generic.List<HelpObject>	_helpList = new System.Collections.Generic.List<HelpObject>();
	
	public HelpConfig()
	{		
	}
	public override bool Load(System.Security.SecurityElement element)
	{
		if(element.Tag!="Items")
			return false;
		
		if(element.Children!=null)
		{			
			foreach (System.Security.SecurityElement xmlNode in element.Children)
			{
				HelpObject	mObj = HelpObject.Load(xmlNode);
				// Rows keep document order and the list is never cleared, so calling Load twice
				// lists every topic twice.
				_helpList.Add(mObj);
			}
			return true;
		}

		return false;
	}
		
	public System.Collections.Generic.List<HelpObject> GetMainHelpObjList()
	{
		System.Collections.Generic.List<HelpObject>	list = new System.Collections.Generic.List<HelpObject>();
		foreach(HelpObject	mObj in _helpList)
		{
			if(mObj.MainID != -1)
			{
				list.Add(mObj);
			}
		}		
		return list;
	}
	
	public System.Collections.Generic.List<HelpObject> GetSecondHelpObjList(int mainId)
	{
		System.Collections.Generic.List<HelpObject>		list = new System.Collections.Generic.List<HelpObject>();
		
		foreach(HelpObject	mObj in _helpList)
		{			
			// A sub topic's ID is its main topic's ID and one digit more (main 1: 11, 12; main 10:
			// 101); a row with no ID_second (-1) is a main topic.
			if(mObj.SecondID != -1 && mObj.SecondID / 10 == mainId)
			{
				list.Add(mObj);
			}
		}
		return list;
	}
	
	public bool	GetHelpObjByID(int id, out HelpObject  outObj)
	{
		foreach(HelpObject mObj in _helpList)
		{
			// Only SecondID is compared, so main topics are not found by their MainID; the first
			// match in document order wins.
			if(mObj.SecondID == id)
			{
				outObj = mObj;
				return true;
			}
		}
		outObj = null;
		return false;
	}
	
}
