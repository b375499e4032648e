/*
 * Keeps one tab object per channel name, in a dictionary for lookup and in a list that holds the
 * order the tabs were opened in. Joins and private messages create tabs, and the first tab becomes
 * current when none is. Switching unselects the old tab, selects the new one and raises
 * TabSwitchEvent with the new channel's object. Closing a tab moves to a neighbour and leaves the
 * channel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Meebey.SmartIrc4net;

[System.Serializable]
public class TabSwitchEvent : UnityEvent<GameObject> { }

public class IRCTabSwitcher : MonoBehaviour, IIRCChannelContainer
{
    public GameObject TabPrefab;

    public IRCChannelListController IRCChannelListController;

    /// <summary>
    /// Holds the tab order that CloseTab uses to pick the next tab.
    /// </summary>
    public List<string> ChannelNames;
    public Dictionary<string, GameObject> ChannelTabs;

    public TabSwitchEvent TabSwitchEvent;

    public string ChannelName { get; set; }
    public GameObject ChannelObject { get { return HasChannel ? IRCChannelListController.GetChannelObject(ChannelName) : null; } }
    public IRCChannelController Channel { get { return HasChannel ? IRCChannelListController.GetChannel(ChannelName) : null; } }

    public bool HasChannel { get { return ChannelName != null && ChannelName.Length > 0; } }

    public GameObject CurrentTabObject { get { return HasChannel && ChannelTabs.ContainsKey(ChannelName) ? ChannelTabs[ChannelName] : null; } }
    public IRCChannelTab CurrentTab
    {
        get
        {
            GameObject gameObject = CurrentTabObject;

            return gameObject != null ? gameObject.GetComponent<IRCChannelTab>() : null;
        }
    }

    public IRCManager IRCManager { get { return IRCChannelListController.IRCManager; } }

    GameObject CreateChannelTab(string channel)
    {
        // After reparenting, the scale is reset to 1, because SetParent keeps the world scale and
        // would otherwise change the local scale.
        GameObject channelTab = Instantiate(TabPrefab);
        RectTransform transform = (RectTransform)channelTab.transform;

        transform.SetParent(gameObject.transform);
        transform.transform.localScale = new Vector3(1, 1, 1);

        IRCChannelTab tabController = channelTab.GetComponent<IRCChannelTab>();
        tabController.ChannelName = channel;
        tabController.IRCTabSwitcher = this;

        ChannelTabs[channel] = channelTab;
        ChannelNames.Add(channel);

        return channelTab;
    }

    GameObject GetOrCreateChannelTab(string channel)
    {
        // A second join or message for the same name reuses the existing tab.
        if(!ChannelTabs.ContainsKey(channel))
        {
            CreateChannelTab(channel);
        }

        return ChannelTabs[channel];
    }

    GameObject GetChannelTab(string channel)
    {
        return ChannelTabs[channel];
    }

    void DoSwitchTab(string channel)
    {
        // Switching to the current channel does nothing, so the event does not fire again.
        if(ChannelName != channel)
        {
            // CurrentTab is read before ChannelName changes, so this unselects the old tab. The
            // later read selects the new one.
            if (CurrentTab != null)
            {
                CurrentTab.Unselect();
            }

            ChannelName = channel;

            GameObject channelObject = null;
            if(channel != null)
            {
                channelObject = IRCChannelListController.GetChannelObject(channel);
            }

            if (CurrentTab != null)
            {
                CurrentTab.Select();
            }

            // Passes null when switching to no channel.
            TabSwitchEvent.Invoke(channelObject);
        }
    }
    
    public void SwitchTab(string channel)
    {
        DoSwitchTab(channel);
    }

    public void CloseTab(string channel)
    {
        if (!ChannelTabs.ContainsKey(channel))
        {
            return;
        }

        int index = ChannelNames.IndexOf(channel);
        ChannelNames.RemoveAt(index);
        ChannelTabs.Remove(channel);

        // For names [a, b, c] with b current, closing b switches to c at the same index. Closing c
        // switches to the new last entry, b. Closing the only tab switches to null.
        if (ChannelName == channel)
        {
            if (ChannelNames.Count > index)
            {
                DoSwitchTab(ChannelNames[index]);
            }
            else if (ChannelNames.Count > 0)
            {
                DoSwitchTab(ChannelNames[ChannelNames.Count - 1]);
            }
            else
            {
                DoSwitchTab(null);
            }
        }

        // The channel is left even when the closed tab was not the current one.
        IRCManager.LeaveChannel(channel);
    }

    public void OpenTab(string channel)
    {
        IRCManager.JoinChannel(channel);

        // With no current channel, nothing switches here; OnIrcJoin makes the joined tab current
        // once the join arrives.
        if(HasChannel)
        {
            DoSwitchTab(channel);
        }
    }

    void OnIrcJoin(object sender, Meebey.SmartIrc4net.JoinEventArgs args)
    {
        GetOrCreateChannelTab(args.Channel);

        if(Channel == null)
        {
            DoSwitchTab(args.Channel);
        }
    }

    void OnIrcQueryMessage(object sender, IrcEventArgs args)
    {
        // A private message has no channel, so the sender's nick names the tab.
        string channel = args.Data.Channel ?? args.Data.Nick;

        GetOrCreateChannelTab(channel);

        if (Channel == null)
        {
            DoSwitchTab(channel);
        }
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the handlers from being added twice
    /// when the object is re-enabled.
    /// </summary>
    void OnEnable()
    {
        IRCManager.JoinAction += OnIrcJoin;
        IRCManager.QueryMessageAction += OnIrcQueryMessage;
    }

    void OnDisable()
    {
        IRCManager.JoinAction -= OnIrcJoin;
        IRCManager.QueryMessageAction -= OnIrcQueryMessage;
    }

    void Awake()
    {
        // Awake runs before OnEnable, so the dictionary exists before any join event can come in.
        ChannelTabs = new Dictionary<string, GameObject>();
    }
}
