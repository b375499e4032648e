/*
 * A clickable tab for one channel name that finds its channel controller through the tab switcher
 * that owns it and asks that switcher to make it current.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Meebey.SmartIrc4net;

public class IRCChannelTab : SelectableControl, IIRCChannelContainer
{
    public string Title;

    public IRCTabSwitcher IRCTabSwitcher;

    public IRCChannelListController IRCChannelListController { get { return IRCTabSwitcher.IRCChannelListController; } }

    public bool HasChannel { get { return ChannelName != null && ChannelName.Length > 0; } }
    public string ChannelName{ get; set; }

    /// <summary>
    /// Looked up by name on every access, so it gives null once the list controller no longer knows
    /// the name.
    /// </summary>
    public IRCChannelController Channel { get { return HasChannel ? IRCChannelListController.GetChannel(ChannelName) : null; } }

    public void Switch()
    {
        IRCTabSwitcher.SwitchTab(ChannelName);
    }
}
