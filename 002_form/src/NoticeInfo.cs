/// <summary>
/// One bulletin of the login server, shown on the title screen.
/// </summary>
public class NoticeInfo
{
	public enum ELinkType
	{
		None = 0,
		Url = 1,
	}

	public string title = string.Empty;
	public string content = string.Empty;
	public string strLink = string.Empty;
	public ELinkType eType = ELinkType.None;
}
