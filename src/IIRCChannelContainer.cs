/// <summary>
/// Anything that points at one chat channel: the channel itself, a tab, the tab switcher (the current
/// channel) or a widget that follows one of those.
/// </summary>
public interface IIRCChannelContainer
{
    bool HasChannel { get; }
    string ChannelName { get; }
    IRCChannelController Channel { get; }
}
