/// <summary>
/// Event publisher registered under the name "MainStatus" that broadcasts argument-free enter and
/// leave notifications for the main scene.
/// </summary>
public class MainStatusPublisher : EventManager.Publisher
{
	public static string NAME = "MainStatus";

	public static string EVENT_ENTER_MainScene = "EnterMainView";
	public static string EVENT_LEAVE_MainScene = "LeaveMainView";

	public override string Name
	{
		get
		{
			return NAME;
		}
	}

	public void NotifyEnterMainScene()
	{
		Notify (EVENT_ENTER_MainScene);
	}

	public void NotifyLeaveMainScene()
	{
		Notify (EVENT_LEAVE_MainScene);
	}
}
