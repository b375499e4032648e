/*
 * End-to-end tests of the game's IRC chat components against a live IRC server, plus two tests
 * that need no server (line parsing and the title pattern). MakePanel assembles the chat panel
 * inactive and then wakes it. Until steps engine frames with short sleeps until a condition holds.
 * Other starts a SmartIrc4net client on a background listen thread to act as a second user. Each
 * test clears TestWorld before and after, and nicks and channels carry a per-run suffix.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Meebey.SmartIrc4net;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The IRC chat panel as a scene holds it, against the ngircd that .ci/ircd.sh starts
/// (IRC_SERVER, default "localhost"; IRC_PORT, default 16667).
/// </summary>
public class IrcTests
{
    static readonly string Server = Environment.GetEnvironmentVariable("IRC_SERVER") ?? "localhost";
    /// <summary>
    /// int.Parse throws a FormatException if IRC_PORT is set but is not an integer.
    /// </summary>
    static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("IRC_PORT") ?? "16667");
    /// <summary>
    /// A four-digit suffix shared by every nick and channel in this run, so separate runs on the
    /// same server use different names; for example, Next returning 42 gives "0042" and the nick
    /// "al0042".
    /// </summary>
    static readonly string Run = new System.Random().Next(10000).ToString("0000");

    /// <summary>
    /// References that the tests read or drive once MakePanel has wired the panel together.
    /// </summary>
    class Panel
    {
        public IRCManager Manager;
        public IRCChannelListController List;
        public IRCTabSwitcher Tabs;
        public Text Text, Title, Users;
        public InputField Input;
    }

    /// <summary>
    /// Points a channel-following component at the object whose current channel it tracks;
    /// MakePanel always passes the tab switcher's object.
    /// </summary>
    static T Add<T>(GameObject go, GameObject channelObject) where T : OnIRCChannelBase
    {
        var c = go.AddComponent<T>();
        c._ChannelObject = channelObject;
        return c;
    }

    /// <summary>
    /// Manager with auto-connect and the channel list on one object; the tab switcher; the current
    /// channel's text, title, user list and the message input (Enter sends), all following the switcher.
    /// </summary>
    static Panel MakePanel(string nick, int port, params string[] channels)
    {
        var p = new Panel();
        var root = new GameObject("IRC");
        // Inactive until the end of MakePanel, so the Unity components only wake, and
        // auto-connect, once every field below is set, as in an instantiated prefab.
        root.SetActive(false);
        p.Manager = root.AddComponent<IRCManager>();
        p.Manager.ServerList = new[] { Server };
        p.Manager.Port = port;
        p.Manager.Nick = nick;
        p.Manager.Realname = nick;
        root.AddComponent<IRCAutoConnect>().DefaultChannels = channels;
        p.List = root.AddComponent<IRCChannelListController>();
        // Each joined channel is cloned from this prefab into p.List.Channels, which the tests
        // query with GetChannel.
        p.List.ChannelPrefab = EngineHost.NewPrefab("Channel");
        p.List.ChannelPrefab.AddComponent<RectTransform>();
        p.List.ChannelPrefab.AddComponent<IRCChannelController>();

        var tabs = new GameObject("Tabs");
        tabs.transform.SetParent(root.transform);
        p.Tabs = tabs.AddComponent<IRCTabSwitcher>();
        p.Tabs.IRCChannelListController = p.List;
        p.Tabs.TabPrefab = EngineHost.NewPrefab("Tab");
        p.Tabs.TabPrefab.AddComponent<RectTransform>();
        var tab = p.Tabs.TabPrefab.AddComponent<IRCChannelTab>();
        // ClickingAChannelTabSwitchesTheChatToItsChannel relies on this persistent listener
        // reaching the cloned tab's Switch.
        p.Tabs.TabPrefab.AddComponent<Button>().onClick.AddPersistentListener(tab, "Switch");    // the prefab's own wiring

        GameObject Widget(string name) { var w = new GameObject(name); w.transform.SetParent(root.transform); return w; }
        var text = Widget("Text");
        p.Text = text.AddComponent<Text>();
        // Lines of type Name (the 353 names reply, as ClientParsesServerLines shows) are kept out
        // of the channel text.
        Add<IRCChannelText>(text, tabs).ExcludeTypes = new[] { ReceiveType.Name };
        p.Title = Widget("Title").AddComponent<Text>();
        Add<IRCChannelTitle>(p.Title.gameObject, tabs);
        p.Users = Widget("Users").AddComponent<Text>();
        Add<IRCChannelUserList>(p.Users.gameObject, tabs);
        var input = Widget("Input");
        p.Input = input.AddComponent<InputField>();
        // Sends the InputField's text to the switcher's current channel.
        var send = Add<IRCMessageAction>(input, tabs);
        send.InputField = p.Input;
        var enter = input.AddComponent<InputFieldEventOnKey>();
        enter.Key = KeyCode.Return;
        // A Return keypress, seen while the input is active, calls the send action.
        enter.KeyEvent.AddListener(send.Action);
        root.SetActive(true);
        return p;
    }

    /// <summary>Steps frames (in real time, as the network answers) until the condition holds.</summary>
    static void Until(Func<bool> condition, string what)
    {
        // At most 500 rounds of a frame plus 20 ms, so a wait lasts roughly ten seconds or more.
        for (int i = 0; i < 500 && !condition(); i++)
        {
            EngineHost.Step();
            Thread.Sleep(20);
        }
        // The condition is tested once more after the loop, so it counts if it became true on the
        // last step.
        Assert.True(condition(), "timed out waiting for: " + what);
    }

    /// <summary>A second user on the server, outside the game.</summary>
    static IrcClient Other(string nick, ConcurrentQueue<string> heard, params string[] channels)
    {
        // With channel syncing on, GetChannel returns non-null once the join is tracked, and the
        // wait below depends on that; a SendDelay of 0 sends lines without pacing.
        var client = new IrcClient { ActiveChannelSyncing = true, SendDelay = 0 };
        // This runs on the listen thread, which is why heard is a ConcurrentQueue.
        client.OnChannelMessage += (s, e) => heard.Enqueue(e.Data.Nick + ": " + e.Data.Message);
        client.Connect(new[] { Server }, Port);
        client.Login(nick, nick, 0, nick, "");
        // Listen blocks, so it runs on a background thread, leaving this thread free and not
        // holding the process open.
        new Thread(client.Listen) { IsBackground = true }.Start();
        foreach (var channel in channels) client.RfcJoin(channel);
        Until(() => channels.All(c => client.GetChannel(c) != null), nick + " in " + string.Join(",", channels));
        return client;
    }

    [Fact]
    public void ChatPanelTalksToTheServer()
    {
        TestWorld.Clear();
        // Each test uses its own two-letter prefixes, so the tests' nicks and channels never
        // clash.
        string alice = "al" + Run, bob = "bo" + Run, a = "#a" + Run, b = "#b" + Run;
        var heard = new ConcurrentQueue<string>();
        var other = Other(bob, heard, a);
        try
        {
            var p = MakePanel(alice, Port, a, b);
            Until(() => p.Tabs.ChannelTabs.Count == 2 && p.List.Channels.Count == 2, "both channels joined");
            Assert.True(p.List.GetChannel(a).Joined && p.List.GetChannel(b).Joined);
            // Text, title, user list and input all follow the switcher, so from here they show
            // channel a.
            p.Tabs.SwitchTab(a);

            other.RfcPrivmsg(a, "hello");
            Until(() => p.Text.text.Contains(bob + ": hello"), "bob's message in the channel text");
            // The expected format has bob's nick after a "*" and alice's bare, each ending in a
            // newline.
            Until(() => p.Users.text.Contains("*" + bob + "\n") && p.Users.text.Contains(alice + "\n"), "both nicks listed");
            // The title is the channel name followed by the user count, "#a0042 (2)" when Run is
            // "0042".
            Assert.Equal(a + " (2)", p.Title.text);

            p.Input.text = "hi there";
            // Return is held for exactly one frame while the field is active, so the key event
            // fires once; the field is already empty after that one frame.
            p.Input.ActivateInputField();
            UnityEngine.Input.SetKey(KeyCode.Return, true);
            EngineHost.Step();
            UnityEngine.Input.SetKey(KeyCode.Return, false);
            Assert.Equal("", p.Input.text);
            Until(() => heard.Contains(alice + ": hi there"), "the typed line at the other client");
            Until(() => p.Text.text.Contains(alice + ": hi there"), "own line in the channel text");

            // A private message to alice opens a query tab keyed by bob's nick, and its list entry
            // has PrivateMessage set.
            other.RfcPrivmsg(alice, "psst");
            Until(() => p.Tabs.ChannelTabs.ContainsKey(bob), "query tab");
            Assert.True(p.List.GetChannel(bob).PrivateMessage);

            p.Tabs.CloseTab(b);
            // The tab goes at once, but the part only shows in Joined after the server answers,
            // hence the wait.
            Assert.False(p.Tabs.ChannelTabs.ContainsKey(b));
            Until(() => !p.List.GetChannel(b).Joined, "channel left");

            other.RfcKick(a, alice, "out");
            Until(() => p.List.GetChannel(a).Kicked, "kicked");
            Until(() => p.Text.text.Contains("You were kicked out."), "kick message");
        }
        finally
        {
            // Runs even when an assertion fails, so the outside client always leaves the server.
            other.RfcQuit();
            TestWorld.Clear();
        }
    }

    [Fact]
    public void KickOfAnotherUserNamesTheKickedUser()
    {
        TestWorld.Clear();
        string alice = "ak" + Run, bob = "bk" + Run, carol = "ck" + Run, a = "#k" + Run;
        var heard = new ConcurrentQueue<string>();
        var other = Other(bob, heard, a);
        var third = Other(carol, heard, a);
        try
        {
            var p = MakePanel(alice, Port, a);
            Until(() => p.List.Channels.ContainsKey(a) && p.List.GetChannel(a).Joined, "joined");
            other.RfcKick(a, carol, "out");
            // When another user is kicked, the kick line in the text names them as "User @" plus
            // the nick.
            Until(() => p.Text.text.Contains("User @" + carol + " was kicked out."), "kick message naming carol");
        }
        finally
        {
            other.RfcQuit();
            third.RfcQuit();
            TestWorld.Clear();
        }
    }

    // A tab the game creates switches the chat to its channel when its button is clicked.
    [Fact]
    public void ClickingAChannelTabSwitchesTheChatToItsChannel()
    {
        TestWorld.Clear();
        string alice = "at" + Run, a = "#ta" + Run, b = "#tb" + Run;
        try
        {
            var p = MakePanel(alice, Port, a, b);
            Until(() => p.Tabs.ChannelTabs.Count == 2, "both tabs");
            foreach (var channel in new[] { b, a })
            {
                // OnPointerClick goes through the Button's onClick, so the persistent Switch
                // listener runs just as a real click would; b is clicked first because a was only
                // joined last.
                p.Tabs.ChannelTabs[channel].GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
                EngineHost.Step();
                // The title is "channel (count)", so the channel name followed by a space
                // identifies it.
                Assert.StartsWith(channel + " ", p.Title.text);
            }
        }
        finally { TestWorld.Clear(); }
    }

    // The host quits as the engine does, so the chat says QUIT and the host's process can end.
    [Fact]
    public void HostQuitSendsQuitToTheServer()
    {
        TestWorld.Clear();
        string alice = "aq" + Run, bob = "bq" + Run, a = "#q" + Run;
        var quits = new ConcurrentQueue<string>();
        var other = Other(bob, quits, a);
        other.OnQuit += (s, e) => quits.Enqueue(e.Data.Nick + " quit");
        Panel p = null;
        // The panel is built when the host loads the Sandbox scene inside GameHost.Main, not here.
        TestWorld.OnScene("Sandbox", () => p = MakePanel(alice, Port, a));
        var stdin = Console.In;
        // A script fed to the host on stdin: it steps the game up to 500 times until channel a is
        // in the list, then calls Application.Quit.
        Console.SetIn(new StringReader("for (int i = 0; i < 500 && !GameObject.FindObjectOfType<IRCChannelListController>().Channels.ContainsKey(\"" + a +
            "\"); i++) { Run(0.02f); System.Threading.Thread.Sleep(20); }\nApplication.Quit();\n"));
        try
        {
            // Main returns 0 after the quit; the panel's listen thread must then end within five
            // seconds, and the QUIT must reach bob.
            Assert.Equal(0, GameHost.Main(new[] { "--data", TestWorld.TempData() }));
            Assert.True(p.Manager.ListenThread.Join(5000));
            Until(() => quits.Contains(alice + " quit"), "alice's QUIT at the other client");
        }
        finally
        {
            Console.SetIn(stdin);
            other.RfcQuit();
            TestWorld.Clear();
        }
    }

    [Fact]
    public void NoServerIsReportedNotThrown()
    {
        TestWorld.Clear();
        // Binding port 0 gets a free port from the OS; stopping the listener at once leaves a port
        // that normally refuses connections.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var log = new StringWriter();
        var console = Console.Out;
        // Synchronized because the connect failure is written from the listen thread while this
        // thread reads the log.
        Console.SetOut(TextWriter.Synchronized(log));
        try
        {
            var p = MakePanel("nobody", closedPort);
            bool reported = false;
            p.Manager.ConnectionErrorAction += (s, e) => reported = true;
            Until(() => reported, "ConnectionError event");
            Assert.True(p.Manager.ListenThread.Join(5000));
            Assert.False(p.Manager.IsConnected);
            Assert.Contains("Could not connect to server, reason:", log.ToString());
        }
        finally
        {
            Console.SetOut(console);
            TestWorld.Clear();
        }
    }

    [Fact]
    public void ClientParsesServerLines()
    {
        var client = new IrcClient();
        var m = client.MessageParser(":bob!~b@host.example PRIVMSG #chan :hello there");
        // A full prefix splits into nick, ident and host; the channel and the trailing text are
        // separated.
        Assert.Equal((ReceiveType.ChannelMessage, "bob", "~b", "host.example", "#chan", "hello there"),
            (m.Type, m.Nick, m.Ident, m.Host, m.Channel, m.Message));

        m = client.MessageParser(":bob!~b@h PRIVMSG alice :\x01" + "ACTION waves\x01");
        // CTCP ACTION text sent to a nick parses as a query action, with no channel and the marker
        // bytes removed.
        Assert.Equal((ReceiveType.QueryAction, null, "waves"), (m.Type, m.Channel, m.Message));

        m = client.MessageParser(":irc.test.local 353 alice = #chan :@bob alice");
        Assert.Equal((ReceiveType.Name, ReplyCode.NamesReply, null, "#chan", "@bob alice"), (m.Type, m.ReplyCode, m.Nick, m.Channel, m.Message));

        m = client.MessageParser("@time=12 :bob!~b@h KICK #chan alice :bye");
        // The tag prefix is parsed into Tags and left out of RawMessageArray: ":bob!~b@h" is [0],
        // "KICK" [1], "#chan" [2], and the kicked nick "alice" is [3].
        Assert.Equal((ReceiveType.Kick, "#chan", "alice", "bye", "12"), (m.Type, m.Channel, m.RawMessageArray[3], m.Message, m.Tags["time"]));

        m = client.MessageParser(":alice!~a@h JOIN :#chan");
        Assert.Equal((ReceiveType.Join, "#chan"), (m.Type, m.Channel));

        m = client.MessageParser("PING :irc.test.local");
        // A line with no prefix has a null From.
        Assert.Equal((null, "irc.test.local"), (m.From, m.Message));
    }

    [Fact]
    public void TitleShowsChannelAndUserCount()
    {
        TestWorld.Clear();
        var manager = new GameObject("IRC").AddComponent<IRCManager>();
        var go = new GameObject("Channel");
        // Kept inactive until the channel fields and the title's _ChannelObject are set.
        go.SetActive(false);
        var channel = go.AddComponent<IRCChannelController>();
        channel.IRCManager = manager;
        channel.ChannelName = "bob";
        channel.PrivateMessage = true;
        var title = new GameObject("Title");
        var text = title.AddComponent<Text>();
        var pattern = title.AddComponent<IRCChannelTitle>();
        pattern._ChannelObject = go;
        go.SetActive(true);
        EngineHost.Step();
        // The default pattern renders a private channel's name with a leading "@" and, with no
        // users, "(0)".
        Assert.Equal("@bob (0)", text.text);

        // A changed pattern, or changed channel fields, shows after the next frame, with <if(...)>
        // choosing between the two words.
        pattern.Pattern = "<if(private_message)>query<else>channel<endif> <channel>";
        EngineHost.Step();
        Assert.Equal("query @bob", text.text);
        channel.PrivateMessage = false;
        channel.ChannelName = "#room";
        EngineHost.Step();
        Assert.Equal("channel #room", text.text);
    }
}
