/*
 * Plain holder pairing an event name with a handler name and an optional payload; the two-argument
 * constructor leaves Data null.
 */
using UnityEngine;

public class IrcEvent 
{
    public string EventName;
	public string HandlerName;
	public object Data;

	public IrcEvent(string eventName, string handlerName)
	{
        EventName = eventName;
        HandlerName = handlerName;
		Data = null;
	}
	
	public IrcEvent(string eventName, string handlerName, object data)
	{
        EventName = eventName;
        HandlerName = handlerName;
		Data = data;
	}
}
