// Stand-in for SmartIrc4net: the event argument classes and handler delegates of IrcClient's events.
using System;

namespace Meebey.SmartIrc4net
{
    public delegate void IrcEventHandler(object sender, IrcEventArgs e);
    public delegate void ActionEventHandler(object sender, ActionEventArgs e);
    public delegate void AutoConnectErrorEventHandler(object sender, AutoConnectErrorEventArgs e);
    public delegate void AwayEventHandler(object sender, AwayEventArgs e);
    public delegate void BanEventHandler(object sender, BanEventArgs e);
    public delegate void BounceEventHandler(object sender, BounceEventArgs e);
    public delegate void ChannelAdminEventHandler(object sender, ChannelAdminEventArgs e);
    public delegate void CtcpEventHandler(object sender, CtcpEventArgs e);
    public delegate void DeChannelAdminEventHandler(object sender, DeChannelAdminEventArgs e);
    public delegate void DehalfopEventHandler(object sender, DehalfopEventArgs e);
    public delegate void DeopEventHandler(object sender, DeopEventArgs e);
    public delegate void DeownerEventHandler(object sender, DeownerEventArgs e);
    public delegate void DevoiceEventHandler(object sender, DevoiceEventArgs e);
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
    public delegate void HalfopEventHandler(object sender, HalfopEventArgs e);
    public delegate void InviteEventHandler(object sender, InviteEventArgs e);
    public delegate void JoinEventHandler(object sender, JoinEventArgs e);
    public delegate void KickEventHandler(object sender, KickEventArgs e);
    public delegate void ListEventHandler(object sender, ListEventArgs e);
    public delegate void MotdEventHandler(object sender, MotdEventArgs e);
    public delegate void NamesEventHandler(object sender, NamesEventArgs e);
    public delegate void NickChangeEventHandler(object sender, NickChangeEventArgs e);
    public delegate void OpEventHandler(object sender, OpEventArgs e);
    public delegate void OwnerEventHandler(object sender, OwnerEventArgs e);
    public delegate void PartEventHandler(object sender, PartEventArgs e);
    public delegate void PingEventHandler(object sender, PingEventArgs e);
    public delegate void PongEventHandler(object sender, PongEventArgs e);
    public delegate void QuitEventHandler(object sender, QuitEventArgs e);
    public delegate void ReadLineEventHandler(object sender, ReadLineEventArgs e);
    public delegate void TopicEventHandler(object sender, TopicEventArgs e);
    public delegate void TopicChangeEventHandler(object sender, TopicChangeEventArgs e);
    public delegate void UnbanEventHandler(object sender, UnbanEventArgs e);
    public delegate void VoiceEventHandler(object sender, VoiceEventArgs e);
    public delegate void WhoEventHandler(object sender, WhoEventArgs e);
    public delegate void WriteLineEventHandler(object sender, WriteLineEventArgs e);

    // Every argument class carries the line it came from; the channel-scoped ones also name their channel.
    public class ChannelEventArgs : IrcEventArgs
    {
        internal ChannelEventArgs(IrcMessageData data, string channel) : base(data) { Channel = channel; }
        public string Channel { get; private set; }
    }
    /// <summary>
    /// Here the join, part and kick arguments carry only the channel and the line; SmartIrc4net's
    /// also name who joined, parted or was kicked, and for a kick who kicked and why, which in this
    /// stub must be read from the line's data.
    /// </summary>
    public class JoinEventArgs : ChannelEventArgs { internal JoinEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class PartEventArgs : ChannelEventArgs { internal PartEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class KickEventArgs : ChannelEventArgs { internal KickEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    /// <summary>
    /// SmartIrc4net's names and topic arguments also hand over the parsed user list and the topic
    /// text; this stub's carry only the channel and the line.
    /// </summary>
    public class NamesEventArgs : ChannelEventArgs { internal NamesEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class TopicEventArgs : ChannelEventArgs { internal TopicEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class TopicChangeEventArgs : ChannelEventArgs { internal TopicChangeEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class InviteEventArgs : ChannelEventArgs { internal InviteEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class ChannelModeChangeEventArgs : ChannelEventArgs { internal ChannelModeChangeEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class OpEventArgs : ChannelEventArgs { internal OpEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class DeopEventArgs : ChannelEventArgs { internal DeopEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class VoiceEventArgs : ChannelEventArgs { internal VoiceEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class DevoiceEventArgs : ChannelEventArgs { internal DevoiceEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class HalfopEventArgs : ChannelEventArgs { internal HalfopEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class DehalfopEventArgs : ChannelEventArgs { internal DehalfopEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class OwnerEventArgs : ChannelEventArgs { internal OwnerEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class DeownerEventArgs : ChannelEventArgs { internal DeownerEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class ChannelAdminEventArgs : ChannelEventArgs { internal ChannelAdminEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class DeChannelAdminEventArgs : ChannelEventArgs { internal DeChannelAdminEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class BanEventArgs : ChannelEventArgs { internal BanEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    public class UnbanEventArgs : ChannelEventArgs { internal UnbanEventArgs(IrcMessageData d, string c) : base(d, c) { } }
    /// <summary>
    /// SmartIrc4net's CTCP arguments split out the CTCP command and its parameter; here both stay
    /// together in the message text.
    /// </summary>
    public class CtcpEventArgs : IrcEventArgs { internal CtcpEventArgs(IrcMessageData d) : base(d) { } }
    public class ActionEventArgs : CtcpEventArgs { internal ActionEventArgs(IrcMessageData d) : base(d) { } }
    public class AwayEventArgs : IrcEventArgs { internal AwayEventArgs(IrcMessageData d) : base(d) { } }
    public class BounceEventArgs : IrcEventArgs { internal BounceEventArgs(IrcMessageData d) : base(d) { } }
    public class ErrorEventArgs : IrcEventArgs { internal ErrorEventArgs(IrcMessageData d) : base(d) { } }
    public class ListEventArgs : IrcEventArgs { internal ListEventArgs(IrcMessageData d) : base(d) { } }
    public class MotdEventArgs : IrcEventArgs { internal MotdEventArgs(IrcMessageData d) : base(d) { } }
    /// <summary>
    /// SmartIrc4net's nick change, quit, ping and error arguments add the old and new nick, the
    /// quit message, the ping data and the error text; in this stub those are found only in the
    /// line's data.
    /// </summary>
    public class NickChangeEventArgs : IrcEventArgs { internal NickChangeEventArgs(IrcMessageData d) : base(d) { } }
    public class PingEventArgs : IrcEventArgs { internal PingEventArgs(IrcMessageData d) : base(d) { } }
    public class PongEventArgs : IrcEventArgs { internal PongEventArgs(IrcMessageData d) : base(d) { } }
    public class QuitEventArgs : IrcEventArgs { internal QuitEventArgs(IrcMessageData d) : base(d) { } }
    public class WhoEventArgs : IrcEventArgs { internal WhoEventArgs(IrcMessageData d) : base(d) { } }

    // The client raises no automatic reconnect, so this one is never raised.
    public class AutoConnectErrorEventArgs : EventArgs { }

    public class ReadLineEventArgs : EventArgs
    {
        internal ReadLineEventArgs(string line) { Line = line; }
        public string Line { get; private set; }
    }

    public class WriteLineEventArgs : EventArgs
    {
        internal WriteLineEventArgs(string line) { Line = line; }
        public string Line { get; private set; }
    }
}
