/*
 * Registers scene hooks that build level-menu and editor widgets, then drives a GameManager
 * through campaign menus, levels and battles and asserts unlock progress, editor layouts, budgets
 * and widget state. The callbacks given to TestWorld.OnScene assign the widget fields, so each
 * assertion reads the widgets of the scene built most recently. Go and Battle advance the engine
 * after each action so that scene changes and component updates land before the asserts. Data
 * stays the same across both Boot calls in one test, which lets the second boot read the saved
 * progress back.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CampaignTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own data folder. Reusing
    /// it within a test is what carries progress into a second boot.
    /// </summary>
    readonly string Data = TestWorld.TempData();
    readonly SpawnMapBrush[] Brushes = StartWorld.StandardBrushes();
    Button[] LevelButtons;
    RawImage[] Markers;
    GameObject AdminControl, PlayerControl;
    Text Label;
    Button TankButton, LockedButton;
    Dropdown Difficulty;

    /// <summary>
    /// First throws when no standard brush matches both team and unit type.
    /// </summary>
    SpawnMapBrush BrushOf(GameTeam team, UnitType type) { return Brushes.First(b => b.UnitIdent.TeamIdent == team && b.UnitIdent.UnitType == type); }

    /// <summary>The level menus (level buttons, coloured markers, admin controls) and the campaign editors (label, unit buttons, difficulty).</summary>
    GameManager Boot()
    {
        TestWorld.Clear();
        // Both campaign menus share this builder, so the same fields serve the Soviet and the
        // German level menus.
        Action menu = () =>
        {
            LevelButtons = new Button[3];
            Markers = new RawImage[3];
            for (int i = 0; i < 3; i++)
            {
                // Copying i into level makes each lambda capture its own level number instead of
                // the loop variable's final value.
                int level = i + 1;
                LevelButtons[i] = StartWorld.Make<Button>("Level" + level, b => b.gameObject.AddComponent<LevelButton>().Level = level);
                Markers[i] = StartWorld.Make<RawImage>("Marker" + level, r =>
                {
                    // Markers start gray. The test expects level 1 green and level 2 still gray on
                    // a fresh campaign.
                    r.color = Color.gray;
                    var c = r.gameObject.AddComponent<ColorOnLevel>();
                    c.Level = level;
                    c.UnlockedColor = Color.green;
                });
            }
            AdminControl = new GameObject("Unlock");
            PlayerControl = new GameObject("StartOver");
            // AdminOnly gets one control to show and one to hide. The tests expect the reverse
            // visibility once admin mode is on.
            StartWorld.Make<AdminOnly>("Admin", a => { a.AdminControls = new[] { AdminControl }; a.HideControls = new[] { PlayerControl }; });
        };
        TestWorld.OnScene("SovietCampaignLevelMenu", menu);
        TestWorld.OnScene("GermanCampaignLevelMenu", menu);
        Action<GameTeam, UnitType> editor = (team, locked) =>
        {
            Label = StartWorld.Make<Text>("Label", t => t.gameObject.AddComponent<CampaignInfoController>());
            TankButton = StartWorld.Make<Button>("Tank", b => b.gameObject.AddComponent<LevelUnitButton>().Unit = BrushOf(team, UnitType.LightTank));
            LockedButton = StartWorld.Make<Button>("Locked", b => b.gameObject.AddComponent<LevelUnitButton>().Unit = BrushOf(team, locked));
            // The dropdown's value-change event calls SwitchDifficulty, so assigning
            // Difficulty.value in a test changes the budget.
            Difficulty = StartWorld.Make<Dropdown>("Difficulty", d => d.onValueChanged.AddListener(d.gameObject.AddComponent<DifficultyDropdown>().SwitchDifficulty));
        };
        TestWorld.OnScene("SovietCampaignEditor", () => editor(GameTeam.TeamRed, UnitType.MilitaryBunker));
        TestWorld.OnScene("GermanCampaignEditor", () => editor(GameTeam.TeamBlue, UnitType.MilitaryBunker));
        // Hooks must be registered before booting, or scenes entered later would have no widgets.
        var gm = TestWorld.Boot(Data, StartWorld.Init(Brushes));
        EngineHost.Run(0.1f);
        return gm;
    }

    static void Go(Action action)
    {
        action();
        EngineHost.Run(0.1f);
    }

    /// <summary>A battle of the current level, ended with this winner.</summary>
    static void Battle(GameManager gm, GameTeam? winner)
    {
        gm.GoToGamePlay();
        // The battle runs 1.2 s before it is ended with the given stats.
        EngineHost.Run(1.2f);
        gm.GamePlayEnded(new GamePlayStats { Winner = winner });
        EngineHost.Run(0.1f);
    }

    [Fact]
    public void SovietCampaignOpensLevelsWithLayoutBudgetAndLocksAndAWinUnlocksTheNext()
    {
        var gm = Boot();
        Go(gm.GoToCampaignFactionMenu);
        Go(gm.GoToSovietCampaignLevelMenu);
        // A fresh campaign opens level 1 only.
        Assert.Equal(new[] { true, false, false }, LevelButtons.Select(b => b.interactable));
        Assert.Equal(new[] { Color.green, Color.gray }, Markers.Take(2).Select(m => m.color));
        Assert.False(AdminControl.activeSelf);

        Go(() => gm.GoToCampaignLevel(1));
        Assert.Equal("SovietCampaignEditor", StartWorld.Scene);
        // For level 1 the enemy layout sits in the blue editor, three blue units. The player's red
        // side starts empty with a budget.
        var enemy = gm.BlueCampaignMapEditor.ToSpawnMap().Units;
        Assert.Equal(3, enemy.Count);
        Assert.All(enemy, u => Assert.Equal(GameTeam.TeamBlue, u.UnitIdent.TeamIdent));
        Assert.Equal(0, gm.RedCampaignMapEditor.UnitCount);
        Assert.Equal(8500, gm.RedCampaignMapEditor.MoneyLimit);
        Assert.Equal(new[] { "Normal", "Hard", "Impossible" }, Difficulty.options.Select(o => o.text));
        // The default is index 1, "Hard", with 8500. Choosing index 0, "Normal", raises the budget
        // to 9000.
        Assert.Equal(1, Difficulty.value);
        Difficulty.value = 0;
        Assert.Equal(9000, gm.RedCampaignMapEditor.MoneyLimit);
        Assert.True(TankButton.interactable);
        Assert.False(LockedButton.interactable);
        Assert.Equal("Soviet campaign: Level 1", Label.text);

        Battle(gm, GameTeam.TeamRed);
        Assert.Equal("GamePlayStats", StartWorld.Scene);
        // A red win on level 1, the highest unlocked, raises MaxLevel from 1 to 2.
        Assert.Equal(2, gm.GetCampaignProgressForTeam(GameTeam.TeamRed).MaxLevel);
        Go(gm.CloseStats);
        Assert.Equal("SovietCampaignLevelMenu", StartWorld.Scene);
        Assert.True(LevelButtons[1].interactable);

        // A new start reads the progress back.
        gm = Boot();
        // This boot reuses Data, so the saved MaxLevel of 2 comes back.
        Assert.Equal(2, gm.GetCampaignProgressForTeam(GameTeam.TeamRed).MaxLevel);

        Go(gm.GoToSovietCampaignLevelMenu);
        gm.CampaignStartOver();
        Assert.Equal(1, gm.GetCampaignProgressForTeam(GameTeam.TeamRed).MaxLevel);
        // Admin mode unlocks even level 10 and swaps which controls are visible.
        Go(gm.ActivateAdmin);
        Assert.True(gm.LevelUnlocked(10));
        Assert.True(LevelButtons[2].interactable);
        Assert.True(AdminControl.activeSelf);
        Assert.False(PlayerControl.activeSelf);
    }

    [Fact]
    public void GermanCampaignLoadsTheRedLayoutWithTheBlueBudget()
    {
        var gm = Boot();
        Go(gm.GoToGermanCampaignLevelMenu);
        gm.ActivateAdmin();
        Go(() => gm.GoToCampaignLevel(2));
        Assert.Equal("GermanCampaignEditor", StartWorld.Scene);
        // In the German campaign the red editor holds the four-unit enemy layout with a MoneyLimit
        // of -1. The blue side gets the 9000 budget.
        Assert.Equal(4, gm.RedCampaignMapEditor.UnitCount);
        Assert.Equal(-1, gm.RedCampaignMapEditor.MoneyLimit);
        Assert.Equal(9000, gm.BlueCampaignMapEditor.MoneyLimit);
        Assert.Equal("German campaign: Level 2", Label.text);
        Assert.True(TankButton.interactable);
        Assert.False(LockedButton.interactable);
        Assert.False(gm.UnitUnlocked(new SpawnableUnitIdent(GameTeam.TeamBlue, UnitType.SpecialWeapon, "Die Glocke")));
    }

    [Fact]
    public void OnlyAWinOnTheHighestUnlockedLevelUnlocksTheNext()
    {
        var gm = Boot();
        // With no faction chosen, not even level 1 counts as unlocked.
        Assert.False(gm.LevelUnlocked(1));   // no faction chosen
        Go(gm.GoToSovietCampaignLevelMenu);
        // Valid levels run from 1 to 10. Both 0 and 11 are rejected.
        Assert.False(gm.LevelUnlocked(0));
        Assert.False(gm.LevelUnlocked(11));
        var progress = gm.GetCampaignProgressForTeam(GameTeam.TeamRed);
        // The returned progress object is live, so setting MaxLevel here changes what the manager
        // sees.
        progress.MaxLevel = 3;

        Go(() => gm.GoToCampaignLevel(2));
        Battle(gm, GameTeam.TeamRed);         // replay of an earlier level
        // A win on level 2 while MaxLevel is 3 leaves it at 3.
        Assert.Equal(3, progress.MaxLevel);

        Go(() => gm.GoToCampaignLevel(3));
        Battle(gm, GameTeam.TeamBlue);        // lost
        Battle(gm, null);                     // draw
        Assert.Equal(3, progress.MaxLevel);
        Go(gm.CloseStats);
        // Closing stats after a loss or draw returns to the editor rather than the level menu.
        Assert.Equal("SovietCampaignEditor", StartWorld.Scene);

        progress.MaxLevel = 10;
        Go(() => gm.GoToCampaignLevel(10));
        Battle(gm, GameTeam.TeamRed);         // the last level
        // Winning level 10 keeps MaxLevel at 10, and closing stats leads back to the faction menu.
        Assert.Equal(10, progress.MaxLevel);
        Go(gm.CloseStats);
        Assert.Equal("CampaignFactionMenu", StartWorld.Scene);
    }
}
