/// <summary>
/// Music played by AudioManager for a scene. MainMenu is the default (0), so a scene loaded
/// without a pending theme, such as the first scene outside Init, gets the menu music.
/// </summary>
public enum MusicTheme
{
    MainMenu,
    Battle,
    NoMusic
}
