/*
 * Builds a battle scene that has a main camera, a CameraManager, a canvas and HUD prefabs, then
 * checks how the cameras, the HUD overlays and the game speed behave while the engine is stepped.
 * CameraHudKit.Dress and CameraHudKit.Scene are handed to BattleKit.StartBattle, which uses them
 * to prepare each unit prefab and to add the camera and HUD objects. Some tests instead clear the
 * world and build the scene piece by piece, still reusing Scene. Each test drives the game by
 * setting input axes or calling actions, then advances time with EngineHost.Run or Step before
 * asserting on the camera, the HUD or the Time settings.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The battle of BattleKit with a camera, the CameraManager and the HUD in the scene, and on each unit
/// prefab a unit camera and the unit's indicator.
/// </summary>
static class CameraHudKit
{
    /// <summary>
    /// Gives a unit prefab a camera perspective and a unit indicator, so instantiated units can be
    /// viewed by the CameraManager and get a HUD overlay.
    /// </summary>
    public static void Dress(GameObject prefab)
    {
        // Land mines get neither a camera nor an indicator, which is why the HUD test leaves them
        // out of the blue units.
        if (prefab.GetComponent<UnitClass>().UnitType == UnitType.LandMine) return;
        var view = prefab.AddComponent<UnitCameraPerspective>();
        // While the unit lives, the camera follows it from a point two units above its root.
        view.AlivePerspective = new SmoothTransformCameraPerspective { RelativeTo = prefab.transform, _Anchor = new Vector3(0, 2, 0) };
        // When the unit dies, its camera switches to the zoom-out perspective that the first test
        // measures as backing away from the wreck.
        view.DeadPerspective = new ZoomOutPerspective();
        if (prefab.GetComponent<UnitClass>().UnitType == UnitType.HeavyTank)     // only this one: the default
            view.PerspectiveIdent = CameraManager.PerspectiveIdent.FirstPerson;
        // Without this indicator the unit gets no HUD overlay, and Hud(unit) would find no
        // billboard for it.
        prefab.AddComponent<UnitIndicator>();
    }

    /// <summary>
    /// Creates a UI object with a RectTransform and attaches it under the given parent, for the HUD
    /// hierarchy.
    /// </summary>
    static GameObject Ui(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>The camera, the CameraManager, a canvas and the IndicatorManager with its prefabs.</summary>
    public static void Scene()
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 60, -300);
        camera.transform.rotation = Quaternion.Euler(20, 0, 0);
        var manager = new GameObject("CameraManager");
        // The object stays inactive while the component is added, so the manager's Awake runs only
        // after CameraObject has been assigned, once it is reactivated.
        manager.SetActive(false);
        manager.AddComponent<CameraManager>().CameraObject = camera;
        manager.SetActive(true);

        new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
        // Builds the prefab for one unit overlay: a billboard plus two child groups, one for
        // indicator icons and one for the bars.
        var group = EngineHost.NewPrefab("UnitHUD");
        group.AddComponent<RectTransform>();
        var hud = group.AddComponent<UnitHUD>();
        group.AddComponent<UIBillboard>();
        hud.indicatorParent = Ui("Indicators", group.transform);
        hud.healthbarsParent = Ui("Bars", group.transform);
        // Creates one slider with a fill child for each of the two bars, storing the first as the
        // health bar and the second as the armour bar.
        foreach (var name in new[] { "Health", "Armour" })
        {
            var slider = Ui(name, hud.healthbarsParent.transform).AddComponent<Slider>();
            slider.fillRect = (RectTransform)Ui("Fill", slider.transform).transform;
            if (name == "Health") hud.healthbar = slider; else hud.armorbar = slider;
        }
        // The activity prefab shows its icon on a child Image, while the bonus prefab uses an
        // Image on its own root.
        var activity = EngineHost.NewPrefab("Activity");
        activity.AddComponent<RectTransform>();
        activity.AddComponent<HUDActivityIndicator>().icon = Ui("Icon", activity.transform).AddComponent<Image>();
        var bonus = EngineHost.NewPrefab("Bonus");
        bonus.AddComponent<RectTransform>();
        bonus.AddComponent<HUDBonusIndicator>().icon = bonus.AddComponent<Image>();
        StartWorld.Make<IndicatorManager>("IndicatorManager", m =>
        {
            m.IndicatorGroupPrefab = hud;
            m.ActivityIndicatorPrefab = activity;
            m.BonusIndicatorPrefab = bonus;
            m.RepairSprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        });
    }

    /// <summary>
    /// Starts the shared battle with units dressed by Dress and the camera and HUD added by Scene.
    /// </summary>
    public static void StartBattle() { BattleKit.StartBattle(Dress, Scene); }
}

public class CameraHudTests
{
    static Transform Camera => CameraManager.Instance.CameraObject.transform;
    static UnitType TypeOf(GameObject unit) => unit.GetComponent<UnitClass>().UnitType;

    // The free camera moves, turns and zooms; next and previous cycle the units by team and
    // type (previous steps the type too), a group key jumps to a group, a movement key
    // returns to the free camera, and a unit's camera zooms out when the unit dies.
    [Fact]
    public void Camera_FreeCameraMovesTurnsZooms_UnitCamerasCycleByTeamTypeAndGroup()
    {
        CameraHudKit.StartBattle();
        var cm = CameraManager.Instance;
        // A new battle is expected to begin on the free camera.
        Assert.True(cm.UseFreeCamera);
        Vector3 start = Camera.position, forward = Camera.forward;
        Input.SetAxis("Forward", 1);
        EngineHost.Run(1f);
        Input.SetAxis("Forward", 0);
        EngineHost.Run(1f);
        // After one second of forward input plus one second of coasting, the camera must have
        // moved more than 20 units along its starting forward direction.
        Assert.True(Vector3.Dot(Camera.position - start, forward) > 20);
        float yaw = Camera.rotation.eulerAngles.y;
        Input.SetAxis("Mouse X", 1);
        EngineHost.Run(0.5f);
        Input.SetAxis("Mouse X", 0);
        // DeltaAngle keeps the yaw comparison correct when the angle wraps past 360 degrees.
        Assert.True(Mathf.DeltaAngle(yaw, Camera.rotation.eulerAngles.y) > 10);
        start = Camera.position;
        Input.SetAxis("Mouse ScrollWheel", 1);
        EngineHost.Run(1f);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.True(Vector3.Dot(Camera.position - start, Camera.forward) > 5);

        // Next alternates the teams; each visit to blue steps its type, forward or back.
        var blueTypes = new System.Collections.Generic.List<UnitType>();
        // Four presses of next are followed by four of previous. After each press the camera must
        // be on a unit of the current team, within 15 units of it.
        for (int i = 0; i < 8; i++)
        {
            if (i < 4) cm.SwitchNextUnitCamera(); else cm.SwitchPrevUnitCamera();
            EngineHost.Run(0.5f);
            var unit = cm.CurrentUnit[cm.CurrentTeam];
            Assert.True(cm.UseUnitCamera);
            Assert.Equal(cm.CurrentTeam, unit.GetComponent<ITeamAssignment>().Team);
            Assert.True(Vector3.Distance(Camera.position, unit.transform.position) < 15);
            if (cm.CurrentTeam == GameTeam.TeamBlue) blueTypes.Add(TypeOf(unit));
        }
        // Exactly four of the eight views fall on blue, so the team alternates on every press.
        Assert.Equal(4, blueTypes.Count);
        // Each blue visit shows a different type from the one before, whether stepping forward or
        // back.
        for (int i = 1; i < 4; i++) Assert.NotEqual(blueTypes[i - 1], blueTypes[i]);

        // One frame of horizontal movement input is enough to leave the unit camera.
        Input.SetAxis("Horizontal", 1);
        EngineHost.Step();
        Input.SetAxis("Horizontal", 0);
        Assert.True(cm.UseFreeCamera && !cm.UseUnitCamera);
        cm.SwitchNextGroupCamera((int)CameraManager.CameraGroupIdent.Aircraft);    // no aircraft
        Assert.True(cm.UseFreeCamera);
        // The tank group has units, so the manager switches to a unit camera.
        cm.SwitchNextGroupCamera((int)CameraManager.CameraGroupIdent.Tank);
        Assert.True(cm.UseUnitCamera);

        // The viewed blue heavy tank dies: its camera backs away from the wreck.
        while (TypeOf(cm.CurrentUnit[cm.CurrentTeam]) != UnitType.HeavyTank) cm.SwitchNextUnitCamera();
        var heavy = cm.CurrentUnit[cm.CurrentTeam];
        EngineHost.Run(0.5f);
        // The distance is measured after half a second, so the living camera has settled first.
        float before = Vector3.Distance(Camera.position, heavy.transform.position);
        heavy.GetComponent<UnitDeathController>().Die();
        EngineHost.Run(3f);
        Assert.True(Vector3.Distance(Camera.position, heavy.transform.position) > before + 4);
    }

    /// <summary>
    /// Single throws unless exactly one billboard targets the unit, so each unit must have exactly
    /// one overlay.
    /// </summary>
    static UnitHUD Hud(GameObject unit) =>
        Object.FindObjectsOfType<UIBillboard>().Single(b => b.target == unit).GetComponent<UnitHUD>();

    // Each unit gets its overlay on the HUD panel; its bars show what is left of the armour
    // and hit points and toggle with the HUD action; a bonus icon shows while a bonus applies.
    [Fact]
    public void Hud_EachUnitGetsItsOverlay_BarsFollowDamageAndToggle_BonusIconWhileItApplies()
    {
        CameraHudKit.StartBattle();
        var red = BattleKit.Units(GameTeam.TeamRed);
        // Land mines are excluded because Dress gives them no indicator.
        var blue = BattleKit.Units(GameTeam.TeamBlue).Where(u => TypeOf(u) != UnitType.LandMine).ToArray();
        var panel = GameObject.Find("HUDPanel").transform;
        Assert.All(red.Concat(blue), u => Assert.Equal(panel, Hud(u).transform.parent));
        var screen = UnityEngine.Camera.main.WorldToScreenPoint(red[0].transform.position + new Vector3(0, 3, 0));
        // The overlay sits at the screen point three units above the unit, within 0.01.
        Assert.True(Vector3.Distance(screen, Hud(red[0]).transform.position) < 0.01f);

        red[0].GetComponent<SimpleDamageController>().AddDamage(60, ArmourPiercingIdent.STANDARD);
        EngineHost.Step();
        var hud = Hud(red[0]);
        // After 60 damage the armour bar is empty and nine tenths of the hit points remain.
        Assert.Equal((0.9f, 0f), (hud.healthbar.value, hud.armorbar.value));
        // An empty bar hides its fill.
        Assert.False(hud.armorbar.fillRect.gameObject.activeSelf);
        // Bars start hidden. The HUD action toggles them for all units at once.
        Assert.False(hud.healthbarsParent.activeSelf);
        var action = StartWorld.Make<HUDManagerAction>("HealthbarsButton", a => a.MethodName = "ToggleHealthbars");
        action.Action();
        Assert.All(red.Concat(blue), u => Assert.True(Hud(u).healthbarsParent.activeSelf));
        action.Action();
        Assert.False(hud.healthbarsParent.activeSelf);

        // The bonus source stays inactive while it is configured, so its components start with the
        // radius and bonus already set.
        var source = new GameObject("Officer");
        source.SetActive(false);
        source.transform.position = red[1].transform.position;
        source.AddComponent<UnitDeathController>();
        var area = source.AddComponent<RadiusApplicability>();
        (area.Radius, area.UseTeam) = (5, false);
        var bonus = source.AddComponent<UnitLifetimeBonus>();
        (bonus.Applicability, bonus.FireBonus) = (area, source.AddComponent<SimpleFireBonus>());
        source.SetActive(true);
        EngineHost.Run(0.5f);
        var icon = Hud(red[1]).indicatorParent.GetComponentInChildren<HUDBonusIndicator>();
        // The icon reports a fire bonus with a value of 1 and has grown to nearly full scale.
        Assert.Equal((BonusIndicator.Fire, 1f), (icon.Bonus, icon.NewValue));
        Assert.True(icon.gameObject.activeSelf && icon.transform.localScale.x > 0.9f);
        // The first red unit is expected to be outside the radius and so shows no bonus icon.
        Assert.Null(Hud(red[0]).indicatorParent.GetComponentInChildren<HUDBonusIndicator>());
        // When the source dies, its lifetime bonus ends and the icon is hidden.
        source.GetComponent<UnitDeathController>().Die();
        EngineHost.Run(0.5f);
        Assert.False(icon.gameObject.activeSelf);
    }

    // The repair and resupply icons show while the unit is served at its base, then go.
    [Fact]
    public void Hud_RepairAndResupplyIconsShowWhileServedAtTheBase()
    {
        // This test builds its world directly, without BattleKit.StartBattle, and adds the camera
        // and HUD through Scene.
        TestWorld.Clear();
        BattleKit.Mechanics();
        PlaneKit.Ground();
        CameraHudKit.Scene();
        var airport = PlaneKit.Airport(Vector3.zero, GameTeam.TeamBlue);
        // The truck stays inactive while its components are added, and is activated only after it
        // is registered with the airport base.
        var truck = PlaneKit.Unit(PlaneKit.Inactive("Truck", new Vector3(0, 0, 20)), GameTeam.TeamBlue, UnitType.AntiAirTruck, MobilityType.Ground, new Vector3(2, 2, 5), 100);
        truck.AddComponent<Rigidbody>();
        var ammo = truck.AddComponent<UnitAmmoController>();
        (ammo._AmmoCapacity, ammo.SupplyOnStart, ammo.SupplyDelay) = (3, false, 1);
        truck.AddComponent<RespawnBase>()._RespawnPosition = new Vector3(0, 0, 20);
        truck.AddComponent<RepairInBase>();
        truck.AddComponent<ResupplyAmmoInBase>();
        truck.AddComponent<UnitIndicator>();
        airport.SetActive(true);
        airport.GetComponent<RegisterRespawnBase>().OnNewSpawn(truck);
        truck.SetActive(true);
        // One step runs before the damage so the truck's components have started.
        EngineHost.Step();
        truck.GetComponent<SimpleDamageController>().AddDamage(60, ArmourPiercingIdent.STANDARD);

        EngineHost.Run(1f);
        var icons = Hud(truck).indicatorParent.GetComponentsInChildren<HUDActivityIndicator>();
        // Both icons show after one second, ordered by their enum values for the comparison.
        Assert.Equal(new[] { ActivityIndicator.Resupply, ActivityIndicator.Repair }, icons.Select(i => i.Activity).OrderBy(a => a));
        Assert.All(icons, i => Assert.Equal(1f, i.transform.localScale.x));
        EngineHost.Run(4f);
        // Four seconds later, repair and resupply have ended and both icons are gone.
        Assert.Empty(Hud(truck).indicatorParent.GetComponentsInChildren<HUDActivityIndicator>());
    }

    // The artillery camera rides its shell in slow motion and comes back after the impact.
    [Fact]
    public void Camera_ArtilleryCameraRidesItsShellInSlowMotionAndComesBackAfterTheImpact()
    {
        TestWorld.Clear();
        DriveKit.FlatTerrain();
        CameraHudKit.Scene();
        var shell = DriveKit.Shell(10);
        shell.AddComponent<ExplosiveController>();
        shell.AddComponent<ExplodeOnBulletCollision>();
        shell.GetComponent<DestroyOnBulletCollision>().MakeKinematic = true;     // stops at the wall
        var prefab = DriveKit.Tank(Vector3.zero, shell);
        prefab.SetActive(false);
        var view = prefab.AddComponent<ArtilleryCameraPerspective>();
        view.FollowShellSlowMotion = true;
        view.AlivePerspective.RelativeTo = prefab.transform;
        var artillery = Object.Instantiate(prefab);                    // the cannon now tells the camera of its shots
        Object.Destroy(prefab);
        artillery.SetActive(true);
        var wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0, 1.5f, 80);
        // The wall spans z 75 to 85 in front of the tank, so the shell stops before the camera can
        // pass z 80.
        wall.AddComponent<BoxCollider>().size = new Vector3(40, 20, 10);
        EngineHost.Run(1f);
        var cm = CameraManager.Instance;
        // The red artillery becomes the viewed unit, and its camera position before firing is the
        // baseline.
        cm.SwitchNextUnitCamera();
        EngineHost.Run(0.5f);
        Assert.Same(artillery, cm.CurrentUnit[GameTeam.TeamRed]);
        float z = Camera.position.z;

        artillery.GetComponent<CannonFireController>().Fire();
        int frames = 0;
        float farthest = z;
        // Steps until time runs at normal speed again after more than ten frames, capped at 5000
        // frames.
        for (; frames < 5000 && !(Time.timeScale == 1 && frames > 10); frames++)
        {
            EngineHost.Step();
            farthest = Mathf.Max(farthest, Camera.position.z);
            // During the ride, time runs at 0.05 and the physics step at 0.001, which is 0.02 ×
            // 0.05, rounded to five decimals.
            if (frames == 10) Assert.Equal((0.05f, 0.001f), (Time.timeScale, Mathf.Round(Time.fixedDeltaTime * 1e5f) / 1e5f));
        }
        // The camera followed the shell more than 30 units forward but stayed short of the wall.
        Assert.True(farthest > z + 30 && farthest < 80);
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
        EngineHost.Run(1f);
        // One second after the impact, the camera is back within 15 units of the artillery.
        Assert.True(Vector3.Distance(Camera.position, artillery.transform.position) < 15);
    }

    // Pause, slow motion and super speed change the time scale and the physics step and
    // come back; while paused the battle stands still and the camera still moves.
    [Fact]
    public void GameSpeed_PauseSlowMotionAndSuperSpeedChangeTheTimeAndComeBack()
    {
        CameraHudKit.StartBattle();
        // Each button is a GameSpeedManagerAction that calls the named toggle method.
        GameSpeedManagerAction Button(string method) => StartWorld.Make<GameSpeedManagerAction>(method, a => a.MethodName = method);
        var (pause, slow, super) = (Button("TogglePause"), Button("ToggleSlowMotion"), Button("ToggleSuperSpeed"));
        float step = Time.fixedDeltaTime, time = Time.time;
        var camera = Camera.position;

        pause.Action();
        Input.SetAxis("Forward", 1);
        EngineHost.Run(1f);
        Input.SetAxis("Forward", 0);
        // While paused, game time does not advance at all, yet the free camera still moves more
        // than 10 units.
        Assert.Equal((0f, time), (Time.timeScale, Time.time));
        Assert.True(Vector3.Distance(camera, Camera.position) > 10);
        pause.Action();
        Assert.Equal(1f, Time.timeScale);

        slow.Action();
        Assert.Equal(0.05f, Time.timeScale);
        // Slow motion shrinks the physics step by the same factor of 20 as the time scale.
        Assert.Equal(step / 20, Time.fixedDeltaTime, 6);
        slow.Action();
        Assert.Equal((1f, step), (Time.timeScale, Time.fixedDeltaTime));

        super.Action();
        time = Time.time;
        EngineHost.Run(1f);
        // Super speed makes one second of running advance ten seconds of game time.
        Assert.Equal(10f, Time.time - time, 3);
        pause.Action();
        Assert.Equal(0f, Time.timeScale);
        var pathDone = GameSpeedManager.Instance.WrapPathCallback(p => { });
        GameSpeedManager.Instance.PathCallbackCount++;
        // Calls the wrapped path callback once the count has been raised, as a finished path
        // would.
        pathDone(null);                                              // a path that comes back while paused
        // The pause must hold through the path callback.
        Assert.Equal(0f, Time.timeScale);
        pause.Action();
        // Unpausing returns to super speed, the speed that was active before the pause.
        Assert.Equal(10f, Time.timeScale);
        super.Action();
        Assert.Equal((1f, step), (Time.timeScale, Time.fixedDeltaTime));
    }
}
