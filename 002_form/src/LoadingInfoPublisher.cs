/*
 * Publishes loading-screen events on the channel named loading: the item name, the phase as
 * current and total, a float progress, and an init_ok signal with no arguments.
 */
using UnityEngine;

public class LoadingInfoPublisher : EventManager.Publisher
{
    public override string Name { get { return "loading"; } }

    public void NotifyLoadingName(string s)
    {
        Notify("name", s);
    }

    public void NotifyPhase(int current, int total)
    {
        Notify("phase", current, total);
    }

    public void NotifyProgress(float prog)
    {
        Notify("progress", prog);
    }

    public void NotifyInitOk()
    {
        Notify("init_ok");
    }
}
