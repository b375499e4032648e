/*
 * Routes IRC events from an IRCManager to one IRCChannelController per channel or private
 * conversation, creating a child object from ChannelPrefab the first time a name appears. Channels
 * maps each name to its object. GetChannel returns null for unknown names, while the event
 * handlers create the channel when it is missing. Handlers are subscribed in OnEnable and removed
 * in OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;
using Meebey.SmartIrc4net;

public class IRCChannelListController : MonoBehaviour {

	public IRCManager _IRCManager;

	/// <summary>
	/// If no reference was assigned, this uses the IRCManager on the same object.
	/// </summary>
	public IRCManager IRCManager
	{
		get{ 
			if(_IRCManager == null) {
				_IRCManager = gameObject.GetComponent<IRCManager>();
			}
			return _IRCManager; 
		}
	}

	public GameObject ChannelPrefab;
	public Dictionary <string, GameObject> Channels;

	private GameObject CreateChannelObject(string channel, bool privateMessage = false)
	{
		// The prefab must carry an IRCChannelController, which receives the channel name, the
		// private flag and the manager.
		GameObject newChannelObject = Instantiate(ChannelPrefab);
		RectTransform rectTransform = (RectTransform)newChannelObject.transform;
		rectTransform.SetParent(gameObject.transform);
		IRCChannelController channelController = newChannelObject.GetComponent<IRCChannelController>();
		channelController.ChannelName = channel;
		channelController.PrivateMessage = privateMessage;
		channelController.IRCManager = IRCManager;
		// Assigning through the indexer overwrites any existing entry for the same name.
		Channels [channel] = newChannelObject;
		return newChannelObject;
	}
	
	private GameObject GetOrCreateChannelObject(string channel, bool privateMessage = false)
	{
		
		// The dictionary uses the default string comparer, so names that differ only in case get
		// separate channel objects.
		if (! Channels.ContainsKey (channel)) {
			CreateChannelObject(channel, privateMessage);
		}
		return Channels [channel];
	}

	private IRCChannelController GetOrCreateChannel(string channel, bool privateMessage = false)
	{
		
		return GetOrCreateChannelObject(channel, privateMessage).GetComponent<IRCChannelController>();
	}

	public GameObject GetChannelObject(string channel)
	{
		GameObject ChannelObject = null;
		Channels.TryGetValue (channel, out ChannelObject);
		return ChannelObject;
	}

	public IRCChannelController GetChannel(string channel)
	{
		GameObject ChannelObject = GetChannelObject (channel);
		return ChannelObject != null ? ChannelObject.GetComponent<IRCChannelController> () : null;
	}

	public void OnIrcJoin(object sender, JoinEventArgs args)
	{
		IRCChannelController channelController = GetOrCreateChannel (args.Channel);
		channelController.OnIrcJoin (sender, args);
	}
	
	public void OnIrcPart(object sender, PartEventArgs args)
	{
		IRCChannelController channelController = GetOrCreateChannel (args.Channel);
		channelController.OnIrcPart (sender, args);
	}
	
	public void OnIrcKick(object sender, KickEventArgs args)
	{
		IRCChannelController channelController = GetOrCreateChannel (args.Channel);
		channelController.OnIrcKick (sender, args);
	}

    public void OnIrcChannelMessage(object sender, IrcEventArgs args)
	{
        // Only targets starting with '#' are routed. For example, "#games" gets a channel, while a
        // null, empty or nick target is dropped. This handler is subscribed to
        // ChannelActionAction.
        if (args.Data.Channel != null && args.Data.Channel.Length > 0 && args.Data.Channel[0] == '#') 
        {
		    IRCChannelController channelController = GetOrCreateChannel (args.Data.Channel);
		    channelController.OnIrcChannelMessage(sender, args);
        }
	}

	public void OnIrcQueryMessage(object sender, IrcEventArgs args)
	{
		string channel = args.Data.Channel;
		// When the message has no channel, the sender's nick names the conversation, so each query
		// partner gets its own private entry.
		if (channel == null) 
			channel = args.Data.Nick;
		IRCChannelController channelController = GetOrCreateChannel (channel, true);
		channelController.OnIrcQueryMessage(sender, args);
	}

	public void OnIrcRawMessage(object sender, IrcEventArgs args)
	{
		// Uses the same '#' filter as channel actions, so raw messages with no channel name create
		// nothing.
		if (args.Data.Channel != null && args.Data.Channel.Length > 0 && args.Data.Channel [0] == '#') {
			IRCChannelController channelController = GetOrCreateChannel (args.Data.Channel);
			channelController.OnIrcRawMessage (sender, args);
		}
	}

	void Awake()
	{
		// Created in Awake, which Unity runs before OnEnable, so the dictionary exists before any
		// event can arrive.
		Channels = new Dictionary<string, GameObject> ();
	}

	void OnEnable()
	{
		IRCManager.JoinAction += new JoinEventHandler(this.OnIrcJoin);
		IRCManager.PartAction += new PartEventHandler(this.OnIrcPart);
		IRCManager.KickAction += new KickEventHandler(this.OnIrcKick);
		IRCManager.QueryMessageAction += new IrcEventHandler(this.OnIrcQueryMessage);
		IRCManager.ChannelActionAction += new ActionEventHandler(this.OnIrcChannelMessage);
		IRCManager.RawMessageAction += new IrcEventHandler(this.OnIrcRawMessage);
	}
	
	void OnDisable()
	{
		IRCManager.JoinAction -= new JoinEventHandler(this.OnIrcJoin);
		IRCManager.PartAction -= new PartEventHandler(this.OnIrcPart);
		IRCManager.KickAction -= new KickEventHandler(this.OnIrcKick);
		IRCManager.QueryMessageAction -= new IrcEventHandler(this.OnIrcQueryMessage);
		IRCManager.ChannelActionAction -= new ActionEventHandler(this.OnIrcChannelMessage);
		IRCManager.RawMessageAction -= new IrcEventHandler(this.OnIrcRawMessage);
	}
}
