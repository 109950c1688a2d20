/*
 * Static event hub: handlers are kept by event name, and dispatchListener calls those under the
 * event's name in the order they were added.
 */
using System.Collections.Generic;

public static class CylerexActivity
{
	public delegate void EventHandler(CylerexEvent ev);
	
	private static Dictionary<string, List<EventHandler>> listeners = new Dictionary<string, List<EventHandler>>();
	
	public static void addListener(string name, EventHandler handler)
	{
		List<EventHandler> handlers;
		if(!listeners.TryGetValue(name, out handlers))
		{
			handlers = new List<EventHandler>();
			listeners.Add(name, handlers);
		}
		handlers.Add(handler);
	}
	
	public static void removeListener(string name, EventHandler handler)
	{
		List<EventHandler> handlers;
		if(listeners.TryGetValue(name, out handlers))
			handlers.Remove(handler);
	}
	
	public static void dispatchListener(CylerexEvent ev)
	{
		List<EventHandler> handlers;
		if(!listeners.TryGetValue(ev.name, out handlers))
			return;
		
		// Loops over a copy, so handlers may add or remove listeners mid-dispatch; one removed
		// then still gets this event.
		foreach(EventHandler handler in handlers.ToArray())
			handler(ev);
	}
}
