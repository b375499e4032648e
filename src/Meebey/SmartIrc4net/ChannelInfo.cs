/*
 * Immutable record of a channel name, its user count and topic, constructed only inside the
 * assembly.
 */
namespace Meebey.SmartIrc4net
{
	public class ChannelInfo
	{
		string	f_Channel;
		int 	f_UserCount;
		string	f_Topic;

        internal ChannelInfo(string channel, int userCount , string topic)
        {
			f_Channel = channel;
			f_UserCount = userCount;
			f_Topic = topic;
		}
				
		public string Channel
		{
			get {
				return f_Channel;
			}
		}
		
		public int UserCount
		{
			get {
				return f_UserCount;
			}
		}
		
		public string Topic
		{
			get {
				return f_Topic;
			}
		}
	}
}
