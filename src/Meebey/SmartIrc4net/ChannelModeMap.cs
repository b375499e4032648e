/*
 * Maps each channel mode letter to its ChannelMode and to whether it takes a parameter, read from
 * four comma-separated groups of letters; the parameterless constructor uses a built-in list.
 */
using System.Collections.Generic;

namespace Meebey.SmartIrc4net
{
    public class ChannelModeInfo
    {
        public ChannelModeInfo(ChannelMode mode, ChannelModeHasParameter hasParameter)
        {
            Mode = mode;
            HasParameter = hasParameter;
        }

        public ChannelMode Mode
        {
            get;
            set;
        }

        public ChannelModeHasParameter HasParameter
        {
            get;
            set;
        }
    }

    public class ChannelModeMap : Dictionary<char, ChannelModeInfo>
    {
        public ChannelModeMap()
            : this("oqahvbeI,k,l,imnpstr")
        {
        }

        public ChannelModeMap(string channelModes)
        {
            Parse(channelModes);
        }

        public void Parse(string channelModes)
        {
            // Needs at least three commas, otherwise indexing the split result throws; groups
            // beyond the fourth are ignored.
            var typeA = channelModes.Split(',')[0];
            var typeB = channelModes.Split(',')[1];
            var typeC = channelModes.Split(',')[2];
            var typeD = channelModes.Split(',')[3];

            foreach (var mode in typeA)
            {
                // Later assignments overwrite earlier ones, so a letter in two groups keeps the
                // last group's setting, and Parse on an existing map updates listed letters
                // without removing others. With the default list, o and k always take a parameter,
                // l takes one only when set, and i never does.
                this[mode] = new ChannelModeInfo((ChannelMode)mode, ChannelModeHasParameter.Always);
            }
            foreach (var mode in typeB)
            {
                this[mode] = new ChannelModeInfo((ChannelMode)mode, ChannelModeHasParameter.Always);
            }
            foreach (var mode in typeC)
            {
                this[mode] = new ChannelModeInfo((ChannelMode)mode, ChannelModeHasParameter.OnlySet);
            }
            foreach (var mode in typeD)
            {
                this[mode] = new ChannelModeInfo((ChannelMode)mode, ChannelModeHasParameter.Never);
            }
        }
    }
}
