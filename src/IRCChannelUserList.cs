/*
 * Each frame, lists the users from the channel's last polled snapshot in the Text on this object,
 * one per line, and marks guests and operators.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using Meebey.SmartIrc4net;

public class IRCChannelUserList : OnIRCChannelBase 
{
    Text Text
    {
        get
        {
            return gameObject.GetComponent<Text>();
        }
    }

    /// <summary>
    /// A nick starting with "guest" in any case gets "~", and an operator then also gets "*". An
    /// operator named "GuestBob" becomes "~*GuestBob".
    /// </summary>
    string GetUserText(ChannelUser user)
    {
        string result = string.Empty;

        if(user.Nick.ToLower().StartsWith("guest"))
        {
            result += "~";
        }

        if (user.IsOp)
            result += "*";

        result += user.Nick;
        return result;
    }

    string GetChannelText()
    {
        // Empty until the channel controller's first poll has filled ChannelInfo.
        if(Channel.ChannelInfo == null)
        {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder();

        foreach(ChannelUser user in Channel.ChannelInfo.Users.Values)
        {
            string userText = GetUserText(user);
            builder.Append(userText);
            // Every entry ends with a newline, including the last one.
            builder.Append("\n");
        }

        return builder.ToString();
    }

    void UpdateText()
    {
        Text text = Text;

        if (Channel != null)
        {
            text.text = GetChannelText();
        }
        else
        {
            text.text = string.Empty;
        }
    }

    void Update()
    {
        UpdateText();
    }
}
