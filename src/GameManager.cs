/*
 * Acts as one long-lived game manager that tracks which screen the game is on (SceneState) and
 * which mode it is in (PlayState: sandbox, campaign or multiplayer). It drives every scene change
 * and owns four spawn-map editors, one red and one blue for sandbox and for campaign, plus the
 * campaign level table, saved campaign progress and per-round battle statistics. Awake builds the
 * map and level tables, hooks the scene-loaded event, runs the Init steps in order and then
 * derives state from whichever scene is active. Each GoTo method sets the new state and then calls
 * ChangeScene, which raises SceneLoading and stores the pending music. OnSceneLoaded plays that
 * music, clears the flag and starts or stops gameplay controls. Finished rounds come back through
 * GamePlayEnded, which replays the series, unlocks and saves campaign progress, or routes to stats
 * and menus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Cached manager object, filled lazily by InstanceObject; Unity's overloaded == makes a
    /// destroyed cached object read as null, so a fresh lookup follows.
    /// </summary>
    private static GameObject _Instance;

    /// <summary>
    /// Builds a bare root object with exactly the name InstanceObject searches for. Unity runs
    /// Awake during AddComponent on an active object, so all Init steps have already run when
    /// Brushes is set to an empty array on the next line.
    /// </summary>
    public static GameObject CreateGameManager()
    {
        GameObject go = new GameObject();
        go.name = "GameManager";
        GameManager gameManager = go.AddComponent<GameManager>();
        gameManager.Brushes = new List<BrushAssignment>().ToArray();
        return go;
    }

    /// <summary>
    /// Lookup order is: cached reference, then a scene search by the name "GameManager", then a new
    /// object. Any scene-placed object with that name is therefore adopted, whether or not it
    /// carries this component.
    /// </summary>
    public static GameObject InstanceObject
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = GameObject.Find("GameManager");

                if (_Instance == null)
                {
                    _Instance = CreateGameManager();
                }
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Calls GetComponent on every access; it returns null if the object found by name has no
    /// GameManager component.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            return InstanceObject.GetComponent<GameManager>();
        }
    }

    /// <summary>
    /// Fallback save name used by the sandbox save and load methods when they are given an empty
    /// name.
    /// </summary>
    public static string DefaultSaveGame = "Sandbox";

    private bool _IsAdmin = false;
    public bool IsAdmin { get { return _IsAdmin; } private set { _IsAdmin = value; } }

    /// <summary>
    /// Raises MaxLevel for both teams to the number of configured levels, so LevelUnlocked passes
    /// for every level. With ten red levels, red MaxLevel becomes 10. The raised values are not
    /// written to the progress file here; they are saved only when a later call saves progress.
    /// </summary>
    public void ActivateAdmin()
    {
        IsAdmin = true;
        var redCampaignProgress = GetCampaignProgressForTeam(GameTeam.TeamRed);
        redCampaignProgress.MaxLevel = GetCampaignCountForTeam(GameTeam.TeamRed);
        var blueCampaignProgress = GetCampaignProgressForTeam(GameTeam.TeamBlue);
        blueCampaignProgress.MaxLevel = GetCampaignCountForTeam(GameTeam.TeamBlue);
    }

    /// <summary>
    /// PlayState picks which pair of map objects and editors the Current* properties return.
    /// SceneState drives GoBack, InGamePlay and the controls sync in OnSceneLoaded.
    /// </summary>
    public PlayState PlayState;
    public SceneState SceneState;
    public CampaignState CampaignState;
    public GameProgress GameProgress;

    /// <summary>
    /// Each map object carries a SpawnMapEditor; InitMap creates any that were not assigned in the
    /// inspector.
    /// </summary>
    public GameObject RedSandboxMapObject;
    public GameObject BlueSandboxMapObject;

    public GameObject RedCampaignMapObject;
    public GameObject BlueCampaignMapObject;

    /// <summary>
    /// Keyed by team and level number, levels 1 to 10 per team as built in Awake. Every lookup
    /// builds a new CampaignLevel, so it finds an entry only if keys compare by team and level
    /// value.
    /// </summary>
    private Dictionary<CampaignLevel, LevelConfiguration> CampaignConfig;

    /// <summary>
    /// Set by ChangeScene and used and reset by OnSceneLoaded, so the music starts only once the
    /// new scene exists.
    /// </summary>
    private bool PendingMusicThemePaused;
    private MusicTheme PendingMusicTheme;

    /// <summary>
    /// Position in MapConfig of the battle map used when DoGamePlay runs in sandbox mode.
    /// </summary>
    public int SandboxMapIndex = 0;
    /// <summary>
    /// Read only by InitGame when the first scene is Init: true loads the sandbox at once, false
    /// opens the main menu after three seconds.
    /// </summary>
    public bool GoToSandboxOnInit = true;
    /// <summary>
    /// Key into a level's difficulty table. GoToCampaignLevel indexes that table directly, so this
    /// value must exist there for every level that gets started.
    /// </summary>
    public DifficultyLevel CurrentDifficulty = DifficultyLevel.Hard;
    /// <summary>
    /// Ident resolved to SandboxMapIndex at the end of Awake.
    /// </summary>
    public string DefaultSandboxMap = "SnowyPlain";
    /// <summary>
    /// Number of rounds in one series; GamePlayEnded compares the current round against it.
    /// </summary>
    private int _SandboxPlayCount = 1;
    private bool _SandboxSuperSpeed = false;
    /// <summary>
    /// Chooses between showing the GamePlayStats scene after a series and returning straight to the
    /// editor or menu.
    /// </summary>
    public bool ShowStatsScreen = true;
    public string SandboxSaveGame = DefaultSaveGame;
    /// <summary>
    /// One entry per finished round of the current series; GoToGamePlay replaces it with an empty
    /// list.
    /// </summary>
    public List<GamePlayStats> CurrentGamePlayStats;


    /// <summary>
    /// Pairs a placement brush with the unit it spawns; Serializable lets Unity store the Brushes
    /// array on this component.
    /// </summary>
    [Serializable]
    public struct BrushAssignment
    {
        public SpawnMapBrush Brush;
        public SpawnableUnit Unit;
    }
    /// <summary>
    /// Each Unit is registered in InitBrushes, and the Brush parts are handed to FromSpawnMap
    /// whenever a save is loaded into an editor.
    /// </summary>
    public BrushAssignment[] Brushes;

    /// <summary>
    /// Fetches the editor component anew on each call; the four editor properties below all go
    /// through here.
    /// </summary>
    SpawnMapEditor GetSpawnMapEditor(GameObject obj)
    {
        return obj.GetComponent<SpawnMapEditor>();
    }

    public SpawnMapEditor RedSandboxMapEditor
    {
        get
        {
            return GetSpawnMapEditor(RedSandboxMapObject);
        }
    }

    public SpawnMapEditor BlueSandboxMapEditor
    {
        get
        {
            return GetSpawnMapEditor(BlueSandboxMapObject);
        }
    }

    public SpawnMapEditor RedCampaignMapEditor
    {
        get
        {
            return GetSpawnMapEditor(RedCampaignMapObject);
        }
    }

    public SpawnMapEditor BlueCampaignMapEditor
    {
        get
        {
            return GetSpawnMapEditor(BlueCampaignMapObject);
        }
    }

    /// <summary>
    /// Any PlayState other than Campaign, including Sandbox, Multiplayer and Initializing, falls
    /// back to the sandbox objects; the same rule holds for the three properties that follow.
    /// </summary>
    public GameObject CurrentRedMapObject
    {
        get
        {
            return (PlayState == PlayState.Campaign) ? RedCampaignMapObject : RedSandboxMapObject;
        }
    }

    public GameObject CurrentBlueMapObject
    {
        get
        {
            return (PlayState == PlayState.Campaign) ? BlueCampaignMapObject : BlueSandboxMapObject;
        }
    }

    public SpawnMapEditor CurrentRedMapEditor
    {
        get
        {
            return (PlayState == PlayState.Campaign) ? RedCampaignMapEditor : RedSandboxMapEditor;
        }
    }

    public SpawnMapEditor CurrentBlueMapEditor
    {
        get
        {
            return (PlayState == PlayState.Campaign) ? BlueCampaignMapEditor : BlueSandboxMapEditor;
        }
    }

    /// <summary>
    /// Takes a SpawnMap snapshot of the red editor selected by PlayState at the moment of the call.
    /// </summary>
    public SpawnMap GetCurrentRedMap()
    {
        return CurrentRedMapEditor.ToSpawnMap();
    }

    public SpawnMap GetCurrentBlueMap()
    {
        return CurrentBlueMapEditor.ToSpawnMap();
    }

    /// <summary>
    /// Empties both sandbox editors; InitMap calls this at startup.
    /// </summary>
    void ClearSandbox()
    {
        RedSandboxMapEditor.Clear();
        BlueSandboxMapEditor.Clear();
    }

    void ClearCampaign()
    {
        RedCampaignMapEditor.Clear();
        BlueCampaignMapEditor.Clear();
    }

    /// <summary>
    /// Derives SceneState and PlayState from the active scene's name, so state matches whichever
    /// scene was loaded first. Scene names not listed here leave the Initializing values set by
    /// InitState.
    /// </summary>
    public void InitGame()
    {
        var sceneName = SceneManager.GetActiveScene().name;
        // Init is the start-up scene: it either loads the sandbox at once or opens the main menu
        // after a real-time delay.
        if (sceneName == "Init")
        {
            // We still prepare to do everything from the beginning
            if (GoToSandboxOnInit)
            {
                GoToSandbox();
            }
            else
            {
                // In final game this means the menu
                StartCoroutine(GoToMainMenuDelay(3.0f));
            }
        }
        else if (sceneName == "Sandbox")
        {
            SceneState = SceneState.InEditor;
            PlayState = PlayState.Sandbox;
        }
        else if (sceneName.Substring(0, "MainGame".Length) == "MainGame")
        {
            // The prefix test covers every battle scene in MapConfig, such as MainGameNew7 or
            // MainGameFlat. Starting in one of them counts as round 1 of a sandbox series and
            // starts the controls directly.
            SceneState = SceneState.InGamePlay;
            PlayState = PlayState.Sandbox; // We throw the debugger into the sandbox
            CurrentSandboxPlay = 1;

            GameControlsManager.Instance.OnGamePlayStart();
        }
        else if (sceneName == "MainMenu")
        {
            SceneState = SceneState.MainMenu;
        }
        else if (sceneName == "GermanCampaignLevelMenu")
        {
            // German scenes map to TeamBlue and Soviet scenes to TeamRed, the same pairing the
            // GoTo methods use.
            CampaignState.Team = GameTeam.TeamBlue;
            SceneState = SceneState.CampaignLevelMenu;
            PlayState = PlayState.Campaign;
        }
        else if (sceneName == "SovietCampaignLevelMenu")
        {
            CampaignState.Team = GameTeam.TeamRed;
            SceneState = SceneState.CampaignLevelMenu;
            PlayState = PlayState.Campaign;
        }
        else if (sceneName == "CampaignFactionMenu")
        {
            SceneState = SceneState.CampaignFactionMenu;
            PlayState = PlayState.Campaign;
        }
        else if (sceneName == "OptionsMenu")
        {
            SceneState = SceneState.Options;
        }
        else if (sceneName == "GermanCampaignEditor")
        {
            CampaignState.Team = GameTeam.TeamBlue;
            SceneState = SceneState.InEditor;
            PlayState = PlayState.Campaign;
        }
        else if (sceneName == "SovietCampaignEditor")
        {
            CampaignState.Team = GameTeam.TeamRed;
            SceneState = SceneState.InEditor;
            PlayState = PlayState.Campaign;
        }
        else if (sceneName == "GamePlayStats")
        {
            SceneState = SceneState.Stats;
            PlayState = PlayState.Sandbox;
        }
        else if ((sceneName == "MultiplayerLobby") || (sceneName == "MultiplayerPlaceholder"))
        {
            SceneState = SceneState.MultiplayerLobby;
            PlayState = PlayState.Multiplayer;
        }
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so the delay runs even when the game is
    /// paused or sped up.
    /// </summary>
    public System.Collections.IEnumerator GoToMainMenuDelay(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        GoToMainMenu();
    }

    /// <summary>
    /// Ignored while a load is in flight; SceneLoading is cleared only in OnSceneLoaded.
    /// </summary>
    public void GoToMainMenu()
    {
        if (SceneLoading) return;
        SceneState = SceneState.MainMenu;

        ChangeScene("MainMenu", MusicTheme.MainMenu);
    }

    /// <summary>
    /// Resets sandbox gameplay settings and the play count to 1 before loading, so each return to
    /// the sandbox starts from single-round defaults.
    /// </summary>
    public void GoToSandbox()
    {
        if (SceneLoading) return;
        GamePlayManager.Instance.ResetSandboxSettings();
        SandboxPlayCount = 1;
        SceneState = SceneState.InEditor;
        PlayState = PlayState.Sandbox;

        ChangeScene("Sandbox", MusicTheme.MainMenu);
    }

    /// <summary>
    /// Returns null when no round has finished yet, otherwise the most recent round.
    /// </summary>
    public GamePlayStats LastGamePlayStats
    {
        get
        {
            return (CurrentGamePlayStats.Count == 0) ? null : CurrentGamePlayStats.Last();
        }
    }

    /// <summary>
    /// Finds the team's progress entry with a linear search. If there is none, it adds one starting
    /// at level 1 to GameProgress, so even read-only callers can grow the list. The new entry
    /// reaches disk only when progress is next saved.
    /// </summary>
    public CampaignProgress GetCampaignProgressForTeam(GameTeam team)
    {
        foreach (var progress in GameProgress.CampaignProgress)
        {
            if (progress.Team == team)
            {
                return progress;
            }
        }

        CampaignProgress newProgress = new CampaignProgress();
        newProgress.Team = team;
        newProgress.MaxLevel = 1;
        GameProgress.CampaignProgress.Add(newProgress);
        return newProgress;
    }

    /// <summary>
    /// Counts the table entries for the team, which is 10 for each team here. Callers treat this
    /// count as the highest level number, which holds because levels are numbered 1 to count
    /// without gaps.
    /// </summary>
    public int GetCampaignCountForTeam(GameTeam team)
    {
        int levelCount = 0;
        foreach (var level in CampaignConfig)
        {
            if (level.Key.Team == team)
            {
                levelCount++;
            }
        }
        return levelCount;
    }

    /// <summary>
    /// Relocks everything but level 1 for the current team, deselects the level and writes the
    /// Progress file at once. Team.Value throws if no team is set.
    /// </summary>
    public void CampaignStartOver()
    {
        var progress = GetCampaignProgressForTeam(CampaignState.Team.Value);
        progress.MaxLevel = 1;
        CampaignState.CurrentLevel = 0;

        var saveManager = SaveManager.Instance;
        saveManager.SaveProgress(saveManager.Path + "/Progress", new ProgressSave(GameProgress));
    }

    /// <summary>
    /// Sandbox returns to the editor. In a campaign the last round's winner decides: a player win
    /// on the final level (CurrentLevel equal to the level count, e.g. 10 of 10) leads to the
    /// faction menu, any other win leads to the level menu, and a loss or draw returns to the
    /// editor.
    /// </summary>
    public void CloseStats()
    {
        if (SceneLoading) return;

        if (PlayState == PlayState.Sandbox)
        {
            GoToSandbox();
        }
        else
        {
            // Reads the most recent round, the same one GamePlayEnded just judged.
            var winner = CurrentGamePlayStats.Last().Winner;
            if (winner == CampaignState.Team)
            {
                int playerTeamLevelCount = GetCampaignCountForTeam(CampaignState.Team.Value);
                if (CampaignState.CurrentLevel == playerTeamLevelCount)
                {
                    // Last campaign level, switch faction
                    GoToCampaignFactionMenu();
                }
                else
                {
                    // More levels coming up, show campaign menu
                    GoToCampaignLevelMenu();
                }
            }
            else
            {

                GoToCampaignEditor();
            }
        }
    }

    /// <summary>
    /// A unit is available unless the current level lists it in ExcludedUnits. An unconfigured
    /// level, such as level 0 right after InitCampaign, counts as locked; with no team set,
    /// CurrentCampaignLevel throws.
    /// </summary>
    public bool UnitUnlocked(SpawnableUnitIdent unit)
    {
        if (!CampaignConfig.ContainsKey(CurrentCampaignLevel)) return false;

        LevelConfiguration config = CampaignConfig[CurrentCampaignLevel];
        return !config.ExcludedUnits.Contains(unit);
    }

    /// <summary>
    /// A level is unlocked when it lies between 1 and the team's level count and is at most
    /// MaxLevel. With MaxLevel 3, levels 1 to 3 pass, 4 fails, and 0 or 11 fail the range checks.
    /// Calling this may add a progress entry for the team.
    /// </summary>
    public bool LevelUnlocked(int level)
    {
        if (CampaignState.Team == null) return false;

        int playerTeamLevelCount = GetCampaignCountForTeam(CampaignState.Team.Value);
        if (level < 1) return false;
        if (level > playerTeamLevelCount) return false;

        var progress = GetCampaignProgressForTeam(CampaignState.Team.Value);
        if (CampaignState == null || progress.MaxLevel < level)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Also resets the play count, so a campaign round following this menu is a single round.
    /// </summary>
    public void GoToCampaignFactionMenu()
    {
        if (SceneLoading) return;
        SandboxPlayCount = 1;
        SceneState = SceneState.CampaignFactionMenu;
        PlayState = PlayState.Campaign;

        ChangeScene("CampaignFactionMenu", MusicTheme.MainMenu);
    }

    /// <summary>
    /// Both multiplayer methods load the same scene and differ only in SceneState, which GoBack
    /// treats alike.
    /// </summary>
    public void GoToMultiplayerLogin()
    {
        if (SceneLoading) return;
        SandboxPlayCount = 1;
        SceneState = SceneState.MultiplayerLogin;
        PlayState = PlayState.Multiplayer;

        ChangeScene("MultiplayerPlaceholder", MusicTheme.MainMenu);
    }

    public void GoToMultiplayerLobby()
    {
        if (SceneLoading) return;
        SandboxPlayCount = 1;
        SceneState = SceneState.MultiplayerLobby;
        PlayState = PlayState.Multiplayer;

        ChangeScene("MultiplayerPlaceholder", MusicTheme.MainMenu);
    }

    /// <summary>
    /// Any team other than TeamBlue, including none, goes to the Soviet menu, which then sets the
    /// team to TeamRed.
    /// </summary>
    public void GoToCampaignLevelMenu()
    {
        if (CampaignState.Team == GameTeam.TeamBlue)
        {
            GoToGermanCampaignLevelMenu();
        }
        else
        {
            GoToSovietCampaignLevelMenu();
        }
    }

    /// <summary>
    /// Sets the team explicitly, so calling this directly from a menu also fixes which side the
    /// player controls.
    /// </summary>
    public void GoToGermanCampaignLevelMenu()
    {
        if (SceneLoading) return;
        SandboxPlayCount = 1;
        SceneState = SceneState.CampaignLevelMenu;
        CampaignState.Team = GameTeam.TeamBlue;
        PlayState = PlayState.Campaign;
        ChangeScene("GermanCampaignLevelMenu", MusicTheme.MainMenu);
    }

    public void GoToSovietCampaignLevelMenu()
    {
        if (SceneLoading) return;
        SandboxPlayCount = 1;
        SceneState = SceneState.CampaignLevelMenu;
        CampaignState.Team = GameTeam.TeamRed;
        PlayState = PlayState.Campaign;
        ChangeScene("SovietCampaignLevelMenu", MusicTheme.MainMenu);
    }

    public void GoToOptions()
    {
        if (SceneLoading) return;
        SceneState = SceneState.Options;

        ChangeScene("OptionsMenu", MusicTheme.MainMenu);
    }

    /// <summary>
    /// Builds a new key from the chosen team and CurrentLevel on each access; it throws
    /// InvalidOperationException when no team is chosen.
    /// </summary>
    public CampaignLevel CurrentCampaignLevel
    {
        get
        {
            if (CampaignState.Team == null)
            {
                throw new InvalidOperationException();
            }
            return new CampaignLevel(CampaignState.Team.Value, CampaignState.CurrentLevel);
        }
    }

    /// <summary>
    /// Offers the difficulties configured for the current level, or Normal alone when the level has
    /// no entry, such as level 0.
    /// </summary>
    public IEnumerable<DifficultyLevel> DifficultyLevels
    {
        get
        {
            if (!CampaignConfig.ContainsKey(CurrentCampaignLevel)) return new DifficultyLevel[] {
                DifficultyLevel.Normal
            };
            LevelConfiguration config = CampaignConfig[CurrentCampaignLevel];
            return config.Difficulty.Keys;
        }
    }

    /// <summary>
    /// Stores the choice even when the level lacks it, then returns without touching the limits.
    /// Only the player's own campaign editor gets new limits. The table indexer throws when the
    /// current level is not configured.
    /// </summary>
    public void SwitchDifficultyLevel(DifficultyLevel difficulty)
    {
        CurrentDifficulty = difficulty;
        LevelConfiguration config = CampaignConfig[CurrentCampaignLevel];

        if (!config.Difficulty.ContainsKey(difficulty)) return;
        if (CampaignState.Team == GameTeam.TeamBlue)
        {
            BlueCampaignMapEditor.MoneyLimit = config.Difficulty[CurrentDifficulty].MoneyLimit;
            BlueCampaignMapEditor.UnitLimit = config.Difficulty[CurrentDifficulty].UnitLimit;
        }
        else
        {
            RedCampaignMapEditor.MoneyLimit = config.Difficulty[CurrentDifficulty].MoneyLimit;
            RedCampaignMapEditor.UnitLimit = config.Difficulty[CurrentDifficulty].UnitLimit;
        }
    }

    /// <summary>
    /// Selects the level and gives the player's campaign editor the money and unit limits of
    /// CurrentDifficulty; the opponent's limits become -1. For red level 1 on Hard, the red editor
    /// gets 8500 and -1, and both blue limits are -1. It then loads the level's saved maps into
    /// both campaign editors and opens the team's editor scene. A missing team or an unconfigured
    /// level throws.
    /// </summary>
    public void GoToCampaignLevel(int level)
    {
        if (SceneLoading) return;

        var progress = GetCampaignProgressForTeam(CampaignState.Team.Value);
        int playerTeamLevelCount = GetCampaignCountForTeam(CampaignState.Team.Value);

        CampaignState.CurrentLevel = level;
        LevelConfiguration config = CampaignConfig[CurrentCampaignLevel];

        if (CampaignState.Team == GameTeam.TeamBlue)
        {
            BlueCampaignMapEditor.MoneyLimit = config.Difficulty[CurrentDifficulty].MoneyLimit;
            BlueCampaignMapEditor.UnitLimit = config.Difficulty[CurrentDifficulty].UnitLimit;
            RedCampaignMapEditor.MoneyLimit = -1;
            RedCampaignMapEditor.UnitLimit = -1;
            LoadCampaign(config.SaveName);
            GoToGermanCampaignEditor();
        }
        else
        {
            RedCampaignMapEditor.MoneyLimit = config.Difficulty[CurrentDifficulty].MoneyLimit;
            RedCampaignMapEditor.UnitLimit = config.Difficulty[CurrentDifficulty].UnitLimit;
            BlueCampaignMapEditor.MoneyLimit = -1;
            BlueCampaignMapEditor.UnitLimit = -1;
            LoadCampaign(config.SaveName);
            GoToSovietCampaignEditor();
        }
    }

    /// <summary>
    /// Uses the same team rule as GoToCampaignLevelMenu: anything but TeamBlue goes to the Soviet
    /// editor.
    /// </summary>
    public void GoToCampaignEditor()
    {
        if (CampaignState.Team == GameTeam.TeamBlue)
        {
            GoToGermanCampaignEditor();
        }
        else
        {
            GoToSovietCampaignEditor();
        }
    }

    public void GoToGermanCampaignEditor()
    {
        if (SceneLoading) return;
        SceneState = SceneState.InEditor;
        PlayState = PlayState.Campaign;
        CampaignState.Team = GameTeam.TeamBlue;

        ChangeScene("GermanCampaignEditor", MusicTheme.MainMenu);
    }

    public void GoToSovietCampaignEditor()
    {
        if (SceneLoading) return;
        SceneState = SceneState.InEditor;
        PlayState = PlayState.Campaign;
        CampaignState.Team = GameTeam.TeamRed;

        ChangeScene("SovietCampaignEditor", MusicTheme.MainMenu);
    }

    /// <summary>
    /// Raised by ChangeScene and DoGamePlayDelay and cleared in OnSceneLoaded for any scene but
    /// Init. While it is raised, every navigation method that checks it does nothing.
    /// </summary>
    bool _SceneLoading = false;
    public bool SceneLoading
    {
        get
        {
            return _SceneLoading;
        }
        private set
        {
            _SceneLoading = value;
        }
    }

    /// <summary>
    /// Raised by GoToGamePlay and cleared in OnSceneLoaded once the battle scene is in.
    /// </summary>
    public bool SplashScreen { get; private set; }

    /// <summary>
    /// Play needs at least one unit on each side, and neither current editor may be over its limit.
    /// </summary>
    public bool IsReadyToPlay
    {
        get
        {
            return CurrentBlueMapEditor.UnitCount > 0 && CurrentRedMapEditor.UnitCount > 0
                && !CurrentBlueMapEditor.IsOverLimit && !CurrentRedMapEditor.IsOverLimit;
        }
    }

    /// <summary>
    /// Starts a new series at round 1 with an empty stats list. StartCoroutine runs the coroutine
    /// up to its first yield, so SceneLoading is already raised when this returns.
    /// </summary>
    public void GoToGamePlay()
    {
        if (SceneLoading) return;
        SplashScreen = true;
        CurrentSandboxPlay = 1;
        CurrentGamePlayStats = new List<GamePlayStats>();
        StartCoroutine(DoGamePlayDelay());
    }

    /// <summary>
    /// Next round of the same series: it loads at once, with no splash or delay, and keeps the
    /// stats gathered so far.
    /// </summary>
    public void ContinueGamePlay()
    {
        if (SceneLoading) return;
        CurrentSandboxPlay++;
        DoGamePlay();
    }

    /// <summary>
    /// Silences the music, waits one real second, then loads the battle scene.
    /// </summary>
    System.Collections.IEnumerator DoGamePlayDelay()
    {
        SceneLoading = true;
        AudioManager.Instance.PlayNoMusic();
        yield return new WaitForSecondsRealtime(1.0f);
        DoGamePlay();
    }

    /// <summary>
    /// Loads asynchronously; the music and the flag are handled when sceneLoaded fires. Battle
    /// loads pass true for musicThemePaused.
    /// </summary>
    void ChangeScene(string sceneName, MusicTheme musicTheme, bool musicThemePaused = false)
    {
        SceneLoading = true;
        PendingMusicTheme = musicTheme;
        PendingMusicThemePaused = musicThemePaused;
        Debug.Log("Scene loading: " + sceneName);
        SceneManager.LoadSceneAsync(sceneName);
    }

    bool InGamePlay
    {
        get
        {
            return this.SceneState == SceneState.InGamePlay;
        }
    }

    /// <summary>
    /// The Init scene returns early, so pending music and the loading flag carry over to the next
    /// load. Because every GoTo method sets SceneState before loading, SceneState already describes
    /// the new scene: InGamePlay starts the controls, and leaving gameplay stops controls still
    /// flagged as in gameplay.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Init")
        {
            return;
        }

        AudioManager.Instance.PlayMusicTheme(PendingMusicTheme, PendingMusicThemePaused);
        PendingMusicTheme = MusicTheme.NoMusic;
        PendingMusicThemePaused = false;
        SceneLoading = false;
        SplashScreen = false;

        var controls = GameControlsManager.Instance;
        if (InGamePlay)
        {
            controls.OnGamePlayStart();
        }
        else if (controls.InGamePlay)
        {
            controls.OnGamePlayEnd();
        }
    }

    /// <summary>
    /// Resolves a map ident to its position in MapConfig; the default SnowyPlain gives 1.
    /// </summary>
    public void SwitchSandboxMapName(string ident)
    {
        MapConfiguration config = MapConfig.Find(m => m.Ident == ident);
        SandboxMapIndex = MapConfig.IndexOf(config);
    }

    /// <summary>
    /// Stored as given; DoGamePlay uses it directly as a list index.
    /// </summary>
    public void SwitchSandboxMapIndex(int index)
    {
        SandboxMapIndex = index;
    }

    /// <summary>
    /// Sets InGamePlay before loading, so OnSceneLoaded starts the controls. Campaign mode takes
    /// the map from the level table: red level 1 has FarmersMansion, whose scene is MainGameNew9.
    /// Sandbox mode uses SandboxMapIndex.
    /// </summary>
    private void DoGamePlay()
    {
        SceneState = SceneState.InGamePlay;
        if (PlayState == PlayState.Campaign)
        {
            LevelConfiguration config = CampaignConfig[new CampaignLevel(CampaignState.Team.Value, CampaignState.CurrentLevel)];
            MapConfiguration gameObj = MapConfig.Find(m => m.Ident == config.MapIdent);
            ChangeScene(gameObj.SceneName, MusicTheme.Battle, true);
        }
        else
        {
            MapConfiguration gameObj = MapConfig[SandboxMapIndex];
            ChangeScene(gameObj.SceneName, MusicTheme.Battle, true);
        }
    }

    /// <summary>
    /// Stats loads with menu music; the stats screen itself decides the next step through
    /// CloseStats or GoBack.
    /// </summary>
    public void GoToGamePlayStats()
    {
        if (SceneLoading) return;
        SceneState = SceneState.Stats;

        ChangeScene("GamePlayStats", MusicTheme.MainMenu);
    }

    /// <summary>
    /// Application.Quit has no effect inside the Unity editor, where only the log line shows.
    /// </summary>
    public void QuitApp()
    {
        Debug.Log("Application quitting now!");
        Application.Quit();
    }

    /// <summary>
    /// Maps each screen to its parent screen; the main menu quits. The final branch covers states
    /// such as InGamePlay: Sandbox returns to the sandbox editor, and any other PlayState returns
    /// to the campaign editor.
    /// </summary>
    public void GoBack()
    {
        if (SceneState == SceneState.MainMenu)
        {
            QuitApp();
        }
        else if (SceneState == SceneState.CampaignLevelMenu)
        {
            GoToCampaignFactionMenu();
        }
        else if (SceneState == SceneState.CampaignFactionMenu)
        {
            GoToMainMenu();
        }
        else if (SceneState == SceneState.InEditor)
        {
            if (PlayState == PlayState.Campaign)
            {
                GoToCampaignLevelMenu();
            }
            else
            {
                GoToMainMenu();
            }
        }
        else if (SceneState == SceneState.Stats)
        {
            if (PlayState == PlayState.Campaign)
            {
                GoToCampaignLevelMenu();
            }
            else
            {
                GoToSandbox();
            }
        }
        else if (SceneState == SceneState.Options)
        {
            GoToMainMenu();
        }
        else if (SceneState == SceneState.MultiplayerLobby || SceneState == SceneState.MultiplayerLogin)
        {
            GoToMainMenu();
        }
        else
        {
            if (PlayState == PlayState.Sandbox)
            {
                GoToSandbox();
            }
            else
            {
                GoToCampaignEditor();
            }
        }
    }

    /// <summary>
    /// One-based round number of the current series. GamePlayEnded compares it with
    /// SandboxPlayCount in both modes, and campaign menus reset that count to 1.
    /// </summary>
    public int CurrentSandboxPlay { get; private set; }
    public int SandboxPlayCount { get { return _SandboxPlayCount; } private set { _SandboxPlayCount = value; } }
    public bool SandboxSuperSpeed { get { return _SandboxSuperSpeed; } private set { _SandboxSuperSpeed = value; } }
    /// <summary>
    /// Not validated. A count below 1 acts like 1, since round 1 already meets it.
    /// </summary>
    public void SetupSandboxPlayCount(int playCount)
    {
        SandboxPlayCount = playCount;
    }
    public void SetupSandboxSuperSpeed(bool superSpeed)
    {
        SandboxSuperSpeed = superSpeed;
    }

    /// <summary>
    /// Appends in round order, so LastGamePlayStats and CloseStats see the newest round last.
    /// </summary>
    void GatherGamePlayStats(GamePlayStats stats)
    {
        CurrentGamePlayStats.Add(stats);
    }

    /// <summary>
    /// Records the round, then plays on while rounds remain: with a count of 3, rounds 1 and 2
    /// continue and round 3 ends the series. After that, sandbox goes to stats or back to the
    /// editor, and campaign branches on the winner and the team's progress.
    /// </summary>
    public void GamePlayEnded(GamePlayStats stats)
    {
        GatherGamePlayStats(stats);
        if (CurrentSandboxPlay < SandboxPlayCount)
        {
            ContinueGamePlay();
        }
        else
        {
            if (PlayState == PlayState.Sandbox)
            {
                if (ShowStatsScreen)
                {
                    GoToGamePlayStats();
                }
                else
                {
                    GoToSandbox();
                }
            }
            else
            {
                // A draw (null winner) counts as a loss, and the player returns to editing the
                // same level.
                if ((stats.Winner == null) || (stats.Winner != CampaignState.Team))
                {
                    // Lost campaign, let player continue editing
                    if (ShowStatsScreen)
                    {
                        GoToGamePlayStats();
                    }
                    else
                    {
                        GoToCampaignEditor();
                    }
                }
                else
                {
                    // Each win branch below compares CurrentLevel with MaxLevel and the team's
                    // level count.
                    int playerTeamLevelCount = GetCampaignCountForTeam(CampaignState.Team.Value);
                    var progress = GetCampaignProgressForTeam(CampaignState.Team.Value);
                    // Replaying an already beaten level, e.g. level 2 with MaxLevel 5, unlocks
                    // nothing.
                    if (CampaignState.CurrentLevel < progress.MaxLevel)
                    {
                        // Won campaign, but had already unlocked prior level, go to campaign menu
                        if (ShowStatsScreen)
                        {
                            GoToGamePlayStats();
                        }
                        else
                        {
                            GoToCampaignLevelMenu();
                        }
                    }
                    else if ((progress.MaxLevel < playerTeamLevelCount) && (CampaignState.CurrentLevel == progress.MaxLevel))
                    {
                        // Won campaign, unlock next level, go to campaign menu
                        progress.MaxLevel++;
                        // Winning the newest level unlocks the next: MaxLevel 4 and a win on level
                        // 4 of 10 gives 5. It is saved at once to the same Progress file
                        // InitCampaign reads.
                        var saveManager = SaveManager.Instance;
                        saveManager.SaveProgress(saveManager.Path + "/Progress", new ProgressSave(GameProgress));

                        if (ShowStatsScreen)
                        {
                            GoToGamePlayStats();
                        }
                        else
                        {
                            GoToCampaignLevelMenu();
                        }
                    }
                    else
                    {
                        // Won campaign, final level, change factions
                        if (ShowStatsScreen)
                        {
                            GoToGamePlayStats();
                        }
                        else
                        {
                            GoToCampaignFactionMenu();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Later SaveSandbox and LoadSandbox calls use this name.
    /// </summary>
    public void SetupSaveGame(string name)
    {
        SandboxSaveGame = name;
    }

    public void SaveSandbox()
    {
        SaveSandboxWithName(SandboxSaveGame);
    }

    /// <summary>
    /// Always saves the sandbox editors, whatever the PlayState; an empty name falls back to
    /// DefaultSaveGame.
    /// </summary>
    public void SaveSandboxWithName(string name)
    {
        var saveManager = SaveManager.Instance;
        if (name.Length == 0) name = DefaultSaveGame;
        SandboxSave save = new SandboxSave();
        save.RedMap = RedSandboxMapEditor.ToSpawnMap();
        save.BlueMap = BlueSandboxMapEditor.ToSpawnMap();
        saveManager.SaveSandbox(name, save);
    }

    public void LoadSandbox()
    {
        LoadSandboxWithName(SandboxSaveGame);
    }

    /// <summary>
    /// Rebuilds both sandbox editors from the save, passing the brushes in Brushes order.
    /// </summary>
    public void LoadSandboxWithName(string name)
    {
        var saveManager = SaveManager.Instance;
        if (name.Length == 0) name = DefaultSaveGame;
        SandboxSave save = saveManager.LoadSandbox(name);
        var brushes = Brushes.Select(b => b.Brush).ToArray();
        RedSandboxMapEditor.FromSpawnMap(save.RedMap, brushes);
        BlueSandboxMapEditor.FromSpawnMap(save.BlueMap, brushes);
    }

    /// <summary>
    /// Unlike the sandbox loader there is no empty-name fallback; the name is the full path from
    /// the level table, read in the sandbox save format into the campaign editors.
    /// </summary>
    public void LoadCampaign(string name)
    {
        var saveManager = SaveManager.Instance;
        SandboxSave save = saveManager.LoadSandbox(name);
        var brushes = Brushes.Select(b => b.Brush).ToArray();
        RedCampaignMapEditor.FromSpawnMap(save.RedMap, brushes);
        BlueCampaignMapEditor.FromSpawnMap(save.BlueMap, brushes);
    }

    /// <summary>
    /// Keeps this object, and the map objects parented under it, alive across scene loads.
    /// </summary>
    void StartDontDestroy()
    {
        // Make sure we maintain the gamemanager as singleton across scene changes
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Placeholder state until InitGame recognizes the active scene.
    /// </summary>
    void InitState()
    {
        PlayState = PlayState.Initializing;
        SceneState = SceneState.Initializing;
    }

    /// <summary>
    /// Parented under the manager so the new editor is kept across scene loads along with it.
    /// </summary>
    GameObject CreateMapObject()
    {
        GameObject go = new GameObject();
        go.AddComponent<SpawnMapEditor>();
        go.transform.parent = this.transform;
        return go;
    }

    /// <summary>
    /// Resets the settings of the audio, controls and gameplay managers, each through its own
    /// singleton.
    /// </summary>
    public void ResetSettings()
    {
        AudioManager.Instance.ResetSettings();
        GameControlsManager.Instance.ResetSettings();
        GamePlayManager.Instance.ResetSettings();
    }

    /// <summary>
    /// Keeps map objects assigned in the inspector, creates any that are missing, then empties all
    /// four editors.
    /// </summary>
    void InitMap()
    {
        if (RedCampaignMapObject == null)
        {
            RedCampaignMapObject = CreateMapObject();
        }
        if (BlueCampaignMapObject == null)
        {
            BlueCampaignMapObject = CreateMapObject();
        }
        if (RedSandboxMapObject == null)
        {
            RedSandboxMapObject = CreateMapObject();
        }
        if (BlueSandboxMapObject == null)
        {
            BlueSandboxMapObject = CreateMapObject();
        }
        ClearCampaign();
        ClearSandbox();
    }

    /// <summary>
    /// Starts with no level selected (0; configured levels start at 1) and empty progress. Progress
    /// is then replaced by the Progress file if one loads.
    /// </summary>
    void InitCampaign()
    {
        CampaignState = new CampaignState();
        CampaignState.CurrentLevel = 0;

        GameProgress = new GameProgress();
        GameProgress.CampaignProgress = new List<CampaignProgress>();

        var saveManager = SaveManager.Instance;
        var loadedProgress = saveManager.LoadProgress(saveManager.Path + "/Progress");
        if (loadedProgress != null)
        {
            GameProgress = loadedProgress.GameProgress;
        }
    }

    /// <summary>
    /// A null array becomes empty; each brush's unit is registered with the spawnable unit
    /// registry.
    /// </summary>
    void InitBrushes()
    {
        SpawnableUnitRegistry registry = SpawnableUnitRegistry.Instance;
        if (Brushes == null) Brushes = new BrushAssignment[0];
        foreach (var brush in Brushes)
        {
            registry.RegisterSpawnable(brush.Unit);
        }
    }

    /// <summary>
    /// Gives LastGamePlayStats and GatherGamePlayStats a list before any series starts.
    /// </summary>
    void InitStats()
    {
        CurrentGamePlayStats = new List<GamePlayStats>();
    }

    /// <summary>
    /// Built in Awake; its order defines SandboxMapIndex values.
    /// </summary>
    public List<MapConfiguration> MapConfig;

    /// <summary>
    /// Returns the MapConfig list itself, typed as an enumerable.
    /// </summary>
    public IEnumerable<MapConfiguration> Maps
    {
        get
        {
            return this.MapConfig;
        }
    }

    /// <summary>
    /// Builds the lookup tables first, because InitGame and SwitchSandboxMapName read them, then
    /// hooks sceneLoaded before InitGame can start a load.
    /// </summary>
    void Awake()
    {
        Debug.Log("Application data path is: " + Application.dataPath);
        Debug.Log("Application persistent path is: " + SaveManager.Instance.Path);

        // Each entry holds an ident, a display name and the scene to load. Campaign levels and
        // DefaultSandboxMap refer to maps by ident.
        MapConfig = new List<MapConfiguration>()
        {
            new MapConfiguration("WindyHills2", "Windy Hills", "MainGameNew1"),
            new MapConfiguration("SnowyPlain", "Snowy Plain", "MainGameNew2"),
            new MapConfiguration("AutumnLeaves", "Autumn Leaves", "MainGameNew3"),
            new MapConfiguration("GreatDesert", "Great Desert", "MainGameNew4"),
            new MapConfiguration("PalmParadise", "Palm Paradise", "MainGameNew5"),
            new MapConfiguration("VolcanoVillage", "Volcano Village", "MainGameNew6"),
            new MapConfiguration("ForestRoad", "Forest Road", "MainGameNew7"),
            new MapConfiguration("MiningSettlement", "Mining Settlement", "MainGameNew8"),
            new MapConfiguration("FarmersMansion", "Farmer's Mansion", "MainGameNew9"),
            new MapConfiguration("IcyDesert", "Icy Desert", "MainGameNew10"),
            new MapConfiguration("SandyForest", "Sandy Forest", "MainGameNew11"),
            new MapConfiguration("CanyonPassage", "Canyon Passage", "MainGameNew12"),
            new MapConfiguration("SnowyForestSplit", "Snowy Forest Split", "MainGameNew13"),
            new MapConfiguration("Flat", "Flat", "MainGameFlat"),
        };

        var saveManager = SaveManager.Instance;
        // Each level gives the save path of its preset maps under SaveManager.Path, a map ident
        // from MapConfig, the three difficulty settings, and the units UnitUnlocked withholds from
        // the player. German level 10 withholds none.
        CampaignConfig = new Dictionary<CampaignLevel, LevelConfiguration>()
        {
            {
                new CampaignLevel(GameTeam.TeamRed, 1),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/Soviet/Level1", "FarmersMansion",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(9000, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(8500, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(6900, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.MilitaryBunker),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamRed, 2),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/Soviet/Level2", "IcyDesert",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(8500, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(7500, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(6500, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.SuperHeavyTank),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyTankDestroyer),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.LandMine),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyLandMine),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamRed, 3),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/Soviet/Level3", "ForestRoad",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(8500, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(7500, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(6000, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.SuperHeavyTank),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyTankDestroyer),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.LandMine),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyLandMine),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.UltraHeavyTank),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamRed, 4),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/Soviet/Level4", "PalmParadise",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(7000, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(6000, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(5000, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.SuperHeavyTank),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyTankDestroyer),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyArtillery),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.UltraHeavyTank),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamRed, 5),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/Soviet/Level5", "SandyForest",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(8500, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(7500, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(6900, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.SuperHeavyTank),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyTankDestroyer),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyArtillery),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.MilitaryBunker),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.UltraHeavyTank),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamRed, 6),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/Soviet/Level6", "GreatDesert",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(7500, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(6800, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(5500, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.SuperHeavyTank),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyArtillery),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyLandMine),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.MilitaryBunker),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.UltraHeavyTank),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamRed, 7),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/Soviet/Level7", "IcyDesert",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(12500, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(11000, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(9750, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.SuperHeavyTank),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyArtillery),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyLandMine),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.MilitaryBunker),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.UltraHeavyTank),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamRed, 8),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/Soviet/Level8", "CanyonPassage",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(12500, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(11000, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(10000, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyArtillery),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyTankDestroyer),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.HeavyLandMine),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.UltraHeavyTank),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamRed, 9),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/Soviet/Level9", "WindyHills2",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(14000, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(13000, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(12000, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.ArtilleryTruck),
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.UltraHeavyTank),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamRed, 10),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/Soviet/Level10", "SandyForest",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(18000, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(16000, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(14400, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.UltraHeavyTank),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamBlue, 1),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/German/Level1", "SnowyPlain",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(7500, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(6500, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(4900, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.SpecialWeapon, "Die Glocke"),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamBlue, 2),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/German/Level2", "MiningSettlement",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(10500, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(9000, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(7000, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.UltraHeavyTank),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.HeavyArtillery),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.TrackedMine),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.MilitaryBunker),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.SpecialWeapon, "Die Glocke"),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamBlue, 3),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/German/Level3", "GreatDesert",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(11000, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(10500, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(9000, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.UltraHeavyTank),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.TankDestroyer),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.HeavyArtillery),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.MilitaryBunker),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.SpecialWeapon, "Die Glocke"),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamBlue, 4),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/German/Level4", "CanyonPassage",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(10000, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(10000, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(7550, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.SpecialWeapon, "Die Glocke"),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamBlue, 5),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/German/Level5", "PalmParadise",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(8500, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(7500, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(6000, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.SuperHeavyTank),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.UltraHeavyTank),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.HeavyArtillery),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.MilitaryBunker),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.SpecialWeapon, "Die Glocke"),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamBlue, 6),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/German/Level6", "ForestRoad",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(14000, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(13000, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(12000, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.SpecialWeapon, "Die Glocke"),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamBlue, 7),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/German/Level7", "AutumnLeaves",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(8000, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(7000, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(5000, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.HeavyLandMine),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.MilitaryBunker),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.SpecialWeapon, "Die Glocke"),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamBlue, 8),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/German/Level8", "FarmersMansion",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(9500, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(8500, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(7000, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.HeavyArtillery),
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.SpecialWeapon, "Die Glocke"),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamBlue, 9),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/German/Level9", "WindyHills2",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(14500, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(13500, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(11500, -1) },
                    },
                    new List<SpawnableUnitIdent>() {
                        new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.SpecialWeapon, "Die Glocke"),
                    }
                )
            },
            {
                new CampaignLevel(GameTeam.TeamBlue, 10),
                new LevelConfiguration(
                    saveManager.Path + "/Extra/Saves/Alpha3/Campaign/German/Level10", "IcyDesert",
                    new Dictionary<DifficultyLevel, DifficultyConfiguration>() {
                        { DifficultyLevel.Normal, new DifficultyConfiguration(20000, -1) },
                        { DifficultyLevel.Hard, new DifficultyConfiguration(18000, -1) },
                        { DifficultyLevel.Impossible, new DifficultyConfiguration(16000, -1) },
                    },
                    new List<SpawnableUnitIdent>() { }
                )
            },
        };
        // Subscribed once here; the manager persists, so the handler stays registered for the rest
        // of the run.
        SceneManager.sceneLoaded += OnSceneLoaded;

        StartDontDestroy();
        // Later steps depend on this order. InitCampaign must precede InitGame, which sets
        // CampaignState.Team. InitStats must precede InitGame, which may start a load.
        InitState();
        InitMap();
        InitBrushes();
        InitCampaign();
        InitStats();
        InitGame();
        // Runs after InitGame because InitGame does not touch the sandbox map, so the default map
        // applies however the game started.
        SwitchSandboxMapName(DefaultSandboxMap);
    }
}
