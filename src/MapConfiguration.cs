/// <summary>
/// A battle map: its ident (used in campaign levels), the label shown in menus and the scene
/// that holds it.
/// </summary>
public class MapConfiguration
{
    public string Ident { get; private set; }
    public string Label { get; private set; }
    public string SceneName { get; private set; }

    public MapConfiguration(string ident, string label, string sceneName)
    {
        Ident = ident;
        Label = label;
        SceneName = sceneName;
    }
}
