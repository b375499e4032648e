/*
 * Sends the input field's text to the current channel and clears the field, but ignores empty
 * input and does nothing when there is no channel.
 */
using UnityEngine;
using UnityEngine.UI;

public class IRCMessageAction : OnIRCChannelBase
{
    public InputField InputField;

    public void Action()
    {
        string text = InputField.text;

        if (Channel != null && text != null && text.Length > 0)
        {
            Channel.SendIRCMessage(text);
            InputField.text = string.Empty;
        }
    }
}
