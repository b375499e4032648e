/*
 * Splits a channel mode string into one change record per mode letter. Each record carries the
 * current + or - action and, for letters that take one, the next parameter from the
 * space-separated list. The ChannelModeMap decides which letters consume a parameter.
 */
using System.Collections.Generic;

namespace Meebey.SmartIrc4net
{
    public class ChannelModeChangeInfo
    {
        public ChannelModeChangeInfo()
        {
        }

        public ChannelModeChangeAction Action
        {
            get;
            private set;
        }

        public ChannelMode Mode
        {
            get;
            private set;
        }

        public char ModeChar
        {
            get;
            private set;
        }

        public string Parameter
        {
            get;
            private set;
        }

        public static List<ChannelModeChangeInfo> Parse(ChannelModeMap modeMap,
            string target, string mode, string modeParameters)
        {
            if (modeMap == null) throw new System.ArgumentNullException("modeMap");
            if (target == null) throw new System.ArgumentNullException("target");
            if (mode == null) throw new System.ArgumentNullException("mode");
            if (modeParameters == null) throw new System.ArgumentNullException("modeParameters");

            var result = new List<ChannelModeChangeInfo>();
            // With no leading sign, letters count as being set.
            var action = ChannelModeChangeAction.Set;
            var modeParams = modeParameters.Split(' ');
            var modeParamEnum = modeParams.GetEnumerator();
            // Advanced once so Current holds the first parameter. An empty modeParameters splits
            // into one empty string, and reading Current after the last parameter has been used
            // throws InvalidOperationException.
            modeParamEnum.MoveNext();

            foreach (char modeChar in mode)
            {
                switch (modeChar)
                {
                    case '+':
                        action = ChannelModeChangeAction.Set;
                        break;

                    case '-':
                        action = ChannelModeChangeAction.Unset;
                        break;

                    default:
                        ChannelModeInfo modeInfo = null;
                        modeMap.TryGetValue(modeChar, out modeInfo);
                        if (modeInfo == null)
                        {
                            // Letters missing from the map are assumed to always take a parameter.
                            modeInfo = new ChannelModeInfo((ChannelMode)modeChar, ChannelModeHasParameter.Always);
                        }

                        string parameter = null;
                        var modeChange = modeInfo.Mode;
                        // A letter whose code is not a ChannelMode member is reported as Unknown,
                        // while ModeChar keeps the raw letter.
                        if (!System.Enum.IsDefined(typeof(ChannelMode), modeChange))
                        {
                            modeChange = ChannelMode.Unknown;
                        }

                        // A letter consumes a parameter unless it never takes one, or takes one
                        // only when set and is being unset. With the default map, "+kl-l key 10"
                        // gives k with key, l with 10, then l unset with no parameter.
                        if (modeInfo.HasParameter != ChannelModeHasParameter.Never &&
                            !(modeInfo.HasParameter == ChannelModeHasParameter.OnlySet &&
                              action == ChannelModeChangeAction.Unset))
                        {
                            parameter = (string)modeParamEnum.Current;
                            modeParamEnum.MoveNext();
                        }

                        result.Add(new ChannelModeChangeInfo
                        {
                            Action = action,
                            Mode = modeChange,
                            ModeChar = modeChar,
                            Parameter = parameter,
                        });
                        break;
                }
            }
            return result;
        }
    }
}
