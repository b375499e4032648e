/*
 * Keeps the state of one chat channel or private conversation and a list of everything said in it.
 * SmartIrc4net events come in through the handlers. Join, part and kick lines from the raw stream
 * are rewritten as readable sentences before they are stored in Messages. Update polls the client
 * for channel details on a timer, and UserCount and other readers use that snapshot.
 */
using System;
using System.Collections.Generic;
using Meebey.SmartIrc4net;
using UnityEngine;

public class IRCChannelController : MonoBehaviour, IIRCChannelContainer
{
    public string ChannelName { get; set; }

    /// <summary>
    /// Reads the last polled snapshot, so the count stays 0 until UpdateInfo has fetched the
    /// channel at least once.
    /// </summary>
    public int UserCount { get { return (ChannelInfo != null) ? ChannelInfo.Users.Count : 0; } }

    public IRCManager IRCManager;

    public bool Joined;
    public bool Kicked;
    public bool PrivateMessage;

    public bool HasChannel { get { return ChannelName != null && ChannelName.Length > 0; } }

    /// <summary>
    /// Created in Awake, so handlers must not run before the component has woken.
    /// </summary>
    public List<IrcEventArgs> Messages;

    public Channel ChannelInfo;

    private float LastInfoUpdate;
    /// <summary>
    /// Seconds between polls of the client's channel data.
    /// </summary>
    private float InfoUpdateInterval = 0.5f;

    public IRCChannelController Channel { get { return this; } }

    /// <summary>
    /// Builds a copy of the event with the same sender, channel, type and tags, and only the text
    /// replaced. A join by our own nick reads "You joined the channel.", and anyone else's join
    /// names them with an @ prefix.
    /// </summary>
    IrcEventArgs GetJoinArgs(IrcEventArgs args)
    {
        IrcMessageData data = args.Data;
        string message;

        if (IRCManager.Nick == args.Data.Nick)
            message = "You joined the channel.";
        else
            message = "User @" + args.Data.Nick + " joined the channel.";

        data = new IrcMessageData(data.Irc, data.From, data.Nick, data.Ident, data.Host, data.Channel,
            message, data.RawMessage, data.Type, data.ReplyCode, data.Tags);

        return new IrcEventArgs(data);
    }

    public void OnIrcJoin(object sender, Meebey.SmartIrc4net.JoinEventArgs args)
    {
        Joined = true;
        Kicked = false;
    }

    IrcEventArgs GetPartArgs(IrcEventArgs args)
    {
        IrcMessageData data = args.Data;
        string message;

        if (IRCManager.Nick == args.Data.Nick)
        {
            message = "You left the channel.";
        }
        else
            message = "User @" + args.Data.Nick + " left the channel.";

        data = new IrcMessageData(data.Irc, data.From, data.Nick, data.Ident, data.Host, data.Channel,
            message, data.RawMessage, data.Type, data.ReplyCode, data.Tags);
        return new IrcEventArgs(data);
    }

    public void OnIrcPart(object sender, Meebey.SmartIrc4net.PartEventArgs args)
    {
        Joined = false;
    }

    IrcEventArgs GetKickArgs(IrcEventArgs args)
    {
        IrcMessageData data = args.Data;
        string message;

        // The kicked user is the KICK line's second parameter; Data.Nick is the kicker.
        string kicked = data.RawMessageArray[3];
        if (kicked == IRCManager.Nick)
        {
            message = "You were kicked out.";
        }
        else
            message = "User @" + kicked + " was kicked out.";

        data = new IrcMessageData(data.Irc, data.From, data.Nick, data.Ident, data.Host, data.Channel,
            message, data.RawMessage, data.Type, data.ReplyCode, data.Tags);
        return new IrcEventArgs(data);
    }

    public void OnIrcKick(object sender, Meebey.SmartIrc4net.KickEventArgs args)
    {
        Joined = false;
        Kicked = true;
    }

    public void OnIrcQueryMessage(object sender, IrcEventArgs args)
    {
        Messages.Add(args);
    }

    public void OnIrcChannelMessage(object sender, IrcEventArgs args)
    {
        Messages.Add(args);
    }

    /// <summary>
    /// Every raw line is stored. Only join, kick and part lines get their text swapped for the
    /// readable form first.
    /// </summary>
    public void OnIrcRawMessage(object sender, IrcEventArgs args)
    {
        if(args.Data.Type == ReceiveType.Join)
        {
            args = GetJoinArgs(args);
        }
        else if(args.Data.Type == ReceiveType.Kick)
        {
            args = GetKickArgs(args);
        }
        else if(args.Data.Type == ReceiveType.Part)
        {
            args = GetPartArgs(args);
        }

        Messages.Add(args);
    }

    /// <summary>
    /// Private conversations go out as private messages to the name held in ChannelName, and
    /// channels go out as channel messages.
    /// </summary>
    public void SendIRCMessage(string message)
    {
        if(PrivateMessage)
            IRCManager.SendPrivateMessage(ChannelName, message);
        else
            IRCManager.SendIRCMessage(ChannelName, message);
    }

    void Awake()
    {
        Messages = new List<IrcEventArgs>();
    }
    
    /// <summary>
    /// At most one client lookup every InfoUpdateInterval seconds. Without a ChannelName, the timer
    /// still resets but ChannelInfo keeps its old value.
    /// </summary>
    void UpdateInfo()
    {
        if (Time.time - LastInfoUpdate > InfoUpdateInterval)
        {
            LastInfoUpdate = Time.time;

            if (HasChannel)
            {
                ChannelInfo = IRCManager.Client.GetChannel(ChannelName);
            }
        }
    }

    void Update()
    {
        UpdateInfo();
    }

    void Start()
    {
        // Starting at -1 makes the first check pass at time 0, because 0 - (-1) = 1 > 0.5. The
        // first poll then happens on the first frame instead of after half a second.
        LastInfoUpdate = -1;
    }
}
