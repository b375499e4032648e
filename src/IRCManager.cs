using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using UnityEngine;
using Meebey.SmartIrc4net ;

/// <summary>
/// Bridges a SmartIrc4net client to Unity's main thread. Client callbacks run on background threads
/// and only enqueue events under IrcEventQueueLock. Update drains the queue each frame and raises
/// the matching public "...Action" event, so subscribers always run on the main loop.
/// </summary>
public class IRCManager : MonoBehaviour {

	public IrcClient Client;
	public string[] ServerList;
	public int Port;
	/// <summary>
	/// Set once by Connect and never cleared. A second Connect after the listen thread has ended
	/// returns without starting a new one.
	/// </summary>
	public Thread ListenThread;

	/// <summary>
	/// Guards IrcEventQueue, which the listen thread, the send threads and Update all touch. It is
	/// held only while enqueuing or moving items, never while handlers run.
	/// </summary>
	public Mutex IrcEventQueueLock;
	public Queue<IrcEvent> IrcEventQueue;

	IrcUser LocalUser;

	public string Nick;
	public string Realname;
	public string Password;


	/// <summary>
	/// Touched only by Update on the main thread, so it needs no lock. Handlers can run from it
	/// while background threads keep filling IrcEventQueue.
	/// </summary>
	public Queue<IrcEvent> LocalIrcEventQueue;


	/// <summary>
	/// Matches the (sender, args) shape of every SmartIrc4net handler, so one generic wrapper can
	/// be converted into each library delegate type in StartClient.
	/// </summary>
	delegate void MakeHandlerFunc<A> (object sender, A args);

	/// <summary>
	/// Runs on whatever thread raised the event. For a name such as "Join", it queues an IrcEvent
	/// built from "OnIrcJoin" and "JoinAction". Update looks up the event field by HandlerName, so
	/// the name plus "Action" must spell an event declared below exactly. For example,
	/// "UnBanException" must give "UnBanExceptionAction".
	/// </summary>
	void HandlerFunc<A>(string name, object sender, A args) {
		IrcEvent ev = new IrcEvent ("OnIrc" + name, name + "Action", args);
		IrcEventQueueLock.WaitOne();
		IrcEventQueue.Enqueue (ev);
		IrcEventQueueLock.ReleaseMutex();
	}
	/// <summary>
	/// The lambda captures name, so each subscription below queues events under its own label. The
	/// sender is dropped; Update passes this component as the sender instead.
	/// </summary>
	MakeHandlerFunc<A> MakeHandler<A>(string name) {
		return (object sender, A args) => HandlerFunc<A>(name, sender, args);
	}

	/// <summary>
	/// Called from Awake after the queues and lock exist, because a handler may fire as soon as the
	/// client does anything.
	/// </summary>
	void StartClient() {
		Client = new IrcClient ();
		Client.Encoding = System.Text.Encoding.UTF8;
		// SmartIrc4net waits this many milliseconds between queued outgoing lines, which keeps
		// bursts of sends from flooding the server.
		Client.SendDelay = 200;
		// Makes the client track channel membership. The ChannelActiveSynced and
		// ChannelPassiveSynced events depend on this setting.
		Client.ActiveChannelSyncing = true;

		// Every label below must have a matching "<label>Action" event in the events region.
		// Otherwise the GetField lookup in Update returns null and the cast throws when that event
		// arrives.
		Client.OnAutoConnectError += new AutoConnectErrorEventHandler(MakeHandler<AutoConnectErrorEventArgs>("AutoConnectError"));
		Client.OnAway += new AwayEventHandler (MakeHandler<AwayEventArgs>("Away"));
		Client.OnBan += new BanEventHandler (MakeHandler<BanEventArgs>("Ban"));
		Client.OnBanException += new BanEventHandler (MakeHandler<BanEventArgs>("BanException"));
		Client.OnBounce += new BounceEventHandler (MakeHandler<BounceEventArgs>("Bounce"));
		Client.OnChannelAction += new ActionEventHandler (MakeHandler<ActionEventArgs>("ChannelAction"));
		Client.OnChannelActiveSynced += new IrcEventHandler (MakeHandler<IrcEventArgs>("ChannelActiveSynced"));
		Client.OnChannelAdmin += new ChannelAdminEventHandler (MakeHandler<ChannelAdminEventArgs>("ChannelAdmin"));
		Client.OnChannelMessage += new IrcEventHandler (MakeHandler<IrcEventArgs>("ChannelMessage"));
		Client.OnChannelModeChange += new System.EventHandler<ChannelModeChangeEventArgs> (MakeHandler<ChannelModeChangeEventArgs>("ChannelModeChange"));
		Client.OnChannelNotice += new IrcEventHandler (MakeHandler<IrcEventArgs>("ChannelNotice"));
		Client.OnChannelPassiveSynced += new IrcEventHandler (MakeHandler<IrcEventArgs>("ChannelPassiveSynced"));
		Client.OnConnected += new System.EventHandler(MakeHandler<System.EventArgs>("Connected"));
		Client.OnConnecting += new System.EventHandler(MakeHandler<System.EventArgs>("Connecting"));
		Client.OnConnectionError += new System.EventHandler(MakeHandler<System.EventArgs>("ConnectionError"));
		Client.OnCtcpReply += new CtcpEventHandler (MakeHandler<CtcpEventArgs>("CtcpReply"));
		Client.OnCtcpRequest += new CtcpEventHandler (MakeHandler<CtcpEventArgs>("CtcpRequest"));
		Client.OnDeChannelAdmin += new DeChannelAdminEventHandler (MakeHandler<DeChannelAdminEventArgs>("DeChannelAdmin"));
		Client.OnDehalfop += new DehalfopEventHandler (MakeHandler<DehalfopEventArgs>("Dehalfop"));
		Client.OnDeop += new DeopEventHandler (MakeHandler<DeopEventArgs>("Deop"));
		Client.OnDeowner += new DeownerEventHandler (MakeHandler<DeownerEventArgs>("Deowner"));
		Client.OnDevoice += new DevoiceEventHandler (MakeHandler<DevoiceEventArgs>("Devoice"));
		Client.OnDisconnected += new System.EventHandler(MakeHandler<System.EventArgs>("Disconnected"));
		Client.OnDisconnecting += new System.EventHandler(MakeHandler<System.EventArgs>("Disconnecting"));
		Client.OnError += new ErrorEventHandler (MakeHandler<ErrorEventArgs>("Error"));
		Client.OnErrorMessage += new IrcEventHandler (MakeHandler<IrcEventArgs>("ErrorMessage"));
		Client.OnHalfop += new HalfopEventHandler (MakeHandler<HalfopEventArgs>("Halfop"));
		Client.OnInvite += new InviteEventHandler (MakeHandler<InviteEventArgs>("Invite"));
		Client.OnInviteException += new BanEventHandler (MakeHandler<BanEventArgs>("InviteException"));
		Client.OnJoin += new JoinEventHandler (MakeHandler<JoinEventArgs>("Join"));
		Client.OnKick += new KickEventHandler (MakeHandler<KickEventArgs>("Kick"));
		Client.OnList += new ListEventHandler (MakeHandler<ListEventArgs>("List"));
		Client.OnModeChange += new IrcEventHandler (MakeHandler<IrcEventArgs>("ModeChange"));
		Client.OnMotd += new MotdEventHandler (MakeHandler<MotdEventArgs>("Motd"));
		Client.OnNames += new NamesEventHandler (MakeHandler<NamesEventArgs>("Names"));
		Client.OnNickChange += new NickChangeEventHandler (MakeHandler<NickChangeEventArgs>("NickChange"));
		Client.OnNowAway += new IrcEventHandler (MakeHandler<IrcEventArgs>("NowAway"));
		Client.OnOp += new OpEventHandler (MakeHandler<OpEventArgs>("Op"));
		Client.OnOwner += new OwnerEventHandler (MakeHandler<OwnerEventArgs>("Owner"));
		Client.OnPart += new PartEventHandler (MakeHandler<PartEventArgs>("Part"));
		Client.OnPing += new PingEventHandler (MakeHandler<PingEventArgs>("Ping"));
		Client.OnPong += new PongEventHandler (MakeHandler<PongEventArgs>("Pong"));
		Client.OnQueryAction += new ActionEventHandler (MakeHandler<ActionEventArgs>("QueryAction"));
		Client.OnQueryMessage += new IrcEventHandler (MakeHandler<IrcEventArgs>("QueryMessage"));
		Client.OnQueryNotice += new IrcEventHandler (MakeHandler<IrcEventArgs>("QueryNotice"));
		Client.OnQuit += new QuitEventHandler (MakeHandler<QuitEventArgs>("Quit"));
		Client.OnRawMessage += new IrcEventHandler (MakeHandler<IrcEventArgs>("RawMessage"));
		Client.OnReadLine += new ReadLineEventHandler (MakeHandler<ReadLineEventArgs>("ReadLine"));
		Client.OnRegistered += new System.EventHandler(MakeHandler<System.EventArgs>("Registered"));
		Client.OnTopic += new TopicEventHandler (MakeHandler<TopicEventArgs>("Topic"));
		Client.OnTopicChange += new TopicChangeEventHandler (MakeHandler<TopicChangeEventArgs>("TopicChange"));
		Client.OnUnAway += new IrcEventHandler (MakeHandler<IrcEventArgs>("UnAway"));
		Client.OnUnban += new UnbanEventHandler (MakeHandler<UnbanEventArgs>("Unban"));
		Client.OnUnBanException += new UnbanEventHandler (MakeHandler<UnbanEventArgs>("UnBanException"));
		Client.OnUnInviteException += new UnbanEventHandler (MakeHandler<UnbanEventArgs>("UnInviteException"));
		Client.OnUserModeChange += new IrcEventHandler (MakeHandler<IrcEventArgs>("UserModeChange"));
		Client.OnVoice += new VoiceEventHandler (MakeHandler<VoiceEventArgs>("Voice"));
		Client.OnWho += new WhoEventHandler (MakeHandler<WhoEventArgs>("Who"));
		Client.OnWriteLine += new WriteLineEventHandler (MakeHandler<WriteLineEventArgs>("WriteLine"));
	}

	/// <summary>
	/// Reads Client directly. It is valid only after Awake has created the client.
	/// </summary>
	public bool IsConnected {
		get { 
			return Client.IsConnected;
		}
	}

	/// <summary>
	/// Runs the whole connection on one background thread, because Listen blocks until the
	/// connection ends. The null check keeps repeated calls from opening a second connection.
	/// </summary>
	public void Connect () {
		if (ListenThread != null) { return;}

		ListenThread = new Thread(new ThreadStart( () => {
			try {
				Client.Connect(ServerList, Port);
				// Blocks, reading server lines and raising client events, until the connection
				// drops or Disconnect sends QUIT.
				Client.Listen();
			} catch (Meebey.SmartIrc4net.ConnectionException e) {
				Debug.Log("Could not connect to server, reason: " + e.Message);
			} finally {
				// Runs whether Listen ended normally or threw, so the socket is closed before the
				// thread exits.
				Client.Disconnect();
			}
		}));
		ListenThread.Start();
	}

	/// <summary>
	/// Sends QUIT only. The server then closes the link, which ends Listen on the listen thread and
	/// runs its finally block.
	/// </summary>
	public void Disconnect () {
		if (Client != null) { 
			Client.RfcQuit();
		}
	}

	/// <summary>
	/// Call this after Connect. ServerList must hold at least one entry, or the index below throws.
	/// The send methods read LocalUser, so they need Login to have run first.
	/// </summary>
	public void Login () {
		LocalUser = new IrcUser(Nick, Client);
		LocalUser.Ident = Nick;
		LocalUser.Host = "localhost";
		LocalUser.Realname = Realname;
		LocalUser.Server = ServerList[0];

		// Login runs on its own short-lived thread so the main loop never waits on network writes.
		// The result arrives later as queued events such as Registered or ErrorMessage.
		Thread thr = new Thread (new ThreadStart (() => {
			try {
				// A usermode of 0 requests no user modes. Nick is passed again as the username.
				Client.Login(Nick, Realname, 0, Nick, Password);
			} catch (Meebey.SmartIrc4net.ConnectionException e) {
				Debug.Log("Could not log in to server, reason: " + e.Message);
			}

		}));
		thr.Start();
	}

	/// <summary>
	/// Each call starts a separate thread. Two quick calls, such as a join followed by a leave, are
	/// not guaranteed to reach the server in call order.
	/// </summary>
	public void JoinChannel (string channel) {
		Thread thr = new Thread (new ThreadStart (() => {
			try {
				Client.RfcJoin(channel);
			} catch (Meebey.SmartIrc4net.ConnectionException e) {
				Debug.Log("Could not join a channel, reason: " + e.Message);
			}
		}));
		thr.Start();
	}

	/// <summary>
	/// Like JoinChannel, this runs on a fresh thread, so there is no ordering against other calls.
	/// The outcome is reported through the queued Part event.
	/// </summary>
	public void LeaveChannel (string channel) {
		Thread thr = new Thread (new ThreadStart (() => {
			try {
				Client.RfcPart(channel);
			} catch (Meebey.SmartIrc4net.ConnectionException e) {
				Debug.Log("Could not leave a channel, reason: " + e.Message);
			}

		}));
		thr.Start();
	}

	/// <summary>
	/// LocalUser is read on the calling thread, so the message carries the identity set by the
	/// latest Login before this call. If Login has not run, user is null and the thread throws when
	/// building the prefix.
	/// </summary>
	public void SendIRCMessage(string channel, string message) {
		IrcUser user = LocalUser;
		Thread thr = new Thread (new ThreadStart (() => {
			try {
				Client.SendMessage(SendType.Message, channel, message);
				// IRC servers do not echo a client's own PRIVMSG back to it. This builds a local
				// copy so the game shows outgoing messages through the same RawMessage path as
				// incoming ones.
				string rawMessage = Rfc2812.Privmsg(channel, message);
				// Builds a prefix in the form nick!ident@host. The channel goes in the channel
				// slot, and the type is ChannelMessage, so listeners can treat it like a received
				// channel line.
				IrcMessageData Data = new IrcMessageData(Client, 
				                                         user.Nick + "!" + user.Ident + "@" + user.Host, 
				                                         user.Nick, user.Ident, user.Host, channel, message, rawMessage,
				                                         ReceiveType.ChannelMessage, ReplyCode.Null, null);

				var args = new IrcEventArgs(Data);
				// Queued like any other event, so RawMessageAction listeners see the local copy on
				// the main thread in a later frame.
				HandlerFunc ("RawMessage", Client, args);
			} catch (Meebey.SmartIrc4net.ConnectionException e) {
				Debug.Log("Could not send a message, reason: " + e.Message);
			}
			
		}));
		thr.Start();
	}

	/// <summary>
	/// Mirrors SendIRCMessage for direct messages. The target nick goes into the channel slot of
	/// the local copy.
	/// </summary>
	public void SendPrivateMessage(string nick, string message) {
		IrcUser user = LocalUser;
		Thread thr = new Thread (new ThreadStart (() => {
			try {
				Client.RfcPrivmsg(nick, message);
				string rawMessage = Rfc2812.Privmsg(nick, message);
				IrcMessageData Data = new IrcMessageData(Client, 
				                                         user.Nick + "!" + user.Ident + "@" + user.Host, 
				                                         user.Nick, user.Ident, user.Host, nick, message, rawMessage,
				                                         ReceiveType.QueryMessage, ReplyCode.Null, null);
				var args = new IrcEventArgs(Data);
				// The local copy is raised as QueryMessage, not RawMessage, so it reaches
				// QueryMessageAction listeners alongside received private messages.
				HandlerFunc("QueryMessage", Client, args);
			} catch (Meebey.SmartIrc4net.ConnectionException e) {
				Debug.Log("Could not send a private message, reason: " + e.Message);
			}
			
		}));
		thr.Start();
	}

	/// <summary>
	/// The queues and lock must exist before StartClient subscribes handlers that write to them.
	/// </summary>
	void Awake () {
		IrcEventQueue = new Queue<IrcEvent> ();
		LocalIrcEventQueue = new Queue<IrcEvent> ();
		IrcEventQueueLock = new Mutex ();
		StartClient ();
	}

	/// <summary>
	/// Runs on the main thread. The shared queue is emptied into the local one under the lock, and
	/// handlers run after the lock is released. A slow handler therefore never blocks background
	/// threads trying to enqueue.
	/// </summary>
	void Update () {
		IrcEventQueueLock.WaitOne ();
		// Move events into the local event queue
		while (IrcEventQueue.Count > 0) {
			IrcEvent e = IrcEventQueue.Dequeue ();
			LocalIrcEventQueue.Enqueue (e);
		}
		IrcEventQueueLock.ReleaseMutex ();


		// Run through local event queue
		while (LocalIrcEventQueue.Count > 0) {
			IrcEvent ev = LocalIrcEventQueue.Dequeue ();

			// A field-like event stores its delegate in a private instance field with the event's
			// name. That lets the event be found by the HandlerName string.
			System.Type t = this.GetType ();
			// Returns null if no event matches the name. The GetValue call that follows would then
			// throw and stop processing for this frame; the remaining events stay queued for the
			// next frame.
			var field = t.GetField (ev.HandlerName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			System.MulticastDelegate multicastDelegate = (System.MulticastDelegate)field.GetValue(this);

			// An event with no subscribers holds null. Start adds a placeholder to every event, so
			// this case applies only to events someone has fully unsubscribed.
			if (multicastDelegate == null) {
				continue;
			}

			// Each subscriber is invoked in turn with this component as sender and the queued
			// args. An exception from one handler stops the rest and the remaining queued events
			// for this frame.
			foreach( System.Delegate handler in multicastDelegate.GetInvocationList () )
			{
				handler.Method.Invoke(handler.Target, new object[] { this, ev.Data } );
			}
		}
	}






	#region events

	/// <summary>
	/// Raised when the client failed to reconnect automatically.
	/// </summary>
	public event AutoConnectErrorEventHandler AutoConnectErrorAction;
	/// <summary>
	/// This event will be triggered when somebody sets us away.
	/// </summary>
	public event AwayEventHandler AwayAction;
	/// <summary>
	/// This event is triggered when somebody is banned in a channel.
	/// </summary>
	public event BanEventHandler BanAction;
	/// <summary>
	/// This event notifies us when the ban-exceptionlist of a channel has been queried.
	/// </summary>
	public event BanEventHandler BanExceptionAction;
	/// <summary>
	/// Raised when our connection to the IRC server gets bounced.
	/// </summary>
	public event BounceEventHandler BounceAction;
	/// <summary>
	/// Receives channel CTCP actions.
	/// </summary>
	public event ActionEventHandler ChannelActionAction;
	/// <summary>
	/// Occurs after a successfull synchronisation of channel list and saves all users in an IrcChannel object.
	/// </summary>
	public event IrcEventHandler ChannelActiveSyncedAction;
	/// <summary>
	/// Occurs whenever someone changes his channel's admin status.
	/// </summary>
	public event ChannelAdminEventHandler ChannelAdminAction;
	/// <summary>
	/// Receives all channel messages.
	/// </summary>
	public event IrcEventHandler ChannelMessageAction;
	/// <summary>
	/// Informs the client about changes in channel modes.
	/// </summary>
	public event System.EventHandler<ChannelModeChangeEventArgs> ChannelModeChangeAction;
	/// <summary>
	/// Receives notices from channels.
	/// </summary>
	public event IrcEventHandler ChannelNoticeAction;
	/// <summary>
	/// Occurs after a successfull passive synchronisation (client was joined initially or someone else was leaving).
	/// </summary>
	public event IrcEventHandler ChannelPassiveSyncedAction;
	/// <summary>
	/// Client is connected to the server.
	/// </summary>
	public event System.EventHandler ConnectedAction;
	/// <summary>
	/// Client is connecting to the server.
	/// </summary>
	public event System.EventHandler ConnectingAction;
	/// <summary>
	/// Connection failed.
	/// </summary>
	public event System.EventHandler ConnectionErrorAction;
	/// <summary>
	/// Receives CTCP replies.
	/// </summary>
	public event CtcpEventHandler CtcpReplyAction;
	/// <summary>
	/// Receives CTCP requests.
	/// </summary>
	public event CtcpEventHandler CtcpRequestAction;
	/// <summary>
	/// If the client was channel admin and gets de-opped this event will be triggered.
	/// </summary>
	public event DeChannelAdminEventHandler DeChannelAdminAction;
	/// <summary>
	/// This event is triggered when somebody removes halfop'ed status from another users.
	/// </summary>
	public event DehalfopEventHandler DehalfopAction;
	/// <summary>
	/// This event is triggered when somebody removes op'ed status from another users.
	/// </summary>
	public event DeopEventHandler DeopAction;
	/// <summary>
	/// This event is triggered when somebody removes owner'ed status from another users.
	/// </summary>
	public event DeownerEventHandler DeownerAction;
	/// <summary>
	/// This event is triggered when somebody removes voice'ed status from another users.
	/// </summary>
	public event DevoiceEventHandler DevoiceAction;
	/// <summary>
	/// Client is disconnected from the server.
	/// </summary>
	public event System.EventHandler DisconnectedAction;
	/// <summary>
	/// Client is disconnecting from the server.
	/// </summary>
	public event System.EventHandler DisconnectingAction;
	/// <summary>
	/// Errors such as failing to connect, etc.
	/// </summary>
	public event ErrorEventHandler ErrorAction;
	/// <summary>
	/// Receives error messages from the server.
	/// </summary>
	public event IrcEventHandler ErrorMessageAction;
	/// <summary>
	/// This event is triggered when somebody halfop'ed another users or us.
	/// </summary>
	public event HalfopEventHandler HalfopAction;
	/// <summary>
	/// Somebody has invited us.
	/// </summary>
	public event InviteEventHandler InviteAction;
	/// <summary>
	/// This event notifies us when the invite-exceptionlist of a channel has been queried.
	/// </summary>
	public event BanEventHandler InviteExceptionAction;
	/// <summary>
	/// Somebody joined a channel.
	/// </summary>
	public event JoinEventHandler JoinAction;
	/// <summary>
	/// Somebody kicked somebody from a channel.
	/// </summary>
	public event KickEventHandler KickAction;
	/// <summary>
	/// Raised for each channel sent by the server.
	/// </summary>
	public event ListEventHandler ListAction;
	/// <summary>
	/// Raised when the mode changes for a user.
	/// </summary>
	public event IrcEventHandler ModeChangeAction;
	/// <summary>
	/// Raised for each MOTD line sent by the server.
	/// </summary>
	public event MotdEventHandler MotdAction;
	/// <summary>
	/// Raised for each name (channel user) sent by the server.
	/// </summary>
	public event NamesEventHandler NamesAction;
	/// <summary>
	/// Somebody changed his nickname.
	/// </summary>
	public event NickChangeEventHandler NickChangeAction;
	/// <summary>
	/// Raised when the mode to the client is set to away.
	/// </summary>
	public event IrcEventHandler NowAwayAction;
	/// <summary>
	/// This event is triggered when somebody opped another users or us.
	/// </summary>
	public event OpEventHandler OpAction;
	/// <summary>
	/// This event is triggered when somebody owner'ed another users or us.
	/// </summary>
	public event OwnerEventHandler OwnerAction;
	/// <summary>
	/// Somebody left a channel.
	/// </summary>
	public event PartEventHandler PartAction;
	/// <summary>
	/// Server ping event.
	/// </summary>
	public event PingEventHandler PingAction;
	/// <summary>
	/// This event is triggered when server replys to a own ping request.
	/// </summary>
	public event PongEventHandler PongAction;
	/// <summary>
	/// Receives query actions.
	/// </summary>
	public event ActionEventHandler QueryActionAction;
	/// <summary>
	/// Receives queried messages from users.
	/// </summary>
	public event IrcEventHandler QueryMessageAction;
	/// <summary>
	/// Receives queried notices from users.
	/// </summary>
	public event IrcEventHandler QueryNoticeAction;
	/// <summary>
	/// Somebody quits IRC. (That means he leaves all channel he joined before)
	/// </summary>
	public event QuitEventHandler QuitAction;
	/// <summary>
	/// Raised when a message is received, before it is processed by SmartIrc4net.
	/// </summary>
	public event IrcEventHandler RawMessageAction;
	/// <summary>
	/// Raised when a line has been received from the IRC server.
	/// </summary>
	public event ReadLineEventHandler ReadLineAction;
	/// <summary>
	/// Registration process completed.
	/// </summary>
	public event System.EventHandler RegisteredAction;
	/// <summary>
	/// This event is triggered when the topic of a channel is changed.
	/// </summary>
	public event TopicEventHandler TopicAction;
	/// <summary>
	/// This event is triggered when the topic of a channel is changed.
	/// </summary>
	public event TopicChangeEventHandler TopicChangeAction;
	/// <summary>
	/// Raised when the client is no longer marked as away.
	/// </summary>
	public event IrcEventHandler UnAwayAction;
	/// <summary>
	/// This event is triggered when somebody is un-banned in a channel.
	/// </summary>
	public event UnbanEventHandler UnbanAction;
	/// <summary>
	/// This event notifies us when the ban-exceptionlist of a channel has been queried.
	/// </summary>
	public event UnbanEventHandler UnBanExceptionAction;
	/// <summary>
	/// This event notifies us when the invite-exceptionlist of a channel has been queried.
	/// </summary>
	public event UnbanEventHandler UnInviteExceptionAction;
	/// <summary>
	/// Raised when the mode of a user changes.
	/// </summary>
	public event IrcEventHandler UserModeChangeAction;
	/// <summary>
	/// This event is triggered when somebody voiced another users or us.
	/// </summary>
	public event VoiceEventHandler VoiceAction;
	/// <summary>
	/// Raised for each user sent by the server as reply to the WHO message.
	/// </summary>
	public event WhoEventHandler WhoAction;
	/// <summary>
	/// Raised when a message is sent, before it is processed by SmartIrc4net.
	/// </summary>
	public event WriteLineEventHandler WriteLineAction;

	#endregion




	/// <summary>
	/// Raised when the client failed to reconnect automatically.
	/// </summary>
	void OnIrcAutoConnectError(object sender, AutoConnectErrorEventArgs args) { }
	/// <summary>
	/// This event will be triggered when somebody sets us away.
	/// </summary>
	void OnIrcAway(object sender, AwayEventArgs args) { }
	/// <summary>
	/// This event is triggered when somebody is banned in a channel.
	/// </summary>
	void OnIrcBan(object sender, BanEventArgs args) { }
	/// <summary>
	/// This event notifies us when the ban-exceptionlist of a channel has been queried.
	/// </summary>
	void OnIrcBanException(object sender, BanEventArgs args) { }
	/// <summary>
	/// Raised when our connection to the IRC server gets bounced.
	/// </summary>
	void OnIrcBounce(object sender, BounceEventArgs args) { }
	/// <summary>
	/// Receives channel CTCP actions.
	/// </summary>
	void OnIrcChannelAction(object sender, ActionEventArgs args) { }
	/// <summary>
	/// Occurs after a successfull synchronisation of channel list and saves all users in an IrcChannel object.
	/// </summary>
	void OnIrcChannelActiveSynced(object sender, IrcEventArgs args) { }
	/// <summary>
	/// Occurs whenever someone changes his channel's admin status.
	/// </summary>
	void OnIrcChannelAdmin(object sender, ChannelAdminEventArgs args) { }
	/// <summary>
	/// Receives all channel messages.
	/// </summary>
	void OnIrcChannelMessage(object sender, IrcEventArgs args) { }
	/// <summary>
	/// Informs the client about changes in channel modes.
	/// </summary>
	void OnIrcChannelModeChange(object sender, ChannelModeChangeEventArgs args) { }
	/// <summary>
	/// Receives notices from channels.
	/// </summary>
	void OnIrcChannelNotice(object sender, IrcEventArgs args) { }
	/// <summary>
	/// Occurs after a successfull passive synchronisation (client was joined initially or someone else was leaving).
	/// </summary>
	void OnIrcChannelPassiveSynced(object sender, IrcEventArgs args) { }
	/// <summary>
	/// Client is connected to the server.
	/// </summary>
	void OnIrcConnected(object sender, System.EventArgs args) { }
	/// <summary>
	/// Client is connecting to the server.
	/// </summary>
	void OnIrcConnecting(object sender, System.EventArgs args) { }
	/// <summary>
	/// Connection failed.
	/// </summary>
	void OnIrcConnectionError(object sender, System.EventArgs args) { }
	/// <summary>
	/// Receives CTCP replies.
	/// </summary>
	void OnIrcCtcpReply(object sender, CtcpEventArgs args) { }
	/// <summary>
	/// Receives CTCP requests.
	/// </summary>
	void OnIrcCtcpRequest(object sender, CtcpEventArgs args) { }
	/// <summary>
	/// If the client was channel admin and gets de-opped this event will be triggered.
	/// </summary>
	void OnIrcDeChannelAdmin(object sender, DeChannelAdminEventArgs args) { }
	/// <summary>
	/// This event is triggered when somebody removes halfop'ed status from another users.
	/// </summary>
	void OnIrcDehalfop(object sender, DehalfopEventArgs args) { }
	/// <summary>
	/// This event is triggered when somebody removes op'ed status from another users.
	/// </summary>
	void OnIrcDeop(object sender, DeopEventArgs args) { }
	/// <summary>
	/// This event is triggered when somebody removes owner'ed status from another users.
	/// </summary>
	void OnIrcDeowner(object sender, DeownerEventArgs args) { }
	/// <summary>
	/// This event is triggered when somebody removes voice'ed status from another users.
	/// </summary>
	void OnIrcDevoice(object sender, DevoiceEventArgs args) { }
	/// <summary>
	/// Client is disconnected from the server.
	/// </summary>
	void OnIrcDisconnected(object sender, System.EventArgs args) { }
	/// <summary>
	/// Client is disconnecting from the server.
	/// </summary>
	void OnIrcDisconnecting(object sender, System.EventArgs args) { }
	/// <summary>
	/// Errors such as failing to connect, etc.
	/// </summary>
	void OnIrcError(object sender, ErrorEventArgs args) { }
	/// <summary>
	/// Receives error messages from the server.
	/// </summary>
	void OnIrcErrorMessage(object sender, IrcEventArgs args) { }
	/// <summary>
	/// This event is triggered when somebody halfop'ed another users or us.
	/// </summary>
	void OnIrcHalfop(object sender, HalfopEventArgs args) { }
	/// <summary>
	/// Somebody has invited us.
	/// </summary>
	void OnIrcInvite(object sender, InviteEventArgs args) { }
	/// <summary>
	/// This event notifies us when the invite-exceptionlist of a channel has been queried.
	/// </summary>
	void OnIrcInviteException(object sender, BanEventArgs args) { }
	/// <summary>
	/// Somebody joined a channel.
	/// </summary>
	void OnIrcJoin(object sender, JoinEventArgs args) { }
	/// <summary>
	/// Somebody kicked somebody from a channel.
	/// </summary>
	void OnIrcKick(object sender, KickEventArgs args) { }
	/// <summary>
	/// Raised for each channel sent by the server.
	/// </summary>
	void OnIrcList(object sender, ListEventArgs args) { }
	/// <summary>
	/// Raised when the mode changes for a user.
	/// </summary>
	void OnIrcModeChange(object sender, IrcEventArgs args) { }
	/// <summary>
	/// Raised for each MOTD line sent by the server.
	/// </summary>
	void OnIrcMotd(object sender, MotdEventArgs args) { }
	/// <summary>
	/// Raised for each name (channel user) sent by the server.
	/// </summary>
	void OnIrcNames(object sender, NamesEventArgs args) { }
	/// <summary>
	/// Somebody changed his nickname.
	/// </summary>
	void OnIrcNickChange(object sender, NickChangeEventArgs args) { }
	/// <summary>
	/// Raised when the mode to the client is set to away.
	/// </summary>
	void OnIrcNowAway(object sender, IrcEventArgs args) { }
	/// <summary>
	/// This event is triggered when somebody opped another users or us.
	/// </summary>
	void OnIrcOp(object sender, OpEventArgs args) { }
	/// <summary>
	/// This event is triggered when somebody owner'ed another users or us.
	/// </summary>
	void OnIrcOwner(object sender, OwnerEventArgs args) { }
	/// <summary>
	/// Somebody left a channel.
	/// </summary>
	void OnIrcPart(object sender, PartEventArgs args) { }
	/// <summary>
	/// Server ping event.
	/// </summary>
	void OnIrcPing(object sender, PingEventArgs args) { }
	/// <summary>
	/// This event is triggered when server replys to a own ping request.
	/// </summary>
	void OnIrcPong(object sender, PongEventArgs args) { }
	/// <summary>
	/// Receives query actions.
	/// </summary>
	void OnIrcQueryAction(object sender, ActionEventArgs args) { }
	/// <summary>
	/// Receives queried messages from users.
	/// </summary>
	void OnIrcQueryMessage(object sender, IrcEventArgs args) { }
	/// <summary>
	/// Receives queried notices from users.
	/// </summary>
	void OnIrcQueryNotice(object sender, IrcEventArgs args) { }
	/// <summary>
	/// Somebody quits IRC. (That means he leaves all channel he joined before)
	/// </summary>
	void OnIrcQuit(object sender, QuitEventArgs args) { }
	/// <summary>
	/// Raised when a message is received, before it is processed by SmartIrc4net.
	/// </summary>
	void OnIrcRawMessage(object sender, IrcEventArgs args) { }
	/// <summary>
	/// Raised when a line has been received from the IRC server.
	/// </summary>
	void OnIrcReadLine(object sender, ReadLineEventArgs args) { }
	/// <summary>
	/// Registration process completed.
	/// </summary>
	void OnIrcRegistered(object sender, System.EventArgs args) { }
	/// <summary>
	/// This event is triggered when the topic of a channel is changed.
	/// </summary>
	void OnIrcTopic(object sender, TopicEventArgs args) { }
	/// <summary>
	/// This event is triggered when the topic of a channel is changed.
	/// </summary>
	void OnIrcTopicChange(object sender, TopicChangeEventArgs args) { }
	/// <summary>
	/// Raised when the client is no longer marked as away.
	/// </summary>
	void OnIrcUnAway(object sender, IrcEventArgs args) { }
	/// <summary>
	/// This event is triggered when somebody is un-banned in a channel.
	/// </summary>
	void OnIrcUnban(object sender, UnbanEventArgs args) { }
	/// <summary>
	/// This event notifies us when the ban-exceptionlist of a channel has been queried.
	/// </summary>
	void OnIrcUnBanException(object sender, UnbanEventArgs args) { }
	/// <summary>
	/// This event notifies us when the invite-exceptionlist of a channel has been queried.
	/// </summary>
	void OnIrcUnInviteException(object sender, UnbanEventArgs args) { }
	/// <summary>
	/// Raised when the mode of a user changes.
	/// </summary>
	void OnIrcUserModeChange(object sender, IrcEventArgs args) { }
	/// <summary>
	/// This event is triggered when somebody voiced another users or us.
	/// </summary>
	void OnIrcVoice(object sender, VoiceEventArgs args) { }
	/// <summary>
	/// Raised for each user sent by the server as reply to the WHO message.
	/// </summary>
	void OnIrcWho(object sender, WhoEventArgs args) { }
	/// <summary>
	/// Raised when a message is sent, before it is processed by SmartIrc4net.
	/// </summary>
	void OnIrcWriteLine(object sender, WriteLineEventArgs args) { }

	/// <summary>
	/// Sends QUIT so the listen thread can finish when the component goes away. If no connection is
	/// open, the call goes to the client anyway.
	/// </summary>
	void OnDestroy () {
		Disconnect ();
	}

	/// <summary>
	/// Gives every event at least one subscriber, the empty OnIrc methods, so the delegate fields
	/// are non-null when Update dispatches. Game listeners are added on top of these.
	/// </summary>
	void Start () {
		AutoConnectErrorAction += new AutoConnectErrorEventHandler(OnIrcAutoConnectError);
		AwayAction += new AwayEventHandler(OnIrcAway);
		BanAction += new BanEventHandler(OnIrcBan);
		BanExceptionAction += new BanEventHandler(OnIrcBanException);
		BounceAction += new BounceEventHandler(OnIrcBounce);
		ChannelActionAction += new ActionEventHandler(OnIrcChannelAction);
		ChannelActiveSyncedAction += new IrcEventHandler(OnIrcChannelActiveSynced);
		ChannelAdminAction += new ChannelAdminEventHandler(OnIrcChannelAdmin);
		ChannelMessageAction += new IrcEventHandler(OnIrcChannelMessage);
		ChannelModeChangeAction += new System.EventHandler<ChannelModeChangeEventArgs>(OnIrcChannelModeChange);
		ChannelNoticeAction += new IrcEventHandler(OnIrcChannelNotice);
		ChannelPassiveSyncedAction += new IrcEventHandler(OnIrcChannelPassiveSynced);
		ConnectedAction += new System.EventHandler(OnIrcConnected);
		ConnectingAction += new System.EventHandler(OnIrcConnecting);
		ConnectionErrorAction += new System.EventHandler(OnIrcConnectionError);
		CtcpReplyAction += new CtcpEventHandler(OnIrcCtcpReply);
		CtcpRequestAction += new CtcpEventHandler(OnIrcCtcpRequest);
		DeChannelAdminAction += new DeChannelAdminEventHandler(OnIrcDeChannelAdmin);
		DehalfopAction += new DehalfopEventHandler(OnIrcDehalfop);
		DeopAction += new DeopEventHandler(OnIrcDeop);
		DeownerAction += new DeownerEventHandler(OnIrcDeowner);
		DevoiceAction += new DevoiceEventHandler(OnIrcDevoice);
		DisconnectedAction += new System.EventHandler(OnIrcDisconnected);
		DisconnectingAction += new System.EventHandler(OnIrcDisconnecting);
		ErrorAction += new ErrorEventHandler(OnIrcError);
		ErrorMessageAction += new IrcEventHandler(OnIrcErrorMessage);
		HalfopAction += new HalfopEventHandler(OnIrcHalfop);
		InviteAction += new InviteEventHandler(OnIrcInvite);
		InviteExceptionAction += new BanEventHandler(OnIrcInviteException);
		JoinAction += new JoinEventHandler(OnIrcJoin);
		KickAction += new KickEventHandler(OnIrcKick);
		ListAction += new ListEventHandler(OnIrcList);
		ModeChangeAction += new IrcEventHandler(OnIrcModeChange);
		MotdAction += new MotdEventHandler(OnIrcMotd);
		NamesAction += new NamesEventHandler(OnIrcNames);
		NickChangeAction += new NickChangeEventHandler(OnIrcNickChange);
		NowAwayAction += new IrcEventHandler(OnIrcNowAway);
		OpAction += new OpEventHandler(OnIrcOp);
		OwnerAction += new OwnerEventHandler(OnIrcOwner);
		PartAction += new PartEventHandler(OnIrcPart);
		PingAction += new PingEventHandler(OnIrcPing);
		PongAction += new PongEventHandler(OnIrcPong);
		QueryActionAction += new ActionEventHandler(OnIrcQueryAction);
		QueryMessageAction += new IrcEventHandler(OnIrcQueryMessage);
		QueryNoticeAction += new IrcEventHandler(OnIrcQueryNotice);
		QuitAction += new QuitEventHandler(OnIrcQuit);
		RawMessageAction += new IrcEventHandler(OnIrcRawMessage);
		ReadLineAction += new ReadLineEventHandler(OnIrcReadLine);
		RegisteredAction += new System.EventHandler(OnIrcRegistered);
		TopicAction += new TopicEventHandler(OnIrcTopic);
		TopicChangeAction += new TopicChangeEventHandler(OnIrcTopicChange);
		UnAwayAction += new IrcEventHandler(OnIrcUnAway);
		UnbanAction += new UnbanEventHandler(OnIrcUnban);
		UnBanExceptionAction += new UnbanEventHandler(OnIrcUnBanException);
		UnInviteExceptionAction += new UnbanEventHandler(OnIrcUnInviteException);
		UserModeChangeAction += new IrcEventHandler(OnIrcUserModeChange);
		VoiceAction += new VoiceEventHandler(OnIrcVoice);
		WhoAction += new WhoEventHandler(OnIrcWho);
		WriteLineAction += new WriteLineEventHandler(OnIrcWriteLine);
	}
}
