// Stand-in for SmartIrc4net: IrcClient, a small IRC client over TCP (RFC 1459/2812). Connect opens the
// link, Login registers, Listen reads and parses the server's lines on the calling thread and raises
// the events (answering PING itself and, with ActiveChannelSyncing, tracking the channels joined and
// their users); the Rfc* and SendMessage calls write lines, at most one every SendDelay milliseconds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Meebey.SmartIrc4net
{
    public class IrcClient
    {
        TcpClient _Tcp;
        NetworkStream _Stream;
        StreamReader _Reader;
        volatile bool _Connected;
        string _ConnectError = "Connect was not called";
        readonly object _WriteLock = new object();
        DateTime _LastWrite = DateTime.MinValue;
        readonly object _SyncLock = new object();
        readonly Dictionary<string, Channel> _Channels = new Dictionary<string, Channel>(StringComparer.OrdinalIgnoreCase);
        readonly ChannelModeMap _ModeMap = new ChannelModeMap();

        public Encoding Encoding { get; set; } = Encoding.UTF8;
        public int SendDelay { get; set; } = 200;
        public bool ActiveChannelSyncing { get; set; }
        public bool IsConnected { get { return _Connected; } }
        string Nickname { get; set; }

        public event AutoConnectErrorEventHandler OnAutoConnectError;
        public event AwayEventHandler OnAway;
        public event BanEventHandler OnBan;
        public event BanEventHandler OnBanException;
        public event BounceEventHandler OnBounce;
        public event ActionEventHandler OnChannelAction;
        public event IrcEventHandler OnChannelActiveSynced;
        public event ChannelAdminEventHandler OnChannelAdmin;
        public event IrcEventHandler OnChannelMessage;
        public event EventHandler<ChannelModeChangeEventArgs> OnChannelModeChange;
        public event IrcEventHandler OnChannelNotice;
        /// <summary>
        /// Declared but never raised in this stub; SmartIrc4net raises it once a channel tracked by
        /// passive syncing has been synced.
        /// </summary>
        public event IrcEventHandler OnChannelPassiveSynced;
        public event EventHandler OnConnected;
        public event EventHandler OnConnecting;
        public event EventHandler OnConnectionError;
        public event CtcpEventHandler OnCtcpReply;
        public event CtcpEventHandler OnCtcpRequest;
        public event DeChannelAdminEventHandler OnDeChannelAdmin;
        public event DehalfopEventHandler OnDehalfop;
        public event DeopEventHandler OnDeop;
        public event DeownerEventHandler OnDeowner;
        public event DevoiceEventHandler OnDevoice;
        public event EventHandler OnDisconnected;
        public event EventHandler OnDisconnecting;
        public event ErrorEventHandler OnError;
        public event IrcEventHandler OnErrorMessage;
        public event HalfopEventHandler OnHalfop;
        public event InviteEventHandler OnInvite;
        public event BanEventHandler OnInviteException;
        public event JoinEventHandler OnJoin;
        public event KickEventHandler OnKick;
        public event ListEventHandler OnList;
        public event IrcEventHandler OnModeChange;
        public event MotdEventHandler OnMotd;
        public event NamesEventHandler OnNames;
        public event NickChangeEventHandler OnNickChange;
        public event IrcEventHandler OnNowAway;
        public event OpEventHandler OnOp;
        public event OwnerEventHandler OnOwner;
        public event PartEventHandler OnPart;
        public event PingEventHandler OnPing;
        public event PongEventHandler OnPong;
        public event ActionEventHandler OnQueryAction;
        public event IrcEventHandler OnQueryMessage;
        public event IrcEventHandler OnQueryNotice;
        public event QuitEventHandler OnQuit;
        public event IrcEventHandler OnRawMessage;
        public event ReadLineEventHandler OnReadLine;
        public event EventHandler OnRegistered;
        public event TopicEventHandler OnTopic;
        public event TopicChangeEventHandler OnTopicChange;
        public event IrcEventHandler OnUnAway;
        public event UnbanEventHandler OnUnban;
        public event UnbanEventHandler OnUnBanException;
        public event UnbanEventHandler OnUnInviteException;
        public event IrcEventHandler OnUserModeChange;
        public event VoiceEventHandler OnVoice;
        public event WhoEventHandler OnWho;
        public event WriteLineEventHandler OnWriteLine;

        /// <summary>
        /// Tries each address in turn. A failure raises OnConnectionError and leaves the client
        /// unconnected (Listen then reports why); it does not throw.
        /// </summary>
        public void Connect(string[] addresslist, int port)
        {
            if (_Connected) throw new AlreadyConnectedException("Already connected");
            OnConnecting?.Invoke(this, EventArgs.Empty);
            _ConnectError = "no server address given";
            foreach (string address in addresslist)
            {
                TcpClient tcp = new TcpClient();
                try
                {
                    tcp.Connect(address, port);
                }
                catch (SocketException e)
                {
                    tcp.Dispose();
                    _ConnectError = "could not connect to " + address + ":" + port + ": " + e.Message;
                    continue;
                }
                _Tcp = tcp;
                _Stream = tcp.GetStream();
                _Reader = new StreamReader(_Stream, Encoding, false);
                _Connected = true;
                OnConnected?.Invoke(this, EventArgs.Empty);
                return;
            }
            // SmartIrc4net's Connect throws CouldNotConnectException when no address answers,
            // whereas this stub only raises OnConnectionError.
            OnConnectionError?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Reads and handles lines until the server closes the link or Disconnect is called.</summary>
        public void Listen()
        {
            if (!_Connected) throw new NotConnectedException("Not connected: " + _ConnectError);
            string line;
            while ((line = ReadLine()) != null)
            {
                if (line.Length == 0) continue;
                OnReadLine?.Invoke(this, new ReadLineEventArgs(line));
                IrcMessageData data = MessageParser(line);
                OnRawMessage?.Invoke(this, new IrcEventArgs(data));
                Handle(data);
            }
        }

        string ReadLine()
        {
            try { return _Reader.ReadLine(); }
            catch (IOException) { return null; }
            catch (ObjectDisposedException) { return null; }
        }

        /// <summary>Closes the link; does nothing when not connected.</summary>
        public void Disconnect()
        {
            // SmartIrc4net's Disconnect throws NotConnectedException in this case.
            if (!_Connected) return;
            OnDisconnecting?.Invoke(this, EventArgs.Empty);
            _Connected = false;
            lock (_WriteLock) { _Tcp.Close(); }
            lock (_SyncLock) { _Channels.Clear(); }
            OnDisconnected?.Invoke(this, EventArgs.Empty);
        }

        void WriteLine(string data)
        {
            lock (_WriteLock)
            {
                if (!_Connected) throw new NotConnectedException("Not connected, cannot send: " + data);
                // SmartIrc4net queues outgoing lines and spaces them by SendDelay from a write
                // thread of its own; this stub instead sleeps under the write lock on the calling
                // thread, so each caller, Listen's PING answer included, can block for up to
                // SendDelay milliseconds, and lines from several threads wait in turn for the
                // lock.
                double wait = SendDelay - (DateTime.UtcNow - _LastWrite).TotalMilliseconds;
                if (wait > 0) Thread.Sleep((int)wait);
                byte[] bytes = Encoding.GetBytes(data + "\r\n");
                try { _Stream.Write(bytes, 0, bytes.Length); }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    throw new ConnectionException("Could not send: " + e.Message, e);
                }
                _LastWrite = DateTime.UtcNow;
            }
            OnWriteLine?.Invoke(this, new WriteLineEventArgs(data));
        }

        public void Login(string nick, string realname, int usermode, string username, string password)
        {
            Nickname = nick;
            if (!string.IsNullOrEmpty(password)) WriteLine(Rfc2812.Pass(password));
            WriteLine(Rfc2812.Nick(nick));
            WriteLine(Rfc2812.User(username, usermode, realname));
        }

        public void RfcJoin(string channel) { WriteLine(Rfc2812.Join(channel)); }
        public void RfcPart(string channel) { WriteLine(Rfc2812.Part(channel)); }
        public void RfcKick(string channel, string nickname, string comment) { WriteLine(Rfc2812.Kick(channel, nickname, comment)); }
        public void RfcPrivmsg(string destination, string message) { WriteLine(Rfc2812.Privmsg(destination, message)); }

        /// <summary>Quitting a link that is already gone has nothing left to do.</summary>
        public void RfcQuit()
        {
            try { if (_Connected) WriteLine(Rfc2812.Quit()); }
            catch (ConnectionException) { }
        }

        public void SendMessage(SendType type, string destination, string message)
        {
            switch (type)
            {
                case SendType.Action: WriteLine(Rfc2812.Privmsg(destination, "\x01" + "ACTION " + message + "\x01")); break;
                case SendType.Notice: WriteLine(Rfc2812.Notice(destination, message)); break;
                default: WriteLine(Rfc2812.Privmsg(destination, message)); break;
            }
        }

        /// <summary>The synced state of a joined channel, or null (also without ActiveChannelSyncing).</summary>
        public Channel GetChannel(string channelname)
        {
            lock (_SyncLock)
            {
                Channel channel;
                return _Channels.TryGetValue(channelname, out channel) ? channel : null;
            }
        }

        static bool IsChannel(string name)
        {
            return !string.IsNullOrEmpty(name) && "#&+!".IndexOf(name[0]) >= 0;
        }

        /// <summary>
        /// Splits "[@tags] [:prefix] COMMAND params [:trailing]". Message is the trailing part (for
        /// CTCP the text inside the \x01 marks, for ACTION without the word); Channel the channel the
        /// line concerns, null for one sent to us alone.
        /// </summary>
        public IrcMessageData MessageParser(string rawline)
        {
            string line = rawline;
            Dictionary<string, string> tags = null;
            if (line.StartsWith("@"))
            {
                tags = new Dictionary<string, string>();
                int end = line.IndexOf(' ');
                foreach (string tag in line.Substring(1, end - 1).Split(';'))
                {
                    int eq = tag.IndexOf('=');
                    tags[eq < 0 ? tag : tag.Substring(0, eq)] = eq < 0 ? "" : tag.Substring(eq + 1);
                }
                line = line.Substring(end + 1);
            }

            string from = null, nick = null, ident = null, host = null;
            if (line.StartsWith(":"))
            {
                int end = line.IndexOf(' ');
                from = line.Substring(1, end - 1);
                line = line.Substring(end + 1);
                int bang = from.IndexOf('!'), at = from.IndexOf('@');
                if (bang < 0 && at < 0 && from.Contains('.'))
                {
                    host = from;    // a server
                }
                else
                {
                    nick = from.Split('!', '@')[0];
                    if (bang > 0) ident = from.Substring(bang + 1, (at > bang ? at : from.Length) - bang - 1);
                    if (at > 0) host = from.Substring(at + 1);
                }
            }

            string message = null;
            int colon = line.StartsWith(":") ? 0 : line.IndexOf(" :");
            if (colon >= 0)
            {
                message = line.Substring(colon + (colon == 0 ? 1 : 2));
                line = line.Substring(0, colon);
            }
            List<string> p = new List<string>(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            string command = p.Count > 0 ? p[0].ToUpperInvariant() : "";
            int middle = p.Count;
            if (message != null) p.Add(message);
            string first = p.Count > 1 ? p[1] : null;

            string channel = null;
            ReplyCode reply = ReplyCode.Null;
            ReceiveType type = ReceiveType.Unknown;
            int num;
            if (command.Length == 3 && int.TryParse(command, out num))
            {
                reply = (ReplyCode)num;
                for (int i = 2; i < middle && channel == null; i++)
                    if (IsChannel(p[i])) channel = p[i];
                if (num <= 5) type = ReceiveType.Login;
                else if (num == 322) type = ReceiveType.List;
                else if (num >= 331 && num <= 333) type = ReceiveType.Topic;
                else if (num == 352) type = ReceiveType.Who;
                else if (num == 353 || num == 366) type = ReceiveType.Name;
                else if (num == 372 || num == 375 || num == 376) type = ReceiveType.Motd;
                else if (num >= 400) type = ReceiveType.ErrorMessage;
                else type = ReceiveType.Info;
            }
            else
            {
                switch (command)
                {
                    case "PRIVMSG":
                    case "NOTICE":
                        bool notice = command == "NOTICE";
                        channel = IsChannel(first) ? first : null;
                        type = notice ? (channel != null ? ReceiveType.ChannelNotice : ReceiveType.QueryNotice)
                                      : (channel != null ? ReceiveType.ChannelMessage : ReceiveType.QueryMessage);
                        if (message != null && message.Length > 1 && message[0] == '\x01')
                        {
                            message = message.Substring(1).TrimEnd('\x01');
                            if (!notice && message.StartsWith("ACTION "))
                            {
                                message = message.Substring(7);
                                type = channel != null ? ReceiveType.ChannelAction : ReceiveType.QueryAction;
                            }
                            else
                                type = notice ? ReceiveType.CtcpReply : ReceiveType.CtcpRequest;
                        }
                        break;
                    case "JOIN": channel = first; type = ReceiveType.Join; break;
                    case "PART": channel = first; type = ReceiveType.Part; break;
                    case "KICK": channel = first; type = ReceiveType.Kick; break;
                    case "TOPIC": channel = first; type = ReceiveType.TopicChange; break;
                    case "INVITE": channel = p.Count > 2 ? p[2] : null; type = ReceiveType.Invite; break;
                    case "QUIT": type = ReceiveType.Quit; break;
                    case "NICK": type = ReceiveType.NickChange; break;
                    case "MODE":
                        channel = IsChannel(first) ? first : null;
                        type = channel != null ? ReceiveType.ChannelModeChange : ReceiveType.UserModeChange;
                        break;
                    case "ERROR": type = ReceiveType.Error; break;
                }
            }
            return new IrcMessageData(this, from, nick, ident, host, channel, message, rawline, type, reply, tags);
        }

        bool IsMe(string nick)
        {
            return nick != null && string.Equals(nick, Nickname, StringComparison.OrdinalIgnoreCase);
        }

        // Channel state changes copy the user table, so readers on other threads keep a stable one.
        void ChangeUsers(string channelname, Action<Dictionary<string, ChannelUser>> change)
        {
            if (!ActiveChannelSyncing) return;
            lock (_SyncLock)
            {
                foreach (Channel channel in _Channels.Values)
                {
                    if (channelname != null && !string.Equals(channel.Name, channelname, StringComparison.OrdinalIgnoreCase)) continue;
                    var users = new Dictionary<string, ChannelUser>(channel.Users, StringComparer.OrdinalIgnoreCase);
                    change(users);
                    channel.Users = users;
                }
            }
        }

        void SetChannel(string channelname, bool joined)
        {
            if (!ActiveChannelSyncing) return;
            lock (_SyncLock)
            {
                if (joined) _Channels[channelname] = new Channel(channelname);
                else _Channels.Remove(channelname);
            }
        }

        void Handle(IrcMessageData d)
        {
            string[] p = d.RawMessageArray;     // [0] prefix (on every line a server relays), [1] command, [2] first parameter
            string ch = d.Channel;
            switch (d.Type)
            {
                case ReceiveType.ChannelMessage: OnChannelMessage?.Invoke(this, new IrcEventArgs(d)); return;
                case ReceiveType.ChannelAction: OnChannelAction?.Invoke(this, new ActionEventArgs(d)); return;
                case ReceiveType.ChannelNotice: OnChannelNotice?.Invoke(this, new IrcEventArgs(d)); return;
                case ReceiveType.QueryMessage: OnQueryMessage?.Invoke(this, new IrcEventArgs(d)); return;
                case ReceiveType.QueryAction: OnQueryAction?.Invoke(this, new ActionEventArgs(d)); return;
                case ReceiveType.QueryNotice: OnQueryNotice?.Invoke(this, new IrcEventArgs(d)); return;
                case ReceiveType.CtcpRequest: OnCtcpRequest?.Invoke(this, new CtcpEventArgs(d)); return;
                case ReceiveType.CtcpReply: OnCtcpReply?.Invoke(this, new CtcpEventArgs(d)); return;
                case ReceiveType.Join:
                    if (IsMe(d.Nick)) SetChannel(ch, true);
                    ChangeUsers(ch, u => u[d.Nick] = new ChannelUser(d.Nick, false));
                    OnJoin?.Invoke(this, new JoinEventArgs(d, ch));
                    return;
                case ReceiveType.Part:
                    if (IsMe(d.Nick)) SetChannel(ch, false);
                    ChangeUsers(ch, u => u.Remove(d.Nick));
                    OnPart?.Invoke(this, new PartEventArgs(d, ch));
                    return;
                case ReceiveType.Kick:
                    if (IsMe(p[3])) SetChannel(ch, false);
                    ChangeUsers(ch, u => u.Remove(p[3]));
                    OnKick?.Invoke(this, new KickEventArgs(d, ch));
                    return;
                case ReceiveType.Quit:
                    ChangeUsers(null, u => u.Remove(d.Nick));
                    OnQuit?.Invoke(this, new QuitEventArgs(d));
                    return;
                case ReceiveType.NickChange:
                    string newNick = d.Message ?? p[2];
                    ChangeUsers(null, u => {
                        ChannelUser user;
                        if (u.TryGetValue(d.Nick, out user)) { u.Remove(d.Nick); u[newNick] = new ChannelUser(newNick, user.IsOp); }
                    });
                    if (IsMe(d.Nick)) Nickname = newNick;
                    OnNickChange?.Invoke(this, new NickChangeEventArgs(d));
                    return;
                case ReceiveType.TopicChange:
                    Channel topicChannel = GetChannel(ch);
                    if (topicChannel != null) topicChannel.Topic = d.Message;
                    OnTopicChange?.Invoke(this, new TopicChangeEventArgs(d, ch));
                    return;
                case ReceiveType.Invite: OnInvite?.Invoke(this, new InviteEventArgs(d, ch)); return;
                case ReceiveType.ChannelModeChange:
                    HandleChannelMode(d, ch);
                    OnModeChange?.Invoke(this, new IrcEventArgs(d));
                    return;
                case ReceiveType.UserModeChange:
                    OnUserModeChange?.Invoke(this, new IrcEventArgs(d));
                    OnModeChange?.Invoke(this, new IrcEventArgs(d));
                    return;
                case ReceiveType.Error: OnError?.Invoke(this, new ErrorEventArgs(d)); return;
                case ReceiveType.ErrorMessage: OnErrorMessage?.Invoke(this, new IrcEventArgs(d)); return;
            }

            switch (p[0].StartsWith(":") ? p[1] : p[0])
            {
                case "PING":
                    WriteLine(Rfc2812.Pong(d.Message ?? p[p.Length - 1]));
                    OnPing?.Invoke(this, new PingEventArgs(d));
                    return;
                case "PONG": OnPong?.Invoke(this, new PongEventArgs(d)); return;
            }

            switch (d.ReplyCode)
            {
                case ReplyCode.Welcome:
                    Nickname = p[2];
                    OnRegistered?.Invoke(this, EventArgs.Empty);
                    break;
                case ReplyCode.Bounce: OnBounce?.Invoke(this, new BounceEventArgs(d)); break;
                case ReplyCode.Away: OnAway?.Invoke(this, new AwayEventArgs(d)); break;
                case ReplyCode.UnAway: OnUnAway?.Invoke(this, new IrcEventArgs(d)); break;
                case ReplyCode.NowAway: OnNowAway?.Invoke(this, new IrcEventArgs(d)); break;
                case ReplyCode.ListItem: OnList?.Invoke(this, new ListEventArgs(d)); break;
                case ReplyCode.WhoReply: OnWho?.Invoke(this, new WhoEventArgs(d)); break;
                case ReplyCode.Motd: OnMotd?.Invoke(this, new MotdEventArgs(d)); break;
                case ReplyCode.NoTopic:
                case ReplyCode.Topic:
                    Channel topicChannel = GetChannel(ch);
                    if (topicChannel != null) topicChannel.Topic = d.ReplyCode == ReplyCode.Topic ? d.Message : null;
                    OnTopic?.Invoke(this, new TopicEventArgs(d, ch));
                    break;
                case ReplyCode.NamesReply:
                    // "@" marks an operator; other status marks ("+", "%", "~", "&") only prefix the nick.
                    ChangeUsers(ch, u => {
                        foreach (string name in (d.Message ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        {
                            string nick = name.TrimStart('@', '+', '%', '~', '&');
                            u[nick] = new ChannelUser(nick, name.Substring(0, name.Length - nick.Length).Contains('@'));
                        }
                    });
                    OnNames?.Invoke(this, new NamesEventArgs(d, ch));
                    break;
                case ReplyCode.EndOfNames:
                    // This stub counts a channel as actively synced at the end of its NAMES list;
                    // SmartIrc4net also waits for the replies to the MODE, WHO and ban list
                    // requests it sends on joining.
                    if (GetChannel(ch) != null) OnChannelActiveSynced?.Invoke(this, new IrcEventArgs(d));
                    break;
            }
        }

        void HandleChannelMode(IrcMessageData d, string ch)
        {
            string[] p = d.RawMessageArray;     // ":from MODE #channel +modes params..."
            string parameters = p.Length > 4 ? string.Join(" ", p, 4, p.Length - 4).TrimStart(':') : "";
            foreach (ChannelModeChangeInfo change in ChannelModeChangeInfo.Parse(_ModeMap, ch, p[3].TrimStart(':'), parameters))
            {
                bool set = change.Action == ChannelModeChangeAction.Set;
                string nick = change.Parameter;
                switch (change.Mode)
                {
                    case ChannelMode.Op:
                        ChangeUsers(ch, u => { if (u.ContainsKey(nick)) u[nick] = new ChannelUser(u[nick].Nick, set); });
                        if (set) OnOp?.Invoke(this, new OpEventArgs(d, ch)); else OnDeop?.Invoke(this, new DeopEventArgs(d, ch));
                        break;
                    case ChannelMode.Voice:
                        // Voice changes only raise events here; SmartIrc4net also records them on
                        // the channel's user (IsVoice), which this stub's ChannelUser does not
                        // have.
                        if (set) OnVoice?.Invoke(this, new VoiceEventArgs(d, ch)); else OnDevoice?.Invoke(this, new DevoiceEventArgs(d, ch));
                        break;
                    case ChannelMode.HalfOp:
                        if (set) OnHalfop?.Invoke(this, new HalfopEventArgs(d, ch)); else OnDehalfop?.Invoke(this, new DehalfopEventArgs(d, ch));
                        break;
                    case ChannelMode.Owner:
                        if (set) OnOwner?.Invoke(this, new OwnerEventArgs(d, ch)); else OnDeowner?.Invoke(this, new DeownerEventArgs(d, ch));
                        break;
                    case ChannelMode.Admin:
                        if (set) OnChannelAdmin?.Invoke(this, new ChannelAdminEventArgs(d, ch)); else OnDeChannelAdmin?.Invoke(this, new DeChannelAdminEventArgs(d, ch));
                        break;
                    // SmartIrc4net also adds or removes the mask in the channel's ban list; this
                    // stub's Channel keeps no bans, so only the events are raised.
                    case ChannelMode.Ban:
                        if (set) OnBan?.Invoke(this, new BanEventArgs(d, ch)); else OnUnban?.Invoke(this, new UnbanEventArgs(d, ch));
                        break;
                    case ChannelMode.BanException:
                        if (set) OnBanException?.Invoke(this, new BanEventArgs(d, ch)); else OnUnBanException?.Invoke(this, new UnbanEventArgs(d, ch));
                        break;
                    case ChannelMode.InviteException:
                        if (set) OnInviteException?.Invoke(this, new BanEventArgs(d, ch)); else OnUnInviteException?.Invoke(this, new UnbanEventArgs(d, ch));
                        break;
                }
            }
            OnChannelModeChange?.Invoke(this, new ChannelModeChangeEventArgs(d, ch));
        }
    }
}
