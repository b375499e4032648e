/*
 * Handles IRC startup: it connects in Start, logs in when the connected event fires, and joins
 * each default channel once registration is reported. The IRCManager field is set through
 * ComponentReference.Init in Awake, which Unity runs before OnEnable subscribes to its events.
 */
using UnityEngine;

public class IRCAutoConnect : MonoBehaviour {

	public string[] DefaultChannels;

	[ComponentReference]
	private IRCManager IRCManager;

	// Use this for initialization
	void Start () {
		IRCManager.Connect ();
	}

	private void OnIrcConnected(object sender, System.EventArgs args)
	{
		IRCManager.Login ();
	}
	
	private void OnIrcRegistered(object sender, System.EventArgs args)
	{
		foreach(string channel in DefaultChannels) {
			IRCManager.JoinChannel(channel);
		}
	}

	private void OnEnable() {
		IRCManager.ConnectedAction += new System.EventHandler(this.OnIrcConnected);
		IRCManager.RegisteredAction += new System.EventHandler(this.OnIrcRegistered);
	}
	
	private void OnDisable() {
		// Unsubscribing with a new delegate works because delegates with the same target and
		// method compare equal.
		IRCManager.ConnectedAction -= new System.EventHandler(this.OnIrcConnected);
		IRCManager.RegisteredAction -= new System.EventHandler(this.OnIrcRegistered);
	}

	public void Awake()
	{
		ComponentReference.Init (this);
	}
}
