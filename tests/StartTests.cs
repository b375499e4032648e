/*
 * Builds the Init scene and editor assets in C# and checks start-up, menu navigation and option
 * persistence against them. StartWorld supplies the pieces: brush assets, a deferred Init builder
 * that TestWorld.Boot runs when the Init scene loads, and a helper that sets a component's fields
 * before it wakes. Each test first calls TestWorld.Clear, then boots. It then drives the game
 * through GameManager calls, UI events and EngineHost.Run, and asserts on the active scene name
 * and manager state.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Init scene and the editor assets as the engine's editor would set them up: a GameManager
/// object whose inspector values are set before its Awake, and brush/unit assets per unit type.
/// </summary>
public static class StartWorld
{
    /// <summary>
    /// Cost, width and height have defaults, so callers set only team and type.
    /// </summary>
    public static SpawnMapBrush Brush(GameTeam team, UnitType type, int cost = 100, int width = 2, int height = 2, string ident = "")
    {
        var brush = ScriptableObject.CreateInstance<SpawnMapBrush>();
        brush.UnitIdent = new SpawnableUnitIdent(team, type, ident);
        brush.Cost = cost;
        brush.Width = width;
        brush.Height = height;
        return brush;
    }

    /// <summary>Brushes of the unit types the campaign layouts use, for both teams.</summary>
    public static SpawnMapBrush[] StandardBrushes()
    {
        var brushes = new List<SpawnMapBrush>();
        // Two teams by seven types gives 14 brushes, red first, all at cost 500; index 3 is
        // therefore the red AntiTank brush.
        foreach (GameTeam team in new[] { GameTeam.TeamRed, GameTeam.TeamBlue })
            foreach (UnitType type in new[] { UnitType.LightTank, UnitType.MediumTank, UnitType.HeavyTank, UnitType.AntiTank, UnitType.Artillery, UnitType.LandMine, UnitType.MilitaryBunker })
                brushes.Add(Brush(team, type, 500));
        return brushes.ToArray();
    }

    /// <summary>The Init scene's GameManager with its brush assignments.</summary>
    public static System.Action Init(SpawnMapBrush[] brushes, bool goToSandbox = true)
    {
        // A deferred action, because the GameManager must be created inside the Init scene as it
        // loads, not when the test is written.
        return () =>
        {
            var go = new GameObject("GameManager");
            // Unity runs Awake as soon as a component is added to an active object, so the object
            // stays inactive until GoToSandboxOnInit and Brushes are set.
            go.SetActive(false);
            var manager = go.AddComponent<GameManager>();
            manager.GoToSandboxOnInit = goToSandbox;
            var assignments = new List<GameManager.BrushAssignment>();
            foreach (var brush in brushes)
            {
                // Each brush gets a fresh SpawnableUnit with the same ident, which is what lets a
                // registry lookup by a brush's ident find a unit.
                var unit = ScriptableObject.CreateInstance<SpawnableUnit>();
                unit.UnitIdent = brush.UnitIdent;
                assignments.Add(new GameManager.BrushAssignment { Brush = brush, Unit = unit });
            }
            manager.Brushes = assignments.ToArray();
            go.SetActive(true);
        };
    }

    /// <summary>A component made on an inactive object, its fields set, then woken as a scene object is.</summary>
    public static T Make<T>(string name, System.Action<T> setup, GameObject parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        // The parent is set before activation; under an inactive parent the child stays inactive
        // even after SetActive(true).
        if (parent != null) go.transform.SetParent(parent.transform);
        var c = go.AddComponent<T>();
        // Setup runs while the object is inactive, so Awake and OnEnable see the fields it sets.
        setup(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// The active scene's name, which the tests use to tell where navigation ended up.
    /// </summary>
    public static string Scene { get { return SceneManager.GetActiveScene().name; } }
}

public class StartTests
{
    [Fact]
    public void StartComesUpFromInitIntoTheSandboxWithTablesBrushesAndProgress()
    {
        TestWorld.Clear();
        var data = TestWorld.TempData();
        // Progress left by an earlier run.
        var progress = new GameProgress { CampaignProgress = new List<CampaignProgress> { new CampaignProgress { Team = GameTeam.TeamRed, MaxLevel = 3 } } };
        // Written into the temporary data copy before Boot, wrapped in ProgressSave, so start-up
        // reads it as an earlier run's save.
        using (var w = new StreamWriter(Path.Combine(data, "Progress.progress")))
            new XmlSerializer(typeof(ProgressSave)).Serialize(w, new ProgressSave(progress));
        var brushes = StartWorld.StandardBrushes();

        var gm = TestWorld.Boot(data, StartWorld.Init(brushes));

        Assert.Equal("Sandbox", StartWorld.Scene);
        Assert.Equal(SceneState.InEditor, gm.SceneState);
        Assert.Equal(PlayState.Sandbox, gm.PlayState);
        // Fourteen maps are expected, with the sandbox starting on the one whose ident is
        // SnowyPlain.
        Assert.Equal(14, gm.MapConfig.Count);
        Assert.Equal("SnowyPlain", gm.MapConfig[gm.SandboxMapIndex].Ident);
        Assert.Equal(10, gm.GetCampaignCountForTeam(GameTeam.TeamBlue));
        // brushes[3] is the red AntiTank brush, so the registry must hold the unit paired with it.
        Assert.Equal(brushes[3].UnitIdent, SpawnableUnitRegistry.Instance.FindSpawnable(brushes[3].UnitIdent).UnitIdent);
        // No DiveBomber brush was given, so the lookup must find nothing.
        Assert.Null(SpawnableUnitRegistry.Instance.FindSpawnable(new SpawnableUnitIdent(GameTeam.TeamRed, UnitType.DiveBomber)));
        Assert.Equal(3, gm.GetCampaignProgressForTeam(GameTeam.TeamRed).MaxLevel);
        // Blue has no saved entry, yet it reports level 1 rather than null.
        Assert.Equal(1, gm.GetCampaignProgressForTeam(GameTeam.TeamBlue).MaxLevel);
    }

    [Fact]
    public void WithoutGoToSandboxOnInitTheMainMenuComesAfterThreeSeconds()
    {
        TestWorld.Clear();
        var gm = TestWorld.Boot(null, StartWorld.Init(new SpawnMapBrush[0], goToSandbox: false));

        // At 2.8 s the game is still in Init and at 3.1 s it is in MainMenu, so the switch happens
        // between the two.
        EngineHost.Run(2.8f);
        Assert.Equal("Init", StartWorld.Scene);
        EngineHost.Run(0.3f);
        Assert.Equal("MainMenu", StartWorld.Scene);
        Assert.Equal(SceneState.MainMenu, gm.SceneState);
    }

    [Fact]
    public void MenuButtonsChangeScenesOneAtATimeWithTheirMusicLoadingPanelAndLoaders()
    {
        TestWorld.Clear();
        // One second of stereo audio at 44100 Hz, used only as a clip identity for Assert.Same.
        var theme = AudioClip.Create("MenuTheme", 44100, 2, 44100, false);
        Button toMenu = null;
        TestWorld.OnScene("Sandbox", () =>
        {
            // The Sandbox builder puts up a button whose click calls GameManager.GoToMainMenu
            // through a GameManagerAction.
            toMenu = StartWorld.Make<Button>("MenuButton", b => { });
            var action = StartWorld.Make<GameManagerAction>("MenuAction", a => a.MethodName = "GoToMainMenu", toMenu.gameObject);
            toMenu.onClick.AddListener(action.Action);
        });
        Text playCount = null, tip = null, quote = null;
        TestWorld.OnScene("MainMenu", () =>
        {
            playCount = StartWorld.Make<Text>("PlayCount", t => { });
            // The loader copies GameManager.SandboxPlayCount into the Text's text property,
            // converted to a string; the test expects "1" once the menu loads.
            StartWorld.Make<GameManagerLoader>("PlayCountLoader", l =>
            {
                l.ManagerPropertyName = "SandboxPlayCount"; l.ConvertToString = true;
                l.DependantBehaviour = playCount; l.PropertyName = "text";
            });
        });
        var init = StartWorld.Init(new SpawnMapBrush[0]);
        // The AudioManager is made in the Init scene right after the GameManager, so both exist
        // before the first scene change.
        var gm = TestWorld.Boot(null, () => { init(); StartWorld.Make<AudioManager>("AudioManager", a => a.MainMenuTheme = theme); });

        // The loading panel is put up by the scene that starts the load and lives through it.
        var panel = StartWorld.Make<LoadingPanelController>("LoadingPanel", p =>
        {
            p.gameObject.AddComponent<Animator>();
            p.Text = p.gameObject.AddComponent<Text>();
        });
        tip = StartWorld.Make<Text>("Tip", t => { }, panel.gameObject);
        StartWorld.Make<RandomTipText>("TipText", r => { r.Text = tip; r.Prefix = "TIP: "; r.Tips = new[] { "Mines stop tanks." }; }, panel.gameObject);
        quote = StartWorld.Make<Text>("Quote", t => { }, panel.gameObject);
        StartWorld.Make<RandomQuoteController>("QuoteText", r => { r.Text = quote; r.Shadow = quote; }, panel.gameObject);
        // The panel's existence alone is expected to mark a load as in progress.
        Assert.True(LoadingManager.Instance.IsLoading);

        toMenu.onClick.Invoke();
        // The second click in the same frame must not start a second load.
        toMenu.onClick.Invoke();
        Assert.True(gm.SceneLoading);
        EngineHost.Run(0.1f);

        Assert.Equal("MainMenu", StartWorld.Scene);
        Assert.False(gm.SceneLoading);
        // Reaching MainMenu switches the music theme and starts the assigned clip.
        Assert.Equal(MusicTheme.MainMenu, AudioManager.Instance.MusicTheme);
        Assert.Same(theme, AudioManager.Instance.MusicSource.clip);
        Assert.True(AudioManager.Instance.MusicSource.isPlaying);
        Assert.Equal("1", playCount.text);
        Assert.Equal("TIP: Mines stop tanks.", tip.text);
        // The quote text holds a quotation mark followed by five spaces.
        Assert.Contains("\"     ", quote.text);
        Assert.Equal("Press any key", panel.Text.text);

        // Holding Space for 0.2 s dismisses the waiting panel and ends the load.
        Input.SetKey(KeyCode.Space, true);
        EngineHost.Run(0.2f);
        Input.SetKey(KeyCode.Space, false);
        Assert.False(LoadingManager.Instance.IsLoading);
        // Unity's == reports a destroyed object as null, which Assert.Null would not see.
        Assert.True(panel == null);

        // One scene load at a time: the second request in the same frame is dropped.
        gm.GoToOptions();
        // This request is dropped because the options load has not finished.
        gm.GoToCampaignFactionMenu();
        EngineHost.Run(0.1f);
        Assert.Equal("OptionsMenu", StartWorld.Scene);

        gm.GoBack();
        EngineHost.Run(0.1f);
        Assert.Equal("MainMenu", StartWorld.Scene);
        // Back from MainMenu asks the engine to quit rather than load a scene.
        gm.GoBack();
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void BackFromEachScreenGoesWhereTheFlowSays()
    {
        TestWorld.Clear();
        var gm = TestWorld.Boot(null, StartWorld.Init(new SpawnMapBrush[0]));

        gm.GoToMultiplayerLogin();
        EngineHost.Run(0.1f);
        gm.GoBack();
        EngineHost.Run(0.1f);
        Assert.Equal("MainMenu", StartWorld.Scene);

        // A start inside the German level menu is a campaign start, as inside the Soviet one.
        SceneManager.LoadScene("GermanCampaignLevelMenu");
        // Loaded directly, so the campaign team must come from the scene itself.
        EngineHost.Run(0.1f);
        gm.InitGame();
        Assert.Equal(PlayState.Campaign, gm.PlayState);
        // The German menu maps to TeamBlue.
        Assert.Equal(GameTeam.TeamBlue, gm.CampaignState.Team);
        gm.GoBack();
        EngineHost.Run(0.1f);
        // Back from a level menu leads to faction choice, then to the main menu.
        Assert.Equal("CampaignFactionMenu", StartWorld.Scene);
        gm.GoBack();
        EngineHost.Run(0.1f);
        Assert.Equal("MainMenu", StartWorld.Scene);
    }

    [Fact]
    public void OptionsSetThroughActionsAreKeptInTheOptionsSaveAndReset()
    {
        TestWorld.Clear();
        var data = TestWorld.TempData();
        Slider music = null;
        TestWorld.OnScene("OptionsMenu", () =>
        {
            music = StartWorld.Make<Slider>("Music", s => { });
            // The action calls SetMusicVolume on slider changes, and the loader fills the slider
            // from MusicVolume when the scene loads.
            var action = StartWorld.Make<AudioManagerAction>("MusicAction", a => a.MethodName = "SetMusicVolume", music.gameObject);
            StartWorld.Make<AudioManagerLoader>("MusicLoader", l =>
            {
                l.ManagerPropertyName = "MusicVolume"; l.DependantBehaviour = music; l.PropertyName = "value";
            }, music.gameObject);
            music.onValueChanged.AddListener(action.ActionFloat);
        });
        var gm = TestWorld.Boot(data, StartWorld.Init(new SpawnMapBrush[0]));
        gm.GoToOptions();
        EngineHost.Run(0.1f);
        // A fresh data copy gives the default volume of 1.
        Assert.Equal(1f, music.value);

        // Setting the value fires onValueChanged, which reaches SetMusicVolume through the action.
        music.value = 0.25f;
        // These actions are made outside any scene and invoked directly; they reach the managers'
        // singletons.
        StartWorld.Make<GameControlsManagerAction>("Mouse", a => a.MethodName = "SetMouseSensitivity").ActionFloat(0.8f);
        StartWorld.Make<GamePlayManagerAction>("Terrain", a => a.MethodName = "SetDestructibleTerrain").ActionBool(true);
        Assert.Equal(0.25f, AudioManager.Instance.MusicSource.volume);
        Assert.Equal(0.8f, GameControlsManager.Instance.MouseSensitivity);
        Assert.True(GamePlayManager.Instance.DestructibleTerrain);

        // A new start reads the volumes back from the options save.
        gm = TestWorld.Boot(data, StartWorld.Init(new SpawnMapBrush[0]));
        // The second boot uses the same data folder, so the saved 0.25 is read back before any
        // scene sets it.
        Assert.Equal(0.25f, AudioManager.Instance.MusicVolume);
        gm.GoToOptions();
        EngineHost.Run(0.1f);
        Assert.Equal(0.25f, music.value);

        StartWorld.Make<GameManagerAction>("Reset", a => a.MethodName = "ResetSettings").Action();
        Assert.Equal(1f, AudioManager.Instance.MusicVolume);
        // The defaults after reset are volume 1, sensitivity 0.5 and terrain off.
        Assert.Equal(0.5f, GameControlsManager.Instance.MouseSensitivity);
        Assert.False(GamePlayManager.Instance.DestructibleTerrain);
        // The reset values are saved too: a fresh boot sees volume 1 again.
        gm = TestWorld.Boot(data, StartWorld.Init(new SpawnMapBrush[0]));
        Assert.Equal(1f, AudioManager.Instance.MusicVolume);
    }
}
