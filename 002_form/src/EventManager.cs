using System;
using System.Collections.Generic;

/// <summary>
/// Hands the events that publishers notify to the handlers kept under the publisher's name and
/// the event name.
/// </summary>
public static class EventManager
{
    private static readonly Dictionary<string, List<Action<object[]>>> _handlers = new Dictionary<string, List<Action<object[]>>>();

    public abstract class Publisher
    {
        public abstract string Name { get; }

        protected void Notify(string eventName, params object[] args)
        {
            List<Action<object[]>> list;
            if (!_handlers.TryGetValue(Name + "." + eventName, out list))
            {
                return;
            }
            foreach (Action<object[]> handler in list.ToArray())
            {
                handler(args);
            }
        }
    }

    public static void UnsubscribeAll()
    {
        _handlers.Clear();
    }
}
