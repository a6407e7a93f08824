/*
 * Maps string event names to UnityEvents so listeners can subscribe, unsubscribe and be fired by
 * name; the constants are shared names, though any string works.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class EventDispatcher {
	
	//event types
	public const string OPEN = "open";	
	public const string CLOSE = "close";
	public const string COMPLETE = "complete";
	public const string UPDATE = "update";
	public const string CHANGE = "change";
	public const string CLICK = "click";
	public const string CANCEL = "cancel";

	public const string NEXT = "next";
	public const string PREV = "prev";
	
	private Dictionary<string, UnityEvent> eventDictionary;
	
	public EventDispatcher()
	{
		eventDictionary = new Dictionary<string, UnityEvent>();
	}
	
	/// <summary>
	/// The UnityEvent for a name is created on its first listener; later listeners join that same
	/// event.
	/// </summary>
	public void AddEventListener(string eventName, UnityAction listener)
	{
		UnityEvent thisEvent = null;
		if(eventDictionary.TryGetValue(eventName, out thisEvent))
		{
			thisEvent.AddListener(listener);
		}
		else
		{
			thisEvent = new UnityEvent();
			thisEvent.AddListener(listener);
			eventDictionary.Add(eventName, thisEvent);
		}
	}
	
	/// <summary>
	/// Unknown names are ignored, and an emptied UnityEvent stays in the dictionary.
	/// </summary>
	public void RemoveEventListener(string eventName, UnityAction listener)
	{
		UnityEvent thisEvent = null;
		if(eventDictionary.TryGetValue(eventName, out thisEvent))
		{
			thisEvent.RemoveListener(listener);
		}
	}
	
	/// <summary>
	/// A name that never had a listener added does nothing when dispatched.
	/// </summary>
	public void DispatchEvent(string eventName)
	{
		UnityEvent thisEvent = null;
		if(eventDictionary.TryGetValue(eventName, out thisEvent))
		{
			thisEvent.Invoke();
		}
	}
}
