// Stand-in for SmartIrc4net: the synced channel and its users (Channel, ChannelUser), the local user
// record (IrcUser) and the RFC 2812 command lines (Rfc2812).
using System;
using System.Collections.Generic;

namespace Meebey.SmartIrc4net
{
    /// <summary>
    /// Keeps only the name, topic and users; SmartIrc4net's Channel also tracks ops, voices, bans,
    /// mode, key and user limit.
    /// </summary>
    public class Channel
    {
        internal Channel(string name)
        {
            Name = name;
            Users = new Dictionary<string, ChannelUser>(StringComparer.OrdinalIgnoreCase);
        }

        public string Name { get; private set; }
        public string Topic { get; internal set; }
        // Replaced, never changed in place, by the listen thread, so a reader on another thread can
        // walk the one it holds.
        public Dictionary<string, ChannelUser> Users { get; internal set; }
    }

    public class ChannelUser
    {
        internal ChannelUser(string nick, bool isOp)
        {
            Nick = nick;
            IsOp = isOp;
        }

        public string Nick { get; internal set; }
        public bool IsOp { get; internal set; }
    }

    public class IrcUser
    {
        /// <summary>
        /// The client argument is ignored here; SmartIrc4net's IrcUser keeps it.
        /// </summary>
        public IrcUser(string nickname, IrcClient ircclient)
        {
            Nick = nickname;
        }

        public string Nick { get; set; }
        public string Ident { get; set; }
        public string Host { get; set; }
        public string Realname { get; set; }
        public string Server { get; set; }
    }

    public static class Rfc2812
    {
        public static string Pass(string password) { return "PASS " + password; }
        public static string Nick(string nickname) { return "NICK " + nickname; }
        public static string User(string username, int usermode, string realname) { return "USER " + username + " " + usermode + " * :" + realname; }
        public static string Join(string channel) { return "JOIN " + channel; }
        public static string Part(string channel) { return "PART " + channel; }
        public static string Kick(string channel, string nickname, string comment) { return "KICK " + channel + " " + nickname + " :" + comment; }
        public static string Privmsg(string destination, string message) { return "PRIVMSG " + destination + " :" + message; }
        public static string Notice(string destination, string message) { return "NOTICE " + destination + " :" + message; }
        public static string Pong(string data) { return "PONG :" + data; }
        public static string Quit() { return "QUIT"; }
    }
}
