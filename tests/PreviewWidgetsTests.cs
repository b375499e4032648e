/*
 * Builds the sandbox editor's canvas by hand (a hidden preview panel, a caption copying its title,
 * a brush bar of two buttons in a selection group, a start-only scrollbar and a tutorial step) and
 * checks how these widgets react to clicks, keys and enabling. Boot registers that builder for the
 * "Sandbox" scene and boots the world with the tank and landmine brushes. It then swaps hand-made
 * prefabs into the spawnable registry before the engine first runs. Each brush button click first
 * selects its control in the group and then asks the panel to show that brush. The working
 * directory points at a temporary data folder for the life of each test instance and is restored
 * in Dispose.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The sandbox editor's unit preview panel and its UI widgets: brush buttons in a selection group
/// that open the preview of their unit, composed as the editor's scene would be.
/// </summary>
public class PreviewWidgetsTests : IDisposable
{
    /// <summary>
    /// Four distinct colours, so each assertion can tell which source set a colour: red and blue
    /// for the panel's team text, grey for unselected or disabled, and yellow for selected.
    /// </summary>
    static readonly Color Red = new Color(0.8f, 0.1f, 0.1f, 1f), Blue = new Color(0.1f, 0.2f, 0.9f, 1f);
    static readonly Color Grey = new Color(0.5f, 0.5f, 0.5f, 1f), Yellow = new Color(1f, 0.9f, 0.2f, 1f);

    /// <summary>
    /// Captured when the instance is created, before the constructor changes directory, so Dispose
    /// can put it back.
    /// </summary>
    readonly string OldDirectory = Directory.GetCurrentDirectory();
    readonly string Data = TestWorld.TempData();
    /// <summary>
    /// The number passed last comes back as the panel's Cost row: 450 for the tank, 40 for the
    /// mine.
    /// </summary>
    readonly SpawnMapBrush Tank = StartWorld.Brush(GameTeam.TeamRed, UnitType.MediumTank, 450);
    readonly SpawnMapBrush Mine = StartWorld.Brush(GameTeam.TeamBlue, UnitType.LandMine, 40);
    PreviewPanelLoader Panel;
    Button TankButton, MineButton;
    SelectGroup Group;
    Animator Step;
    Text Caption;
    Scrollbar BarScroll;

    public PreviewWidgetsTests() { Directory.SetCurrentDirectory(Data); }   // sandbox saves go to the working directory

    public void Dispose() { Directory.SetCurrentDirectory(OldDirectory); }

    /// <summary>
    /// Parents first and then adds the components in the given order; SetParent with false keeps
    /// the new RectTransform's local values instead of its world position.
    /// </summary>
    static GameObject Ui(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (var c in components) go.AddComponent(c);
        return go;
    }

    /// <summary>
    /// A medium tank prefab: 300 HP behind 120 heavy tank armour, a cannon (120 damage, reload 2 s,
    /// 40 shells, 400 m, turret 30 deg/s) and, while it lives, +25 % fire for allies within 30 m.
    /// </summary>
    static GameObject TankPrefab()
    {
        // Each value set here is read back in the panel rows checked below: a 2 s reload is shown
        // as 60 / 2 = 30 RPM, turn speed 30 as "30 deg / sec", multiplier 1.25 as "+25%" and
        // radius 30 as "within 30 m".
        var tank = EngineHost.NewPrefab("MediumTank");
        tank.AddComponent<UnitClass>().UnitType = UnitType.MediumTank;
        tank.AddComponent<SimpleUnitInfo>();
        var damage = tank.AddComponent<SimpleDamageController>();
        damage._HitPoints = 300;
        damage._Armour = 120;
        damage.ArmourIdent = new ArmourIdent { ArmourKind = ArmourKind.TankArmour, Heaviness = UnitHeaviness.Heavy };
        tank.AddComponent<UnitDeathController>();
        // The preview copy is expected to have a kinematic Rigidbody and no Animator, so both are
        // added here to show that the panel changes them.
        tank.AddComponent<Rigidbody>();
        tank.AddComponent<Animator>();
        // The same turret child serves as the cannon for both the fire controller and the turn
        // controller.
        var turret = new GameObject("Turret");
        turret.transform.SetParent(tank.transform);
        var cannon = tank.AddComponent<CannonFireController>();
        cannon.Cannon = turret;
        cannon.BulletPrefab = EngineHost.NewPrefab("Shell");
        var shell = cannon.BulletPrefab.AddComponent<AddDamageOnBulletCollision>();
        shell._DamageAmount = 120;
        shell.Piercing = new ArmourPiercingIdent { ArmourPiercingKind = ArmourPiercingKind.TankShell, Heaviness = UnitHeaviness.Medium };
        cannon.ReloadTime = 2;
        var turn = tank.AddComponent<TransformCannonTurnController>();
        turn.Cannon = turret;
        turn._TurnSpeed = 30;
        tank.AddComponent<CannonDirectAimController>()._StrikingDistance = 400;
        tank.AddComponent<UnitAmmoController>()._AmmoCapacity = 40;
        tank.AddComponent<UnitFireBurstController>();
        var bonus = tank.AddComponent<UnitLifetimeBonus>();
        var fire = tank.AddComponent<SimpleFireBonus>();
        fire.FireMultiplier = 1.25f;
        bonus.FireBonus = fire;
        var radius = tank.AddComponent<RadiusApplicability>();
        radius.Radius = 30;
        bonus.Applicability = radius;
        return tank;
    }

    /// <summary>A landmine prefab: 10 HP, no weapon; its death costs listed units 10 armour and 20 %.</summary>
    static GameObject MinePrefab()
    {
        // No armour is set and no weapon component is added; the panel is expected to show 0
        // armour, the "regular" class and no weapon rows.
        var mine = EngineHost.NewPrefab("LandMine");
        mine.AddComponent<SimpleUnitInfo>();
        mine.AddComponent<SimpleDamageController>()._HitPoints = 10;
        var penalty = mine.AddComponent<BonusOnDeath>();
        penalty.IsPenalty = true;
        var armour = mine.AddComponent<SimpleArmourBonus>();
        // An add of -10 with a multiplier of 0.8 is listed as "-10 -20%", so the multiplier reads
        // as a 20 % loss.
        armour.ArmourAdd = -10;
        armour.ArmourMultiplier = 0.8f;
        penalty.ArmourBonus = armour;
        // An object list applicability is listed as "(listed units)".
        penalty.Applicability = mine.AddComponent<ObjectListApplicability>();
        return mine;
    }

    /// <summary>
    /// The sandbox scene's brush bar and preview panel: each brush button selects itself in the
    /// group and shows its brush in the (hidden) panel; a tutorial step lights up with the tank's.
    /// </summary>
    void BuildSandbox()
    {
        var canvas = Ui("Canvas", null, typeof(Canvas));
        var panel = Ui("PreviewPanel", canvas);
        // The panel starts inactive, and the first brush click is expected to activate it.
        panel.SetActive(false);
        Panel = panel.AddComponent<PreviewPanelLoader>();
        Panel.UnitContainer = Ui("UnitContainer", panel, typeof(UnitPreviewLoader));
        Panel.Title = Ui("Title", panel, typeof(Text));
        Panel.DescriptionHeader = Ui("Header", panel, typeof(Text));
        Panel.DescriptionContent = Ui("Content", panel, typeof(Text));
        Panel.VerticalScroll = Ui("Scroll", panel, typeof(Scrollbar));
        Panel.RedTeamColor = Red;
        Panel.BlueTeamColor = Blue;

        Caption = Ui("Caption", canvas, typeof(Text)).GetComponent<Text>();
        // The caption copies whatever text the panel's Title object holds, so it follows the unit
        // being shown.
        Caption.gameObject.AddComponent<TextCopyFromOther>().CopySource = Panel.Title;

        Group = Ui("BrushBar", canvas, typeof(SelectGroup)).GetComponent<SelectGroup>();
        var scroll = Ui("BrushBarScroll", canvas);
        // The scrollbar object stays inactive while SetScrollbarValue is configured and is only
        // activated afterwards, so its enable already sees StartOnly and Value 1.
        scroll.SetActive(false);
        BarScroll = scroll.AddComponent<Scrollbar>();
        var setScroll = scroll.AddComponent<SetScrollbarValue>();
        setScroll.StartOnly = true;
        setScroll.Value = 1;
        scroll.SetActive(true);
        var tooltip = EngineHost.NewPrefab("Tooltip");
        Func<SpawnMapBrush, Button> brushButton = brush =>
        {
            var go = Ui(brush.UnitIdent.UnitType + "Brush", Group.gameObject);
            // Each button object is built inactive and activated at the end, once every component
            // on it and on its label is configured.
            go.SetActive(false);
            var button = go.AddComponent<Button>();
            go.AddComponent<Image>().color = Grey;
            go.AddComponent<Animator>();
            var control = go.AddComponent<SelectableControl>();
            control.SelectGroupObject = Group.gameObject;
            go.AddComponent<ImageColorOnSelected>().SelectColor = Yellow;
            go.AddComponent<ButtonColorOnSelection>().SelectNormalColor = Yellow;
            go.AddComponent<AnimationOnSelected>();
            go.AddComponent<TooltipOnDisabled>().TooltipPrefab = tooltip;
            var label = Ui("Label", go);
            label.SetActive(false);
            label.AddComponent<Text>();
            var labelColor = label.AddComponent<TextColorOnInteractable>();
            // The label's colour follows the interactable state of the button object: white when
            // it is enabled and grey when it is not.
            labelColor._InteractableObject = go;
            labelColor.NormalColor = Color.white;
            labelColor.DisabledColor = Grey;
            label.SetActive(true);
            // Listeners run in the order they are added, so the selection changes before the panel
            // is shown.
            button.onClick.AddListener(control.Select);
            button.onClick.AddListener(() => Panel.ShowPreviewPanel(brush));
            go.SetActive(true);
            return button;
        };
        TankButton = brushButton(Tank);
        MineButton = brushButton(Mine);

        var step = Ui("TutorialStep", canvas, typeof(Animator), typeof(TutorialStepController));
        Step = step.GetComponent<Animator>();
        var tankControl = TankButton.GetComponent<SelectableControl>();
        // Only the tank's control drives the tutorial step: its select and unselect events switch
        // the step on and off, seen as the Animator's "Active" and "Inactive" flags.
        tankControl.SelectEvent.AddListener(() => step.GetComponent<TutorialStepController>().SetActiveStep(true));
        tankControl.UnselectEvent.AddListener(() => step.GetComponent<TutorialStepController>().SetActiveStep(false));
    }

    void Boot()
    {
        // Clearing first removes whatever an earlier boot left, so the scene builder runs against
        // a fresh world.
        TestWorld.Clear();
        TestWorld.OnScene("Sandbox", BuildSandbox);
        TestWorld.Boot(Data, StartWorld.Init(new[] { Tank, Mine }));
        // The prefabs are replaced after the brushes are registered but before the engine runs or
        // any click happens, so every preview here is built from the hand-made prefabs above.
        SpawnableUnitRegistry.Instance.FindSpawnable(Tank.UnitIdent).Prefab = TankPrefab();
        SpawnableUnitRegistry.Instance.FindSpawnable(Mine.UnitIdent).Prefab = MinePrefab();
        EngineHost.Run(0.1f);
        Assert.Equal(SceneState.InEditor, GameManager.Instance.SceneState);
    }

    /// <summary>
    /// Calls the button's click handler directly, with no raycast and no routing through the event
    /// system.
    /// </summary>
    static void Click(Button button) { button.OnPointerClick(new PointerEventData(EventSystem.current)); }

    static string Text(GameObject go) { return go.GetComponent<Text>().text; }

    [Fact]
    public void SelectingABrushShowsItsUnitTurningWithWeaponDefenceBonusAndCostRows()
    {
        Boot();
        Click(TankButton);

        Assert.True(Panel.gameObject.activeSelf);
        var model = Panel.CurrentPreview;
        // The preview model is expected as a child of the unit container, not of the panel itself.
        Assert.Same(Panel.UnitContainer.transform, model.transform.parent);
        Assert.True(model.GetComponent<Rigidbody>().isKinematic);
        // The rotation is taken before running, so the turn made during one second of engine time
        // can be measured.
        var before = model.transform.rotation;
        EngineHost.Run(1f);
        Assert.Null(model.GetComponent<Animator>());
        Assert.Equal(20f, Quaternion.Angle(before, model.transform.rotation), 0);   // 20 deg a second about up

        Assert.Equal("Tank", Text(Panel.Title));
        Assert.Equal(Red, Panel.TitleText.color);
        Assert.Equal(Red, Panel.DescriptionContentText.color);
        Assert.Equal(1f, Panel.VerticalScroll.GetComponent<Scrollbar>().value);
        // Header and content are parallel newline-separated columns: line i of the header names
        // the value on line i of the content.
        var header = Text(Panel.DescriptionHeader).Split('\n');
        var content = Text(Panel.DescriptionContent).Split('\n');
        string[] rows = {
            "Unit class:|Medium tank", "HP:|300", "Armour:|120", "Armour class:|heavy tank*",
            "Fire damage:|120", "Damage class:|tank shell*", "Fire RPM:|30", "Ammo capacity:|40 with resupply",
            "Fire range:|400 meters", "Turret turn:|30 deg / sec", "Fire bonus:|+25% (allies within 30 m)", "Cost:|450" };
        for (int i = 0; i < rows.Length; i++)
            Assert.Equal(rows[i], header[i] + "|" + content[i]);
        // The line right after the last row is skipped, and the footnote for the starred classes
        // follows it.
        Assert.StartsWith("*Different damage classes", content[rows.Length + 1]);
    }

    [Fact]
    public void AUnitWithoutWeaponsShowsNoWeaponRowsAndAPenaltyWithItsSigns()
    {
        Boot();
        Click(MineButton);

        Assert.Equal("Landmine", Text(Panel.Title));
        Assert.Equal(Blue, Panel.TitleText.color);
        // The header ends with a newline after every row, and it has no row for any weapon value.
        Assert.Equal("HP:\nArmour:\nArmour class:\nArmour penalty on death:\nCost:\n", Text(Panel.DescriptionHeader));
        // The penalty shows both its add and its multiplier with their signs, and a blank line
        // separates the cost from the footnote.
        Assert.StartsWith("10\n0\nregular*\n-10 -20% (listed units)\n40\n\n*", Text(Panel.DescriptionContent));
    }

    [Fact]
    public void APanelShownAgainKeepsItsModelForTheSameUnitAndEscapeUnloadsIt()
    {
        Boot();
        Click(TankButton);
        var tank = Panel.CurrentPreview;
        // Showing the same brush again keeps the existing model instead of building another.
        Click(TankButton);
        Assert.Same(tank, Panel.CurrentPreview);

        Click(MineButton);
        // One step lets the old model's destruction complete; the == null check relies on Unity
        // reporting destroyed objects as null.
        EngineHost.Step();
        Assert.True(tank == null);
        var mine = Panel.CurrentPreview;

        // Escape is held for one step and released on the next; after that the panel is expected
        // hidden, its model destroyed and the container unloaded.
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        Input.SetKey(KeyCode.Escape, false);
        EngineHost.Step();
        Assert.False(Panel.gameObject.activeSelf);
        Assert.True(mine == null);
        Assert.False(Panel.UnitContainer.GetComponent<UnitPreviewLoader>().Loaded);
    }

    [Fact]
    public void ASelectionGroupKeepsOneBrushSelectedAndRecoloursIt()
    {
        Boot();
        var tankImage = TankButton.GetComponent<Image>();
        Click(TankButton);
        // The group records the clicked control as its current selection.
        Assert.Same(TankButton.GetComponent<SelectableControl>(), Group.CurrentSelection);
        Assert.Equal(Yellow, tankImage.color);
        Assert.Equal(Yellow, TankButton.colors.normalColor);
        Assert.True(TankButton.GetComponent<Animator>().GetBool("Selected"));
        Assert.True(Step.GetBool("Active"));

        // Selecting the mine in the same group unselects the tank, which brings back its grey
        // image, its white normal button colour and a false "Selected" animator flag.
        Click(MineButton);
        Assert.False(TankButton.GetComponent<SelectableControl>().Selected);
        Assert.Equal(Grey, tankImage.color);
        Assert.Equal(Color.white, TankButton.colors.normalColor);
        Assert.False(TankButton.GetComponent<Animator>().GetBool("Selected"));
        Assert.Equal(Yellow, MineButton.GetComponent<Image>().color);
        Assert.True(Step.GetBool("Inactive"));

        // ClearSelection unselects the current control without any click.
        Group.ClearSelection();
        Assert.False(MineButton.GetComponent<SelectableControl>().Selected);
        Assert.Equal(Grey, MineButton.GetComponent<Image>().color);
    }

    [Fact]
    public void ADisabledControlGreysItsLabelAndShowsItsTooltipOverItWhileThePointerIsOn()
    {
        Boot();
        var label = MineButton.GetComponentInChildren<Text>();
        Assert.Equal(Color.white, label.color);
        MineButton.interactable = false;                             // e.g. more than the money left
        // The label colour is checked only after a step, giving its colour component a frame to
        // react to the change.
        EngineHost.Step();
        Assert.Equal(Grey, label.color);

        var pointer = new PointerEventData(EventSystem.current);
        MineButton.GetComponent<TooltipOnDisabled>().OnPointerEnter(pointer);
        // Unity names an instantiated copy after its prefab with "(Clone)" appended, which is how
        // the tooltip is found.
        var shown = GameObject.Find("Tooltip(Clone)");
        // The tooltip is placed under the canvas root, at the button's position.
        Assert.Same(MineButton.transform.root, shown.transform.parent);
        Assert.Equal(MineButton.transform.position, shown.transform.position);
        MineButton.GetComponent<TooltipOnDisabled>().OnPointerExit(pointer);
        EngineHost.Step();
        Assert.True(shown == null);

        // The tank button is still interactable, so entering it shows no tooltip.
        TankButton.GetComponent<TooltipOnDisabled>().OnPointerEnter(pointer);
        Assert.Null(GameObject.Find("Tooltip(Clone)"));
    }

    [Fact]
    public void ACaptionCopiesThePreviewTitleAndAStartOnlyScrollbarIsSetOncePerEnable()
    {
        Boot();
        Assert.Equal(1f, BarScroll.value);
        BarScroll.value = 0.3f;                                      // the player scrolls
        // After a click and a step, the caption holds the shown unit's title, and the player's
        // scroll value is left alone because the value is only set at start.
        Click(TankButton);
        EngineHost.Step();
        Assert.Equal("Tank", Caption.text);
        Assert.Equal(0.3f, BarScroll.value);

        // Disabling and enabling the object counts as a new start, so the next step sets the value
        // back to 1.
        BarScroll.gameObject.SetActive(false);
        BarScroll.gameObject.SetActive(true);
        EngineHost.Step();
        Assert.Equal(1f, BarScroll.value);
    }
}
