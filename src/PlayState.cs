/// <summary>
/// Which kind of play GameManager is in; chooses the sandbox or campaign editors.
/// </summary>
public enum PlayState
{
    Initializing,
    Sandbox,
    Campaign,
    Multiplayer
}
