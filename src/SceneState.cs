/// <summary>
/// Which screen GameManager is on; GoBack and OnSceneLoaded decide from it.
/// </summary>
public enum SceneState
{
    Initializing,
    InEditor,
    InGamePlay,
    MainMenu,
    CampaignLevelMenu,
    CampaignFactionMenu,
    Options,
    Stats,
    MultiplayerLobby,
    MultiplayerLogin
}
