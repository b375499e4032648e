using System.Linq;
using UnityEngine;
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
    /// guns none.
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
        return mechanics;
    }

    /// <summary>
    /// A tank: 100 hit points behind 50 armour; it dies, is immobilised, crashes and explodes (once
    /// dead, when hit again) with splash damage, a sound, a particle and a layer change.
    /// </summary>
    public static GameObject Tank(string name, Vector3 position, UnitType type = UnitType.MediumTank)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.tag = "Unit";
        go.layer = LayerMask.NameToLayer("Unit");
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = new Vector3(3, 2, 5);
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        var unitClass = go.AddComponent<UnitClass>();
        unitClass.UnitType = type;
        unitClass.UnitIdent = new UnitIdent { SpawnableUnit = new SpawnableUnitIdent { UnitType = type }, BaseIdent = "" };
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
        sound.AudioSource.pitch = 0;                                // a random pitch of 0.8 to 1.2 is set to play
        sound.AudioClip = AudioClip.Create("boom", 44100, 1, 44100, false);
        go.AddComponent<UnitCollisionController>();
        go.AddComponent<CrashOnUnitCollision>();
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

    /// <summary>A land mine that explodes when a unit runs onto it.</summary>
    public static GameObject Mine(Vector3 position)
    {
        var go = new GameObject("mine");
        go.SetActive(false);
        go.tag = "Unit";
        go.layer = LayerMask.NameToLayer("MineEnvironment");
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = new Vector3(1, 0.3f, 1);
        var unitClass = go.AddComponent<UnitClass>();
        unitClass.UnitType = UnitType.LandMine;
        unitClass.UnitIdent = new UnitIdent { SpawnableUnit = new SpawnableUnitIdent { UnitType = UnitType.LandMine }, BaseIdent = "" };
        go.AddComponent<LandMineDamageController>();
        go.AddComponent<ExplosiveController>();
        go.AddComponent<ExplodeOnUnitCollision>();
        go.AddComponent<UnitCollisionController>();
        go.SetActive(true);
        return go;
    }
}

public class BattleTests
{
    static SimpleDamageController Damage(GameObject unit) => unit.GetComponent<SimpleDamageController>();
    static UnitDeathController Death(GameObject unit) => unit.GetComponent<UnitDeathController>();
    static IExplosive Explosive(GameObject unit) => unit.GetComponent<IExplosive>();

    // Job 14: a shell damages by the table, the last hit points kill, the wreck's explosion reaches
    // its listeners (splash damage, sound, layer change) and a mine explodes under a unit.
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
        Assert.Equal(20f, Damage(neighbour).ArmourLeft);           // 30 splash damage

        var mine = BattleKit.Mine(new Vector3(0, 0, 30));
        neighbour.transform.position = new Vector3(0, 0, 24);
        neighbour.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
        EngineHost.Run(1f);
        Assert.True(Explosive(mine).IsExploded);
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
