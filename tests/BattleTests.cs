using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Scene objects and unit prefabs composed from the project's components, as the editor would.
/// </summary>
static class BattleKit
{
    public static readonly ArmourIdent TankArmour = new ArmourIdent { ArmourKind = ArmourKind.TankArmour, Heaviness = UnitHeaviness.Medium };

    public static ArmourPiercingIdent Piercing(ArmourPiercingKind kind) =>
        new ArmourPiercingIdent { ArmourPiercingKind = kind, Heaviness = UnitHeaviness.Medium };

    /// <summary>
    /// The MechanicsManager with a table for tank armour: tank shells deal full damage, machine
    /// guns none; and a particle for explosions.
    /// </summary>
    public static MechanicsManager Mechanics()
    {
        var go = new GameObject("MechanicsManager");
        go.SetActive(false);
        var mechanics = go.AddComponent<MechanicsManager>();
        var register = go.AddComponent<RegisterStandardDamage>();
        register.Matrix = new StandardDamageDescriptorMatrix
        {
            Entries = new[] { new StandardDamageDescriptorMatrix.ArmourEntry {
                Armour = TankArmour,
                Entries = new[] {
                    new StandardDamageDescriptorMatrix.PiercingEntry { Multiplier = 1, MinHeaviness = UnitHeaviness.Light, MaxHeaviness = UnitHeaviness.UltraHeavy, ArmourPiercingKind = ArmourPiercingKind.TankShell },
                    new StandardDamageDescriptorMatrix.PiercingEntry { Multiplier = 0, MinHeaviness = UnitHeaviness.Light, MaxHeaviness = UnitHeaviness.UltraHeavy, ArmourPiercingKind = ArmourPiercingKind.MachineGun },
                } } }
        };
        go.SetActive(true);
        ParticleManager.Instance.RegisterParticle(new[] { ParticleTag.TreeExplosion }, 0, ParticleManager.MAX_SIZE, EngineHost.NewPrefab("Blast"));
        return mechanics;
    }

    /// <summary>
    /// A tank on the given (inactive or prefab) object: 100 hit points behind 50 armour; it dies,
    /// is immobilised, crashes and explodes (once dead, when hit again) with splash damage, a
    /// sound, a particle and a layer change.
    /// </summary>
    public static GameObject Tank(GameObject go, UnitType type = UnitType.MediumTank, GameTeam team = GameTeam.TeamRed)
    {
        go.tag = "Unit";
        go.layer = LayerMask.NameToLayer("Unit");
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(3, 2, 5);
        box.center = new Vector3(0, 1, 0);                          // standing on its pivot
        go.AddComponent<Rigidbody>().useGravity = false;
        var unitClass = go.AddComponent<UnitClass>();
        unitClass.UnitType = type;
        unitClass.UnitIdent = new UnitIdent { SpawnableUnit = new SpawnableUnitIdent(team, type), BaseIdent = "" };
        go.AddComponent<SimpleUnitInfo>();
        var damage = go.AddComponent<SimpleDamageController>();
        damage._HitPoints = 100;
        damage._Armour = 50;
        damage.ArmourIdent = TankArmour;
        go.AddComponent<UnitDeathController>();
        go.AddComponent<ExplosiveController>();
        go.AddComponent<ExplodeOnBulletCollision>().DeadOnly = true;
        go.AddComponent<DieOnExplosion>();
        var splash = go.AddComponent<UnitAddDamageOnExplosion>();
        splash.DamageAmount_ = 30;
        splash.DamageRange = 12;
        go.AddComponent<ChangeLayerOnExplosion>();
        var sound = go.AddComponent<PlayOnExplosion>();
        sound.AudioSource = go.AddComponent<AudioSource>();
        sound.AudioSource.pitch = 0;                                // playing sets a random pitch of 0.8 to 1.2
        sound.AudioClip = AudioClip.Create("boom", 44100, 1, 44100, false);
        var particle = go.AddComponent<ParticleOnExplosion>();
        particle.ParticleTags = new[] { ParticleTag.TreeExplosion };
        go.AddComponent<UnitCollisionController>();
        go.AddComponent<CrashOnUnitCollision>();
        return go;
    }

    /// <summary>A tank standing in the scene.</summary>
    public static GameObject Tank(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        Tank(go);
        go.SetActive(true);
        return go;
    }

    /// <summary>A shell flying at the target with the given damage and piercing.</summary>
    public static GameObject Shell(Vector3 from, GameObject target, float damage, ArmourPiercingKind kind = ArmourPiercingKind.TankShell)
    {
        var go = new GameObject("shell");
        go.SetActive(false);
        go.transform.position = from;
        go.AddComponent<SphereCollider>().radius = 0.1f;
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.velocity = (target.transform.position - from).normalized * 200f;
        go.AddComponent<BulletCollisionController>().MultiHit = false;
        var add = go.AddComponent<AddDamageOnBulletCollision>();
        add._DamageAmount = damage;
        add.Piercing = Piercing(kind);
        go.AddComponent<DestroyOnBulletCollision>();
        go.SetActive(true);
        return go;
    }

    /// <summary>Fires a shell at the target from 20 m and lets it land.</summary>
    public static void Hit(GameObject target, float damage, ArmourPiercingKind kind = ArmourPiercingKind.TankShell)
    {
        Shell(target.transform.position + new Vector3(0, 0, -20), target, damage, kind);
        EngineHost.Run(0.3f);
    }

    /// <summary>A land mine that explodes when a unit runs onto it or over it.</summary>
    public static GameObject Mine(GameObject go, GameTeam team = GameTeam.TeamBlue)
    {
        go.tag = "Unit";
        go.layer = LayerMask.NameToLayer("MineEnvironment");
        go.AddComponent<BoxCollider>().size = new Vector3(1, 0.3f, 1);
        var unitClass = go.AddComponent<UnitClass>();
        unitClass.UnitType = UnitType.LandMine;
        unitClass.UnitIdent = new UnitIdent { SpawnableUnit = new SpawnableUnitIdent(team, UnitType.LandMine), BaseIdent = "" };
        go.AddComponent<SimpleUnitInfo>();
        go.AddComponent<LandMineDamageController>();
        go.AddComponent<ExplosiveController>();
        go.AddComponent<ExplodeOnUnitCollision>();
        go.AddComponent<UnitCollisionController>();
        return go;
    }

    static SpawnMapBrush Brush(List<GameManager.BrushAssignment> brushes, GameTeam team, UnitType type, GameObject prefab)
    {
        var brush = StartWorld.Brush(team, type, 100, 2, 2);
        var unit = ScriptableObject.CreateInstance<SpawnableUnit>();
        unit.UnitIdent = brush.UnitIdent;
        unit.Prefab = prefab;
        brushes.Add(new GameManager.BrushAssignment { Brush = brush, Unit = unit });
        return brush;
    }

    /// <summary>
    /// The flat battle scene: terrain at height 5, the mechanics, and per team a MapSpawningPoint
    /// fed its map by a GameManagerLoader, registering each spawn with its team and as a target.
    /// </summary>
    public static void FlatBattleScene()
    {
        var data = new TerrainData { heightmapResolution = 33, size = new Vector3(1000, 50, 1000) };
        var terrainObject = new GameObject("Terrain");
        terrainObject.SetActive(false);
        terrainObject.transform.position = new Vector3(-500, 5, -500);
        terrainObject.AddComponent<TerrainCollider>().terrainData = data;
        terrainObject.AddComponent<Terrain>().terrainData = data;
        terrainObject.AddComponent<TerrainController>();
        terrainObject.AddComponent<TerrainTreeController>();
        terrainObject.SetActive(true);
        Mechanics();
        foreach (var (team, z, map) in new[] { (GameTeam.TeamRed, -150f, "GetCurrentRedMap"), (GameTeam.TeamBlue, 150f, "GetCurrentBlueMap") })
        {
            var go = new GameObject(team + "Spawn");
            go.SetActive(false);
            go.transform.position = new Vector3(0, 0, z);
            var point = go.AddComponent<MapSpawningPoint>();
            point.Team = team;
            go.AddComponent<SpawnRegisterTeam>().Team = team;
            go.AddComponent<SpawnRegisterTarget>();
            go.AddComponent<SpawnEraseTrees>().TerrainObject = terrainObject;
            var loader = go.AddComponent<GameManagerLoader>();
            loader.ManagerPropertyName = map;
            loader.DependantBehaviour = point;
            loader.PropertyName = "Map";
            go.SetActive(true);
        }
        var banner = new GameObject("Banner");
        banner.AddComponent<Text>();
        StartWorld.Make<BannerOnWinning>("BannerOnWinning", b => { b.Banner = banner; b.BannerText = banner; });
    }

    /// <summary>
    /// Boots into the sandbox with tank and mine prefabs, paints red two medium tanks and blue a
    /// medium tank, a heavy tank and a mine on the flat map, and starts the battle.
    /// </summary>
    public static GameManager StartBattle(System.Action<GameObject> dress = null, System.Action scene = null)
    {
        TestWorld.Clear();
        SpawnMapBrush redTank = null, blueTank = null, blueHeavy = null, blueMine = null;
        var gm = TestWorld.Boot(null, () =>
        {
            // Prefabs outlive the engine reset that starts the boot only when made after it.
            var assignments = new List<GameManager.BrushAssignment>();
            redTank = Brush(assignments, GameTeam.TeamRed, UnitType.MediumTank, Tank(EngineHost.NewPrefab("RedTank")));
            blueTank = Brush(assignments, GameTeam.TeamBlue, UnitType.MediumTank, Tank(EngineHost.NewPrefab("BlueTank"), team: GameTeam.TeamBlue));
            blueHeavy = Brush(assignments, GameTeam.TeamBlue, UnitType.HeavyTank, Tank(EngineHost.NewPrefab("BlueHeavy"), UnitType.HeavyTank, GameTeam.TeamBlue));
            blueMine = Brush(assignments, GameTeam.TeamBlue, UnitType.LandMine, Mine(EngineHost.NewPrefab("BlueMine")));
            foreach (var a in assignments) dress?.Invoke(a.Unit.Prefab);     // more components on each prefab
            var go = new GameObject("GameManager");
            go.SetActive(false);
            var manager = go.AddComponent<GameManager>();
            manager.GoToSandboxOnInit = true;
            manager.Brushes = assignments.ToArray();
            go.SetActive(true);
        });
        TestWorld.OnScene("MainGameFlat", () => { FlatBattleScene(); scene?.Invoke(); });
        gm.SwitchSandboxMapName("Flat");
        gm.RedSandboxMapEditor.Draw(redTank, 10, 10);
        gm.RedSandboxMapEditor.Draw(redTank, 20, 10);
        gm.BlueSandboxMapEditor.Draw(blueTank, 10, 10);
        gm.BlueSandboxMapEditor.Draw(blueHeavy, 20, 10);
        gm.BlueSandboxMapEditor.Draw(blueMine, 30, 10);
        gm.GoToGamePlay();
        EngineHost.Run(1.2f);
        return gm;
    }

    public static GameObject[] Units(GameTeam team) =>
        Object.FindObjectsOfType<IdentTeamAssignment>().Where(t => t.Team == team).Select(t => t.gameObject).OrderBy(g => g.transform.position.x).ToArray();
}

public class BattleTests
{
    static SimpleDamageController Damage(GameObject unit) => unit.GetComponent<SimpleDamageController>();
    static UnitDeathController Death(GameObject unit) => unit.GetComponent<UnitDeathController>();
    static IExplosive Explosive(GameObject unit) => unit.GetComponent<IExplosive>();
    static string Banner => GameObject.Find("Banner").GetComponent<Text>().text;

    // The battle scene holds each painted unit at its map position on the terrain, with its
    // team, registered as a target and with the TrumpManager.
    [Fact]
    public void GoToGamePlaySpawnsEachMapsUnitsOnTheTerrainWithTheirTeams()
    {
        GameObject tree = null;
        var gm = BattleKit.StartBattle(scene: () =>
        {
            tree = new GameObject("Tree") { tag = "Tree", layer = LayerMask.NameToLayer("Environment") };
            tree.transform.position = new Vector3(-145, 5, -295);        // where the first red tank goes
            tree.AddComponent<CapsuleCollider>();
        });
        Assert.Equal("MainGameFlat", StartWorld.Scene);
        Assert.True(tree == null);                                  // cleared for the unit

        var maps = new[] { (GameTeam.TeamRed, gm.GetCurrentRedMap(), -150f), (GameTeam.TeamBlue, gm.GetCurrentBlueMap(), 150f) };
        foreach (var (team, map, z) in maps)
        {
            var expected = map.Units.Select(e => new Vector2(5 * (e.X - map.Width / 2), z + 5 * (e.Z - map.Height / 2))).OrderBy(p => p.x).ToArray();
            var units = BattleKit.Units(team);
            Assert.Equal(expected, units.Select(u => new Vector2(u.transform.position.x, u.transform.position.z)));
            // On the terrain at height 5; bodies that fall are lifted 0.1 to drop onto it.
            Assert.All(units, u => Assert.Equal(u.GetComponent<Rigidbody>() != null ? 5.1f : 5f, u.transform.position.y, 3));
            Assert.All(units, u => Assert.Contains(u, TargetManager.Instance.ValidTargets));
        }
        Assert.Equal(UnitType.LandMine, BattleKit.Units(GameTeam.TeamBlue)[2].GetComponent<UnitClass>().UnitType);
        Assert.Null(TrumpManager.Instance.Stats);                   // both teams can fight
    }

    // Grid and pre-placed spawning points run their spawn extensions too.
    [Fact]
    public void GridAndPreplacedSpawningPointsRunTheirExtensions()
    {
        TestWorld.Clear();
        BattleKit.Mechanics();
        var prefab = BattleKit.Tank(EngineHost.NewPrefab("Tank"));
        var placed = BattleKit.Tank("placed", new Vector3(0, 0, 50));
        StartWorld.Make<GridSpawningPoint>("Grid", g =>
        {
            (g.Prefab, g.Team, g.HorizontalCount, g.VerticalCount, g.Width) = (prefab, GameTeam.TeamRed, 2, 1, 20);
            g.gameObject.AddComponent<SpawnRegisterTarget>();
            var push = g.gameObject.AddComponent<SpawnVelocityTorque>();   // goes on pushing after the point is gone
            (push.Velocity, push.Delay, push.Duration) = (new Vector3(0, 0, 36), 0.02f, 0.05f);
        });
        StartWorld.Make<PreinstSpawningPoint>("Preinst", p =>
        {
            (p.ObjectList, p.Team) = (new[] { placed }, GameTeam.TeamBlue);
            p.gameObject.AddComponent<SpawnRegisterTarget>();
        });
        EngineHost.Run(0.1f);

        Assert.Equal(2, BattleKit.Units(GameTeam.TeamRed).Length);
        Assert.All(BattleKit.Units(GameTeam.TeamRed), u => Assert.True(u.GetComponent<Rigidbody>().velocity.z > 0));
        Assert.Equal(new[] { placed }, BattleKit.Units(GameTeam.TeamBlue));
        Assert.Equal(3, TargetManager.Instance.ValidTargets.Count);
    }

    // Once blue has only a mine left, red wins: the banner names it, GamePlayEnded
    // records the stats and the stats screen lists each team's units okay, immobilised or killed.
    [Fact]
    public void WhenOneTeamHasNothingLeftToFightWithTheOtherWinsAndTheStatsScreenListsTheUnits()
    {
        var gm = BattleKit.StartBattle();
        Text[] column(string name) => new[] { 0, 1 }.Select(i => StartWorld.Make<Text>(name + i, t => { })).ToArray();
        TestWorld.OnScene("GamePlayStats", () =>
        {
            var title = EngineHost.NewPrefab("Title");
            title.AddComponent<Text>();
            title.AddComponent<GameStatTitleController>().TitleText = title.GetComponent<Text>();
            var stat = EngineHost.NewPrefab("Stat");
            var controller = stat.AddComponent<GameStatController>();
            controller.Teams = new[] { GameTeam.TeamRed, GameTeam.TeamBlue };
            (controller.Headers, controller.Okay, controller.Immobilized, controller.Killed) = (column("H"), column("O"), column("I"), column("K"));
            StartWorld.Make<GameStatListController>("List", l => { l.TitlePrefab = title; l.GameStatPrefab = stat; l.NoGamesPrefab = EngineHost.NewPrefab("None"); });
            StartWorld.Make<Text>("RedWins", t => t.gameObject.AddComponent<StatSummaryController>().Team = GameTeam.TeamRed);
        });
        var red = BattleKit.Units(GameTeam.TeamRed);
        var blue = BattleKit.Units(GameTeam.TeamBlue);

        Damage(red[0]).AddDamage(60, ArmourPiercingIdent.STANDARD);  // immobilised
        Death(blue[0]).Die();
        EngineHost.Run(0.5f);
        Assert.Null(TrumpManager.Instance.Stats);                   // blue's heavy tank still fights
        Death(blue[1]).Die();
        EngineHost.Run(0.5f);
        Assert.Equal("Soviet victory!", Banner);
        Assert.Equal(GameTeam.TeamRed, TrumpManager.Instance.Stats.Winner);
        Assert.Empty(gm.CurrentGamePlayStats);

        EngineHost.Run(3f);
        Assert.Equal("GamePlayStats", StartWorld.Scene);
        Assert.Equal(GameTeam.TeamRed, gm.CurrentGamePlayStats.Single().Winner);
        Assert.Equal("GAME 1", Object.FindObjectOfType<GameStatTitleController>().TitleText.text);
        var stats = Object.FindObjectOfType<GameStatController>();
        Assert.Equal(new[] { "Medium tank\n-\n-\n", "Medium tank\nHeavy tank\nLandmine\n" }, stats.Headers.Select(t => t.text));
        Assert.Equal(new[] { "1 okay\n-\n-\n", "0 okay\n0 okay\n0 expl.\n" }, stats.Okay.Select(t => t.text));
        Assert.Equal(new[] { "1 imm\n-\n-\n", "0 imm\n0 imm\n1 n. expl.\n" }, stats.Immobilized.Select(t => t.text));
        Assert.Equal(new[] { "0 killed\n-\n-\n", "1 killed\n1 killed\n\n" }, stats.Killed.Select(t => t.text));
        Assert.Equal("Soviets: 1", GameObject.Find("RedWins").GetComponent<Text>().text);
    }

    // The winner rule: when no team can fight any more (all tanks gone in one frame, blue's mine
    // does not count), it is a draw, shown and recorded as one.
    [Fact]
    public void WhenNoTeamCanFightTheBattleIsADraw()
    {
        var gm = BattleKit.StartBattle();
        foreach (var unit in BattleKit.Units(GameTeam.TeamRed).Concat(BattleKit.Units(GameTeam.TeamBlue)))
            unit.GetComponent<IDeathController>()?.Die();
        EngineHost.Run(0.5f);
        Assert.Equal("Stalemate :(", Banner);
        EngineHost.Run(3f);
        Assert.Null(gm.CurrentGamePlayStats.Single().Winner);
        Assert.Equal("GamePlayStats", StartWorld.Scene);
    }

    // A shell damages by the table, the last hit points kill, the wreck's explosion reaches
    // its listeners (splash damage, sound, particle, layer change) and a mine explodes when a unit
    // runs onto it or its wheels roll over it.
    [Fact]
    public void ShellsKillAUnitWhoseExplosionReachesEveryListener()
    {
        TestWorld.Clear();
        BattleKit.Mechanics();
        var tank = BattleKit.Tank("tank", Vector3.zero);
        var neighbour = BattleKit.Tank("neighbour", new Vector3(6, 0, 0));
        EngineHost.Step();

        BattleKit.Hit(tank, 60);                                   // 50 armour, then 10 hit points
        Assert.Equal((0f, 90f), (Damage(tank).ArmourLeft, Damage(tank).HitPointsLeft));
        BattleKit.Hit(tank, 200);                                  // the last 90 hit points
        Assert.True(Death(tank).IsDead);
        Assert.False(Explosive(tank).IsExploded);

        BattleKit.Hit(tank, 10);                                   // the wreck is hit again
        Assert.True(Explosive(tank).IsExploded);
        Assert.Equal(LayerMask.NameToLayer("EnvironmentLight"), tank.layer);
        Assert.True(tank.GetComponent<AudioSource>().pitch >= 0.8f);
        Assert.Contains(tank.GetComponentsInChildren<Transform>(), t => t.name == "Blast(Clone)");
        Assert.Equal(20f, Damage(neighbour).ArmourLeft);           // 30 splash damage

        var mine = BattleKit.Mine(new GameObject("mine"));
        mine.transform.position = new Vector3(0, 0, 30);
        neighbour.transform.position = new Vector3(0, 0, 24);
        neighbour.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
        EngineHost.Run(1f);
        Assert.True(Explosive(mine).IsExploded);

        var wheelMine = BattleKit.Mine(new GameObject("wheelMine"));     // under the wheels, clear of the hull
        wheelMine.transform.position = new Vector3(50, -0.1f, 0);
        DriveKit.Tank(new Vector3(50, 0, 0));
        EngineHost.Run(0.5f);
        Assert.True(Explosive(wheelMine).IsExploded);
    }

    // A fast shell fired low passes through a tank and reaches the ground in one physics
    // step; it meets the tank first, so with MultiHit off the tank still takes the damage.
    [Fact]
    public void AFastLowShellHitsTheTankBeforeTheGroundBehindIt()
    {
        TestWorld.Clear();
        BattleKit.Mechanics();
        PlaneKit.Ground();
        var tank = BattleKit.Tank("tank", Vector3.zero);
        EngineHost.Step();
        BattleKit.Shell(new Vector3(0, 1, -8), tank, 60).GetComponent<Rigidbody>().velocity = new Vector3(0, -1, 11).normalized * 700;
        EngineHost.Run(0.1f);
        Assert.Equal((0f, 90f), (Damage(tank).ArmourLeft, Damage(tank).HitPointsLeft));
    }

    // Bonuses: an officer's fire bonus holds for allies near it while it lives; its death
    // swaps it for a penalty that lasts the delay.
    [Fact]
    public void AnOfficersBonusLastsItsLifeAndItsDeathLeavesAPenaltyForTheDelay()
    {
        TestWorld.Clear();
        BattleKit.Mechanics();
        var officer = new GameObject("officer");
        officer.SetActive(false);
        BattleKit.Tank(officer);
        var ally = BattleKit.Tank("ally", new Vector3(10, 0, 0));
        var enemy = BattleKit.Tank("enemy", new Vector3(0, 0, 10));
        foreach (var (unit, team) in new[] { (officer, GameTeam.TeamRed), (ally, GameTeam.TeamRed), (enemy, GameTeam.TeamBlue) })
            unit.AddComponent<IdentTeamAssignment>().Team = team;
        var area = officer.AddComponent<RadiusApplicability>();
        area.Radius = 20;
        var bonus = officer.AddComponent<SimpleFireBonus>();
        bonus.FireMultiplier = 2;
        var penalty = officer.AddComponent<SimpleFireBonus>();
        penalty.FireMultiplier = 0.5f;
        var lifetime = officer.AddComponent<UnitLifetimeBonus>();
        (lifetime.FireBonus, lifetime.Applicability) = (bonus, area);
        var onDeath = officer.AddComponent<BonusOnDeath>();
        (onDeath.FireBonus, onDeath.Applicability, onDeath.IsPenalty, onDeath.Delay) = (penalty, area, true, 5);
        officer.SetActive(true);
        EngineHost.Step();
        var bonuses = BonusManager.Instance;

        Assert.Equal((20f, 10f), (bonuses.GetFireBonus(ally, 10), bonuses.GetFireBonus(enemy, 10)));
        Death(officer).Die();
        Assert.Equal((5f, 10f), (bonuses.GetFireBonus(ally, 10), bonuses.GetFireBonus(enemy, 10)));
        EngineHost.Run(5.1f);
        Assert.Equal(10f, bonuses.GetFireBonus(ally, 10));
    }

    // The damage rules: armour is taken before hit points, the piercing table scales the damage
    // (machine guns do nothing to tank armour), armour gone immobilises, both gone kills.
    [Fact]
    public void DamageTakesArmourThenHitPointsByThePiercingTable()
    {
        TestWorld.Clear();
        var mechanics = BattleKit.Mechanics();
        var tank = BattleKit.Tank("tank", Vector3.zero);
        EngineHost.Step();
        var damage = Damage(tank);

        damage.AddDamage(1000, BattleKit.Piercing(ArmourPiercingKind.MachineGun));
        Assert.Equal((50f, 100f), (damage.ArmourLeft, damage.HitPointsLeft));
        Assert.False(mechanics.HasDamage(1000, BattleKit.TankArmour, BattleKit.Piercing(ArmourPiercingKind.MachineGun)));

        damage.AddDamage(30, ArmourPiercingIdent.STANDARD);        // not in the table: full damage
        Assert.Equal((20f, 100f, 30f), (damage.ArmourLeft, damage.HitPointsLeft, damage.LastDamageAmount.Value));
        Assert.False(Death(tank).IsImmobilized);

        damage.AddDamage(20, BattleKit.Piercing(ArmourPiercingKind.TankShell));
        Assert.True(Death(tank).IsImmobilized);
        Assert.False(Death(tank).IsDead);

        damage.AddDamage(150, BattleKit.Piercing(ArmourPiercingKind.TankShell));
        Assert.Equal((0f, 0f, 100f), (damage.ArmourLeft, damage.HitPointsLeft, damage.LastDamageAmount.Value));
        Assert.True(Death(tank).IsDead);
    }
}
