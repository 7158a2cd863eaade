/// <summary>
/// Tells subscribers of "Mono" about the application's life: awake, start, pause, focus and quit.
/// </summary>
public class MonoEventPublisher : EventManager.Publisher
{
    public static string NAME = "Mono";

    public override string Name
    {
        get
        {
            return NAME;
        }
    }

    public void NotifyMonoAwake()
    {
        Notify("awake");
    }

    public void NotifyMonoStart()
    {
        Notify("start");
    }

    public void NotifyMonoPause(bool pause, long deltaTime)
    {
        Notify("pause", pause, deltaTime);
    }

    public void NotifyMonoFocus(bool focus, long deltaTime)
    {
        Notify("focus", focus, deltaTime);
    }

    public void NotifyMonoQuit()
    {
        Notify("quit");
    }
}
