/*
 * Rebuilds a Text component every frame from the message list of its Channel, filtering and
 * formatting each message. Pattern strings are compiled to regexes in Awake. Temporary messages
 * gather in a trailing block that is shown only until the next regular message arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Meebey.SmartIrc4net;


public class IRCChannelText : OnIRCChannelBase {

	private Text Text
	{
		get
		{
			return gameObject.GetComponent<Text> ();
		}
	}

	public string[] ExcludeMessagePatterns;

	public Regex[] ExcludeMessageRegexps;

	public ReceiveType[] ExcludeTypes;

	public string[] TemporaryMessagePatterns;
	
	public Regex[] TemporaryMessageRegexps;
	
	public ReceiveType[] TemporaryTypes;

	public ReceiveType[] GeneralTypes;

	// Use this for initialization
	void Start ()
	{
		Text.text = string.Empty;
	}

	private bool IsTemporaryMessage(IrcEventArgs args)
	{
		if (args.Data.Message == null) {
			return false;
		}
		if (TemporaryTypes.Contains (args.Data.Type)) {
			return true;
		}
		
		// A match must be longer than zero characters to count, so a pattern that only matches
		// empty text never marks a message as temporary.
		if (TemporaryMessageRegexps.Any ((p) => p.Match (args.Data.Message).Length > 0)) {
			return true;
		}
		
		return false;
	}
	private string GetMessageText(IrcEventArgs args)
	{
		if (args.Data.Message == null) {
			return null;
		}
		if (ExcludeTypes.Contains (args.Data.Type)) {
			return null;
		}

		// Same rule as for temporary patterns: a zero-length match does not exclude a message.
		if (ExcludeMessageRegexps.Any ((p) => p.Match(args.Data.Message).Length > 0) ){
			return null;
		}


		string text = string.Empty;
		// Example: a general-type message "joined" becomes "* joined", a message "hi" from nick
		// "bob" becomes "bob: hi", and a message with no nick stays "hi".
		if (GeneralTypes.Contains (args.Data.Type)) {
			text = "* ";
		} else if (args.Data.Nick != null && args.Data.Nick.Length > 0) {
			text = args.Data.Nick + ": ";
		} 
		text += args.Data.Message;
		return text;
	}

	private string GetChannelText()
	{
		IRCChannelController channel_ = Channel;
		StringBuilder result = new StringBuilder();
		StringBuilder suffix = new StringBuilder();
		foreach (IrcEventArgs args in channel_.Messages) {
			string text = GetMessageText(args);
			if (text != null) {
				if (IsTemporaryMessage(args)) {
					suffix.Append(text);
					suffix.Append("\n");
				} else {
					result.Append (text);
					result.Append ("\n");
					// Example: the sequence regular A, temporary T1, regular B, temporary T2
					// renders as "A\nB\nT2\n", because B discards T1.
					suffix.Length = 0;
				}
			}
		}
		result.Append (suffix);
		return result.ToString ();
	}
	
	void Awake ()
	{
		// Both pattern arrays must be non-null, and an invalid pattern makes the Regex constructor
		// throw ArgumentException here.
		ExcludeMessageRegexps = ExcludeMessagePatterns.Select (p => new Regex(p)).ToArray ();
		TemporaryMessageRegexps = TemporaryMessagePatterns.Select (p => new Regex(p)).ToArray ();
	}
	
	private void UpdateText()
	{
		if (Channel != null) {
			Text.text = GetChannelText();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateText();
	}
}
