// Stand-in for SmartIrc4net: one parsed IRC line (IrcMessageData) and the enums that classify it.
using System.Collections.Generic;

namespace Meebey.SmartIrc4net
{
    public enum ReceiveType
    {
        /// <summary>
        /// Unlike SmartIrc4net's ReceiveType, this stub has no members for kinds such as WhoIs or
        /// BanList, so such lines get no kind of their own here.
        /// </summary>
        Info, Login, Motd, List, Join, Kick, Part, Invite, Quit, Who, Name, Topic, NickChange, TopicChange,
        UserModeChange, ChannelModeChange, ChannelMessage, ChannelAction, ChannelNotice, QueryMessage, QueryAction,
        QueryNotice, CtcpReply, CtcpRequest, Error, ErrorMessage, Unknown
    }

    // Numeric replies of RFC 1459/2812 the client acts on; any other numeric is kept as its number.
    public enum ReplyCode
    {
        Null = 0, Welcome = 1, Bounce = 10, Away = 301, UnAway = 305, NowAway = 306, ListItem = 322,
        NoTopic = 331, Topic = 332, WhoReply = 352, NamesReply = 353, EndOfNames = 366, Motd = 372,
        MotdStart = 375, EndOfMotd = 376
    }

    public enum SendType { Message, Action, Notice }

    public enum ChannelModeChangeAction { Set, Unset }

    public enum ChannelModeHasParameter { Always, OnlySet, Never }

    // Values are the mode letters, so a letter casts straight to its mode.
    public enum ChannelMode
    {
        Unknown = 0, Op = 'o', Owner = 'q', Admin = 'a', HalfOp = 'h', Voice = 'v', Ban = 'b', BanException = 'e',
        InviteException = 'I', Key = 'k', UserLimit = 'l', InviteOnly = 'i', Moderated = 'm',
        NoExternalMessages = 'n', Private = 'p', Secret = 's', TopicLock = 't', RegisteredOnly = 'r'
    }

    public class IrcMessageData
    {
        public IrcMessageData(IrcClient ircclient, string from, string nick, string ident, string host, string channel,
                              string message, string rawmessage, ReceiveType type, ReplyCode replycode,
                              Dictionary<string, string> tags)
        {
            Irc = ircclient;
            From = from;
            Nick = nick;
            Ident = ident;
            Host = host;
            Channel = channel;
            Message = message;
            RawMessage = rawmessage;
            // The line without its tags, split at spaces: [0] is the prefix, [1] the command.
            string line = rawmessage ?? "";
            if (line.StartsWith("@") && line.IndexOf(' ') > 0)
                line = line.Substring(line.IndexOf(' ') + 1);
            RawMessageArray = line.Split(' ');
            Type = type;
            ReplyCode = replycode;
            Tags = tags;
        }

        public IrcClient Irc { get; private set; }
        public string From { get; private set; }
        public string Nick { get; private set; }
        public string Ident { get; private set; }
        public string Host { get; private set; }
        public string Channel { get; private set; }
        public string Message { get; private set; }
        public string RawMessage { get; private set; }
        public string[] RawMessageArray { get; private set; }
        public ReceiveType Type { get; private set; }
        public ReplyCode ReplyCode { get; private set; }
        public Dictionary<string, string> Tags { get; private set; }
    }
}
