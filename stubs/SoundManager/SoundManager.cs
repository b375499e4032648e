// Stand-in for DigitalRuby's SoundManager: the game only imports its namespace (src/PlayEffectAction.cs) and
// uses none of its types, so the namespace holds a single internal placeholder.
namespace DigitalRuby.SoundManagerNamespace
{
    internal static class SoundManagerPlaceholder { }
}
