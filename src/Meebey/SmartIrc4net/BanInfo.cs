/*
 * Read-only channel and mask created only by Parse, which takes them from items 3 and 4 of the raw
 * message array.
 */
namespace Meebey.SmartIrc4net
{
    public class BanInfo
    {
        string f_Channel;
        string f_Mask;

        BanInfo()
        {
        }

        public string Channel
        {
            get
            {
                return f_Channel;
            }
        }

        public string Mask
        {
            get
            {
                return f_Mask;
            }
        }

        public static BanInfo Parse(IrcMessageData data)
        {
            // Needs at least five items in RawMessageArray, or the index lookup fails.
            return new BanInfo
            {
                f_Channel = data.RawMessageArray[3],
                f_Mask = data.RawMessageArray[4],
            };
        }
    }
}
