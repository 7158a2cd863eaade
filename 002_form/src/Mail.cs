/// <summary>
/// Plain holder for one mail message and its attached award items; each property only wraps a
/// private field, with no checks. MailType starts at 0 and MailItemList starts as an empty list, so
/// items can be added without creating one.
/// </summary>
public class Mail 
{
	private	string		_Avatar;
	private	long		_MailID;
	private	int			_MailType = 0;
	private	bool		_IsHaveItem;
	private	bool		_IsRead;
	private	string		_Name;
	private	string		_Text;
	private	long		_SendTime;
	
	public	System.Collections.Generic.List<MailAwardItem>	MailItemList = new System.Collections.Generic.List<MailAwardItem>();
	
	public Mail()
	{		
	}
	
	/// <summary>
	/// Sets only the ID; every other field keeps its default.
	/// </summary>
	public Mail(long nMailID)
	{
		_MailID = nMailID;
	}
	
	public long			MailID			{get { return _MailID; }	set { _MailID = value; }}
	public int			MailType		{get { return _MailType; }	set { _MailType = value; }}
	public bool			IsHaveItem		{get { return _IsHaveItem; }	set { _IsHaveItem = value; }}
	public bool			IsRead			{get { return _IsRead; }	set { _IsRead = value; }}
	public string		Name			{get { return _Name; }	set { _Name = value; }}
	public string		Text			{get { return _Text; }	set { _Text = value; }}
	public long			SendTime		{get { return _SendTime; }	set { _SendTime = value; }}
	public string		Avatar			{get { return _Avatar; }	set { _Avatar = value; }}
	
	public class MailAwardItem
	{
		public int nLogicID;
		public int nItemAmount;
	}
}
