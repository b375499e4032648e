/*
 * Each frame, renders Pattern as a StringTemplate with angle-bracket syntax and writes the result
 * into the Text on the same object. Pattern can use the attributes channel, private_message and
 * user_count. An empty string is shown when there is no channel.
 */
using Antlr3.ST;
using Antlr3.ST.Language;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Updates a Text component with the channel's title.
/// </summary>
public class IRCChannelTitle : OnIRCChannelBase
{
	public string Pattern = "<channel><if(user_count)> (<user_count>)<endif>";
	
    Text Text
	{
    	get
    	{
    		return gameObject.GetComponent<Text>();
    	}
    }

    void UpdateText()
    {
		if (Channel == null)
		{
			Text.text = string.Empty;
		}
		else
		{
			// Private conversations are shown with an @ prefix, for example "@alice".
			string channelName = (Channel.PrivateMessage) ? "@" + ChannelName : ChannelName;

			// The template is parsed again every frame, so changes to Pattern at runtime show up
			// at once.
			StringTemplate template = new StringTemplate(Pattern, typeof(AngleBracketTemplateLexer));
			template.SetAttribute("channel", channelName);
			template.SetAttribute("private_message", Channel.PrivateMessage);
			template.SetAttribute("user_count", Channel.UserCount);

			Text.text = template.ToString();
		}
    }

    void Update()
    {
        UpdateText();
    }
}
