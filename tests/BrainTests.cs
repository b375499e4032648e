using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Units with brains, composed from DriveKit's tank (driving and a cannon) and BattleKit's enemies.
/// </summary>
static class BrainKit
{
    static GameObject ShellPrefab;

    /// <summary>A flat battle field with the damage rules and a shell prefab.</summary>
    public static void Scene()
    {
        TestWorld.Clear();
        DriveKit.FlatTerrain();
        BattleKit.Mechanics();
        ShellPrefab = DriveKit.Shell(10);
    }

    /// <summary>
    /// A red vehicle at the position facing +z: DriveKit's tracks and (if armed) cannon, damage (it
    /// can burn) and the brain, registered as a target. The brain's fields are set before its Start.
    /// </summary>
    public static T Unit<T>(Vector3 position, UnitType type = UnitType.MediumTank, UnitHeaviness heaviness = UnitHeaviness.Medium, Action<T> setup = null, bool armed = true) where T : MonoBehaviour
    {
        return (T)Brain(DriveKit.Tank(position, armed ? ShellPrefab : null, 10), typeof(T), type, heaviness, b => setup?.Invoke((T)b));
    }

    /// <summary>A red gun standing at the position facing +z, its cannon aimed by the given controller.</summary>
    public static MonoBehaviour Gun(Type brain, Vector3 position, UnitType type, Type aim, float strikingDistance, Action<MonoBehaviour> setup = null)
    {
        var go = new GameObject(type.ToString());
        go.SetActive(false);
        go.layer = LayerMask.NameToLayer("Unit");
        go.transform.position = position + new Vector3(0, 1, 0);
        go.AddComponent<BoxCollider>().size = new Vector3(2, 2, 3);
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<UnitClass>().MobilityType = MobilityType.Stationary;
        go.AddComponent<IdentTeamAssignment>().Team = GameTeam.TeamRed;
        go.AddComponent<UnitDeathController>();
        Weapons(go, go, aim, strikingDistance);
        return Brain(go, brain, type, UnitHeaviness.Medium, setup);
    }

    /// <summary>
    /// A cannon on the host: a turret turning at 90 degrees a second with a barrel elevating from 0
    /// to 60 degrees above level, a fire controller (0.5 s reload), the aim controller, steering, ammo and heat.
    /// </summary>
    public static void Weapons(GameObject host, GameObject mount, Type aim, float strikingDistance)
    {
        var turret = new GameObject("Turret");
        turret.transform.SetParent(mount.transform, false);
        turret.transform.localPosition = new Vector3(0, 0.5f, 0);
        var barrel = new GameObject("Barrel");
        barrel.transform.SetParent(turret.transform, false);
        var fire = host.AddComponent<CannonFireController>();
        fire.Cannon = barrel;
        fire.BulletPrefab = ShellPrefab;
        fire._BarrelPosition = new Vector3(0, 0, 3);
        fire._Inaccuracy = 0;
        fire.ReloadTime = 0.5f;
        fire.FireDelay = 0;
        var turn = host.AddComponent<TransformCannonTurnController>();
        turn.Cannon = turret;
        turn._TurnSpeed = 90;
        var lift = host.AddComponent<TransformCannonVerticalTurnController>();
        lift.Cannon = barrel;
        lift._TurnSpeed = 30;
        lift._CannonMinAngle = 0;
        lift._CannonMaxAngle = 60;
        lift.TurnDirection = new Vector3(-1, 0, 0);   // a positive turn raises the barrel
        var aimer = host.AddComponent(aim);
        aim.GetField("_StrikingDistance").SetValue(aimer, strikingDistance);
        host.AddComponent<CannonSteeringController>();
        host.AddComponent<UnitAmmoController>()._AmmoCapacity = 10;
        host.AddComponent<UnitFireBurstController>();
    }

    /// <summary>A turret (its own cannon; a part of the unit) on the unit at the local position.</summary>
    public static GameObject Turret(GameObject unit, Vector3 local)
    {
        var go = new GameObject("TurretMount");
        go.SetActive(false);
        go.transform.SetParent(unit.transform, false);
        go.transform.localPosition = local;
        go.AddComponent<UnitPartDeathController>().Parent = unit;
        Weapons(go, go, typeof(CannonDirectAimController), 60);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Gives the unit its class, damage and brain while inactive, so that on waking each finds the
    /// others (the damage its flammable listeners, the brain its references), as in a prefab.
    /// </summary>
    static MonoBehaviour Brain(GameObject go, Type brainType, UnitType type, UnitHeaviness heaviness, Action<MonoBehaviour> setup)
    {
        go.SetActive(false);
        var unitClass = go.GetComponent<UnitClass>();
        unitClass.UnitType = type;
        unitClass.Heaviness = heaviness;
        var damage = go.AddComponent<SimpleDamageController>();
        damage._HitPoints = 1000;
        damage._Armour = 100;
        damage.ArmourIdent = BattleKit.TankArmour;
        var brain = (MonoBehaviour)go.AddComponent(brainType);
        // Without a cannon there is no striking distance to tell detection what is immediate.
        if (go.GetComponent<IAimController>() == null)
            foreach (var field in brainType.GetFields().Where(f => typeof(EnemyDetectionState).IsAssignableFrom(f.FieldType)))
                ((EnemyDetectionState)field.GetValue(brain))._ImmediateDistance = 0;
        setup?.Invoke(brain);
        go.SetActive(true);
        TargetManager.Instance.RegisterTarget(go);
        return brain;
    }

    /// <summary>A blue enemy of the given type standing at the position, registered as a target.</summary>
    public static GameObject Enemy(Vector3 position, UnitType type = UnitType.MediumTank, UnitHeaviness heaviness = UnitHeaviness.Medium, GameTeam team = GameTeam.TeamBlue, MobilityType mobility = MobilityType.Ground)
    {
        var go = new GameObject(type.ToString());
        go.SetActive(false);
        go.transform.position = position + new Vector3(0, 1, 0);
        BattleKit.Tank(go, type, team);
        var unitClass = go.GetComponent<UnitClass>();
        unitClass.Heaviness = heaviness;
        unitClass.MobilityType = mobility;
        go.AddComponent<IdentTeamAssignment>().Team = team;
        go.SetActive(true);
        TargetManager.Instance.RegisterTarget(go);
        return go;
    }

    /// <summary>A red unit of the given type standing at the position.</summary>
    public static GameObject Ally(Vector3 position, UnitType type = UnitType.MediumTank, MobilityType mobility = MobilityType.Ground) =>
        Enemy(position, type, UnitHeaviness.Medium, GameTeam.TeamRed, mobility);

    public static void Move(GameObject unit, Vector3 position) { unit.transform.position = position + new Vector3(0, 1, 0); }

    public static void Kill(GameObject unit) { unit.GetComponent<IDeathController>().Die(); }

    public static void Burn(GameObject unit) { unit.GetComponent<IFlammable>().Ignite(unit, 1, BattleKit.Piercing(ArmourPiercingKind.TankShell)); }

    public static UnitSteeringController Steering(Component unit) => unit.GetComponent<UnitSteeringController>();
    public static CannonSteeringController Cannon(Component unit) => unit.GetComponent<CannonSteeringController>();

    /// <summary>True when the steering drives toward (within the angle of) the given point.</summary>
    public static bool HeadsFor(Component unit, Vector3 point, float angle = 15)
    {
        var steer = Steering(unit);
        var from = unit.transform.position;
        var goal = steer.UseTargetPosition ? steer.TargetPosition - from : steer.TargetDirection;
        goal.y = 0;
        var to = point - from;
        to.y = 0;
        return Vector3.Angle(goal, to) < angle && (steer.UseTargetPosition || steer.TargetSpeed > 0);
    }

    /// <summary>True when the cannon points at the target (horizontally) and fires.</summary>
    public static bool FiresAt(Component unit, GameObject target, float angle = 10)
    {
        var dir = Cannon(unit).CannonDirection;
        var to = target.transform.position - unit.transform.position;
        dir.y = 0; to.y = 0;
        return Vector3.Angle(dir, to) < angle && Cannon(unit).FireMode == FireMode.ContinuoutFire;
    }
}

public class BrainTests
{
    public BrainTests() { BrainKit.Scene(); }

    // The tank detects, prefers and selects, charges a lighter target, aims and fires,
    // follows the next (same weight) target when the first dies, and panics while burning.
    [Fact]
    public void Tank_SelectsThePreferredEnemyChargesFiresTakesTheNextAndPanicsWhenBurning()
    {
        var near = BrainKit.Enemy(new Vector3(0, 0, 45));
        var truck = BrainKit.Enemy(new Vector3(-25, 0, 55), UnitType.ArtilleryTruck, UnitHeaviness.Light);
        var tank = BrainKit.Unit<TankIntelligence>(Vector3.zero, setup: b =>
            b.EnemyDetection.UnitPreferences = new[] { new UnitPreference { UnitSet = new UnitSet { IncludeUnitTypes = new[] { UnitType.ArtilleryTruck } }, Preference = 1 } });
        EngineHost.Run(3f);
        Assert.Same(truck, tank.TargetSelection.GetCurrentTarget());
        Assert.True(tank.AdaptiveStrategy.Active);
        Assert.Equal(TankStrategy.Charge, tank.AdaptiveStrategy.CurrentStrategy);
        Assert.True(BrainKit.HeadsFor(tank, truck.transform.position));
        Assert.True(BrainKit.FiresAt(tank, truck));

        BrainKit.Kill(truck);
        EngineHost.Run(3f);
        Assert.Same(near, tank.TargetSelection.GetCurrentTarget());
        Assert.Equal(TankStrategy.Follow, tank.AdaptiveStrategy.CurrentStrategy);
        Assert.True(BrainKit.FiresAt(tank, near));

        BrainKit.Burn(tank.gameObject);
        EngineHost.Run(0.5f);
        Assert.True(tank.Panic.Active);
        Assert.True(BrainKit.Steering(tank).TargetSpeed < 0);
    }

    // With take-over on, the tank drives onto an enemy base of the take-over set, holds the
    // capture and the base changes sides.
    [Fact]
    public void Tank_TakesOverAnEnemyBase()
    {
        var enemyBase = BrainKit.Enemy(new Vector3(0, 0, 30), UnitType.MilitaryBase, mobility: MobilityType.Stationary);
        enemyBase.AddComponent<TakeOverController>();
        var tank = BrainKit.Unit<TankIntelligence>(Vector3.zero, setup: b =>
        {
            b.TakeOverEnabled = true;
            b.TakeOverUnitSet.IncludeUnitTypes = new[] { UnitType.MilitaryBase };
        });
        EngineHost.Run(1f);
        Assert.True(tank.TakeOver.Active);
        Assert.True(BrainKit.HeadsFor(tank, enemyBase.transform.position));

        BrainKit.Move(tank.gameObject, new Vector3(0, 0, 20));   // the stand-in does not drive tracks
        EngineHost.Run(1f);
        Assert.True(tank.TakeOver.IsTakingOver());
        Assert.True(enemyBase.GetComponent<ITakeOverController>().IsTakingOver(tank.gameObject));
        EngineHost.Run(4f);
        Assert.Equal(GameTeam.TeamRed, enemyBase.GetComponent<IdentTeamAssignment>().Team);
    }

    // The fire tank rests (drives on ahead) until an enemy comes near, then follows it and
    // fires, and takes the next one when it dies.
    [Fact]
    public void FireTank_RestsUntilAnEnemyComesThenFollowsAndFiresAndTakesTheNext()
    {
        var tank = BrainKit.Unit<FireTankIntelligence>(Vector3.zero, UnitType.LightFireTank);
        EngineHost.Run(1f);
        Assert.True(tank.AtEase.Active);
        Assert.True(BrainKit.HeadsFor(tank, new Vector3(0, 0, 500), 2));

        var first = BrainKit.Enemy(new Vector3(30, 0, 30));
        EngineHost.Run(3f);
        Assert.True(tank.TargetFollow.Active);
        Assert.Same(first, tank.TargetSelection.GetCurrentTarget());
        Assert.True(BrainKit.HeadsFor(tank, first.transform.position));
        Assert.True(BrainKit.FiresAt(tank, first));

        var second = BrainKit.Enemy(new Vector3(-40, 0, 20));
        BrainKit.Kill(first);
        EngineHost.Run(3f);
        Assert.Same(second, tank.TargetSelection.GetCurrentTarget());
        Assert.True(BrainKit.HeadsFor(tank, second.transform.position));
        Assert.True(BrainKit.FiresAt(tank, second));
    }

    // The ultra heavy tank rams anti-tank guns (charging within 30 m) while its cannon fires
    // at its follow target, follows the next enemy once nothing is left to ram, and panics when burning.
    [Fact]
    public void UltraHeavyTank_RamsAntiTankGunsFollowsTheRestAndPanicsWhenBurning()
    {
        var tank = BrainKit.Enemy(new Vector3(0, 0, 60));
        var gun = BrainKit.Enemy(new Vector3(15, 0, 20), UnitType.AntiTank);
        var ultra = BrainKit.Unit<UltraHeavyTankIntelligence>(Vector3.zero, UnitType.UltraHeavyTank, UnitHeaviness.UltraHeavy,
            b => b.RamEnemyDetection.ValidUnitSet.IncludeUnitTypes = new[] { UnitType.AntiTank });
        EngineHost.Run(3f);
        Assert.True(ultra.ChargeAtTarget.Active);
        Assert.Same(gun, ultra.RamTargetSelection.GetCurrentTarget());
        Assert.True(ultra.ChargeAtTarget.DoCharge.Active);
        Assert.Equal(ultra.GetComponent<IVehicleController>().MaxSpeed, BrainKit.Steering(ultra).TargetSpeed);
        Assert.True(BrainKit.HeadsFor(ultra, gun.transform.position));
        Assert.True(BrainKit.FiresAt(ultra, gun));

        BrainKit.Kill(gun);
        EngineHost.Run(3f);
        Assert.True(ultra.TargetFollow.Active);
        Assert.True(BrainKit.HeadsFor(ultra, tank.transform.position));
        Assert.True(BrainKit.FiresAt(ultra, tank));

        BrainKit.Burn(ultra.gameObject);
        EngineHost.Run(0.5f);
        Assert.True(ultra.Panic.Active);
        Assert.True(BrainKit.Steering(ultra).TargetSpeed < 0);
    }

    // The tracked mine follows, then charges its target, drives back to base when it has
    // none, and explodes once a target is within 5 m.
    [Fact]
    public void TrackedMine_ChargesItsTargetReturnsToBaseWithoutOneAndExplodesNearIt()
    {
        var baseUnit = BrainKit.Ally(new Vector3(0, 0, -100), UnitType.MilitaryBase, MobilityType.Stationary);
        var enemy = BrainKit.Enemy(new Vector3(0, 0, 50));
        var mine = BrainKit.Unit<TrackedMineIntelligence>(Vector3.zero, UnitType.TrackedMine, UnitHeaviness.Light, armed: false,
            setup: b =>
            {
                b.gameObject.AddComponent<RespawnBase>().SetBaseUnit(baseUnit);
                b.gameObject.AddComponent<ExplosiveController>();
            });
        EngineHost.Run(2f);
        Assert.True(mine.ChargeAtTarget.TargetFollow.Active);
        Assert.True(BrainKit.HeadsFor(mine, enemy.transform.position));

        BrainKit.Move(enemy, new Vector3(10, 0, 20));
        EngineHost.Run(0.5f);
        Assert.True(mine.ChargeAtTarget.DoCharge.Active);
        Assert.True(BrainKit.HeadsFor(mine, enemy.transform.position, 5));

        BrainKit.Kill(enemy);
        EngineHost.Run(1f);
        Assert.True(mine.ReturnToBase.Active);
        Assert.True(BrainKit.HeadsFor(mine, baseUnit.transform.position, 5));

        var next = BrainKit.Enemy(new Vector3(2, 0, 2));
        EngineHost.Run(1f);
        Assert.True(mine.GetComponent<ExplosiveController>().IsExploded);
    }

    // The officer car drives to its group of allies, kept away from the enemies, and panics
    // while burning.
    [Fact]
    public void OfficerCar_FollowsItsGroupAwayFromEnemiesAndPanicsWhenBurning()
    {
        BrainKit.Ally(new Vector3(60, 0, 0));
        BrainKit.Ally(new Vector3(80, 0, 0));
        BrainKit.Enemy(new Vector3(40, 0, 80));
        var car = BrainKit.Unit<OfficerCarIntelligence>(Vector3.zero, UnitType.OfficerCar, UnitHeaviness.Light, armed: false);
        EngineHost.Run(2f);
        Assert.True(car.GroupFollow.Active);
        var steer = BrainKit.Steering(car);
        Assert.True(steer.UseTargetPosition);
        Assert.InRange(steer.TargetPosition.x, 60, 120);
        Assert.True(steer.TargetPosition.z < 0);   // pushed away from the enemy

        BrainKit.Burn(car.gameObject);
        EngineHost.Run(0.5f);
        Assert.True(car.Panic.Active);
        Assert.True(steer.TargetSpeed < 0);
    }

    // Die Glocke drives at the near enemy and fires its force field, and panics while burning.
    [Fact]
    public void DieGlocke_FollowsTheEnemyFiresItsForceFieldAndPanicsWhenBurning()
    {
        var enemy = BrainKit.Enemy(new Vector3(0, 0, 40));
        var bell = BrainKit.Unit<DieGlockeIntelligence>(Vector3.zero, UnitType.SpecialWeapon, UnitHeaviness.UltraHeavy, armed: false, setup: b =>
        {
            var field = b.gameObject.AddComponent<ForceFieldFireController>();
            field.StrikingDistances = new[] { 50f, 60f, 70f };
            field.ReloadTimes = new[] { 1f, 1f, 1f };
            field.UnitLayerMask = LayerMask.GetMask("Unit");
        });
        EngineHost.Run(2f);
        Assert.True(bell.TargetFollow.Active);
        Assert.True(BrainKit.HeadsFor(bell, enemy.transform.position));
        Assert.InRange(bell.ForceFieldFire.ReloadLevel, 1, 2);   // one level a shot
        Assert.True(enemy.GetComponent<SimpleDamageController>().IsDamaged);

        BrainKit.Burn(bell.gameObject);
        EngineHost.Run(0.5f);
        Assert.True(bell.Panic.Active);
    }

    // The multi-turret tank follows the main turret's target; the main turret fires at it,
    // the side turrets take the other enemies; it panics while burning.
    [Fact]
    public void MultiTurretTank_FollowsTheMainTargetWhileSideTurretsTakeOthersAndPanicsWhenBurning()
    {
        var main = BrainKit.Enemy(new Vector3(0, 0, 40), UnitType.HeavyTank, UnitHeaviness.Heavy);
        var side = BrainKit.Enemy(new Vector3(-30, 0, 30));
        var tank = BrainKit.Unit<MultiTurretTankIntelligence>(Vector3.zero, UnitType.SuperHeavyTank, UnitHeaviness.SuperHeavy, armed: false, setup: b =>
        {
            b.TargetFollow.FollowDistance = 20;
            b.MainTurret.EnemyDetection.UnitPreferences = new[] { new UnitPreference { UnitSet = new UnitSet { IncludeUnitTypes = new[] { UnitType.HeavyTank } }, Preference = 1 } };
            b.MainTurret.GameObject = BrainKit.Turret(b.gameObject, new Vector3(0, 1, 0));
            foreach (var (turret, z) in new[] { (b.FrontTurret, 2f), (b.BackTurret, -2f), (b.TopTurret, 0f) })
                turret.GameObject = BrainKit.Turret(b.gameObject, new Vector3(0, 2 - z * z / 4, z));
        });
        EngineHost.Run(3f);
        Assert.Same(main, tank.MainTurret.TargetSelection.GetCurrentTarget());
        Assert.True(tank.TargetFollow.Active);
        Assert.True(BrainKit.HeadsFor(tank, main.transform.position));
        Assert.True(BrainKit.FiresAt(tank.MainTurret.GameObject.transform, main));
        Assert.Same(side, tank.FrontTurret.TargetSelection.GetCurrentTarget());
        Assert.True(BrainKit.FiresAt(tank.FrontTurret.GameObject.transform, side));

        BrainKit.Burn(tank.gameObject);
        EngineHost.Run(0.5f);
        Assert.True(tank.Panic.Active);
    }

    // The anti-tank gun rests with its cannon ahead until enemies come, then aims and fires
    // at one and takes the next when it dies.
    [Fact]
    public void AntiTankGun_RestsThenAimsAndFiresAndTakesTheNextTarget()
    {
        var gun = (AntiTankIntelligence)BrainKit.Gun(typeof(AntiTankIntelligence), Vector3.zero, UnitType.AntiTank, typeof(CannonDirectAimController), 60);
        EngineHost.Run(1f);
        Assert.True(gun.AtEase.Active);
        Assert.Equal(FireMode.HoldFire, BrainKit.Cannon(gun).FireMode);

        var first = BrainKit.Enemy(new Vector3(30, 0, 30));
        EngineHost.Run(3f);
        Assert.True(gun.CannonFollow.Active);
        Assert.Same(first, gun.TargetSelection.GetCurrentTarget());
        Assert.True(BrainKit.FiresAt(gun, first));

        var second = BrainKit.Enemy(new Vector3(-30, 0, 40));
        BrainKit.Kill(first);
        EngineHost.Run(3f);
        Assert.True(BrainKit.FiresAt(gun, second));
    }

    // The artillery gun prefers other units to enemy artillery, lobs shells at its target
    // and takes the next when it dies.
    [Fact]
    public void ArtilleryGun_PrefersNonArtilleryTargetsFiresAndTakesTheNext()
    {
        var artillery = BrainKit.Enemy(new Vector3(0, 0, 80), UnitType.Artillery);
        var tank = BrainKit.Enemy(new Vector3(60, 0, 120));
        var gun = (ArtilleryIntelligence)BrainKit.Gun(typeof(ArtilleryIntelligence), Vector3.zero, UnitType.Artillery, typeof(CannonArtilleryAimController), 250);
        EngineHost.Run(4f);
        Assert.Same(tank, gun.TargetSelection.GetCurrentTarget());
        Assert.True(BrainKit.FiresAt(gun, tank));

        BrainKit.Kill(tank);
        EngineHost.Run(4f);
        Assert.Same(artillery, gun.TargetSelection.GetCurrentTarget());
        Assert.True(BrainKit.FiresAt(gun, artillery));
    }

    // The anti-aircraft gun aims and fires at a plane and takes the next one when it dies.
    [Fact]
    public void AntiAirGun_FiresAtPlanesAndTakesTheNext()
    {
        var first = BrainKit.Enemy(new Vector3(20, 40, 40), UnitType.FighterPlane, mobility: MobilityType.Air);
        var gun = BrainKit.Gun(Type.GetType("AntiAirGunIntelligence, Assembly-CSharp"), Vector3.zero, UnitType.AntiAirGun, typeof(CannonAntiAirAimController), 150);
        EngineHost.Run(3f);
        Assert.True(BrainKit.FiresAt(gun, first));

        var second = BrainKit.Enemy(new Vector3(-40, 50, 30), UnitType.DiveBomber, mobility: MobilityType.Air);
        BrainKit.Kill(first);
        EngineHost.Run(3f);
        Assert.True(BrainKit.FiresAt(gun, second));
    }

    // The artillery tank follows its target, turns in place to fire within FollowDistance,
    // backs off while reloading, and panics while burning.
    [Fact]
    public void ArtilleryTank_FollowsTurnsInPlaceToFireBacksOffToReloadAndPanics()
    {
        var enemy = BrainKit.Enemy(new Vector3(0, 0, 200));
        var tank = BrainKit.Unit<ArtilleryTankIntelligence>(Vector3.zero, UnitType.ArtilleryTank, setup: b => b.TargetFollow.FollowDistance = 60);
        BrainKit.Cannon(tank).GetComponent<CannonFireController>().ReloadTime = 2;
        EngineHost.Run(2f);
        Assert.True(tank.TargetFollow.Active);
        Assert.True(BrainKit.HeadsFor(tank, enemy.transform.position));

        BrainKit.Move(enemy, new Vector3(40, 0, 35));
        bool turned = false, fired = false, backedOff = false;
        for (int i = 0; i < 200; i++)
        {
            EngineHost.Step();
            var steer = BrainKit.Steering(tank);
            turned |= tank.TurnInPlace.Active && steer.UseTargetDirection && steer.TargetSpeed == 0 && Vector3.Angle(steer.TargetDirection, BrainKit.Cannon(tank).CannonDirection) < 1;
            fired |= BrainKit.FiresAt(tank, enemy);
            backedOff |= tank.BackOff.Active && steer.TargetSpeed < 0;
        }
        Assert.True(turned && fired && backedOff);

        BrainKit.Burn(tank.gameObject);
        EngineHost.Run(0.5f);
        Assert.True(tank.Panic.Active);
    }

    // The artillery truck backs away from a wall it is stuck at, drives into range of its
    // target and fires, goes back to its base when out of ammunition, and panics while burning.
    [Fact]
    public void ArtilleryTruck_FiresFromRangeGoesBackToBaseForAmmoAndPanics()
    {
        var baseUnit = BrainKit.Ally(new Vector3(0, 0, -100), UnitType.MilitaryBase, MobilityType.Stationary);
        var enemy = BrainKit.Enemy(new Vector3(0, 0, 200));
        var truck = BrainKit.Unit<ArtilleryTruckIntelligence>(Vector3.zero, UnitType.ArtilleryTruck, UnitHeaviness.Light,
            setup: b =>
            {
                b.gameObject.AddComponent<RespawnBase>().SetBaseUnit(baseUnit);
                b.StuckDetection.StuckDistance = 5;
            });
        var wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0, 2, 4.5f);
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
        truck.GetComponent<CannonDirectAimController>()._StrikingDistance = 100;
        truck.GetComponent<UnitAmmoController>()._AmmoCapacity = 2;
        EngineHost.Run(2f);   // the clutch and engine engage a gear within about 1.4 s
        var steer = BrainKit.Steering(truck);
        Assert.True(truck.Unstuck.Active);
        Assert.True(steer.TargetSpeed < 0);
        // It backs away in reverse gear while the obstacle avoider, which Unstuck reads, stays on.
        Assert.True(truck.GetComponent<TankGearboxController>().CurrentGear < 0 && truck.GetComponentInChildren<WheelCollider>().motorTorque < 0);

        UnityEngine.Object.Destroy(wall);
        EngineHost.Run(1f);
        Assert.True(truck.TargetFollow.Active);
        Assert.True(steer.UseTargetPosition);
        Assert.InRange(steer.TargetPosition.z, 95, 110);   // just inside striking distance of the target

        BrainKit.Move(enemy, new Vector3(0, 0, 80));
        EngineHost.Run(4f);
        Assert.False(truck.GetComponent<IAmmoController>().HasAmmo);
        Assert.True(truck.ReturnForResupply.Active);
        Assert.True(BrainKit.HeadsFor(truck, baseUnit.transform.position, 5));

        BrainKit.Burn(truck.gameObject);
        EngineHost.Run(0.5f);
        Assert.True(truck.Panic.Active);
    }

    // The anti-aircraft truck escorts an ally, fires at planes meanwhile, patrols around its
    // base once the ally is gone, and panics while burning.
    [Fact]
    public void AntiAirTruck_EscortsAnAllyFiresAtPlanesAndPanics()
    {
        var ally = BrainKit.Ally(new Vector3(40, 0, 40));
        var baseUnit = BrainKit.Ally(new Vector3(-60, 0, 60), UnitType.MilitaryBase, MobilityType.Stationary);
        baseUnit.AddComponent<MeshRenderer>();
        var truck = BrainKit.Unit<AntiAirTruckIntelligence>(Vector3.zero, UnitType.AntiAirTruck, UnitHeaviness.Light, armed: false, setup: b =>
        {
            BrainKit.Weapons(b.gameObject, b.gameObject, typeof(CannonAntiAirAimController), 150);
            b.EnemyDetection.ValidUnitSet.IncludeMobilityTypes = new[] { MobilityType.Air };
        });
        EngineHost.Run(1f);
        var plane = BrainKit.Enemy(new Vector3(-20, 40, 40), UnitType.FighterPlane, mobility: MobilityType.Air);
        EngineHost.Run(3f);
        Assert.Same(ally, truck.AllySelection.GetCurrentTarget());
        Assert.True(truck.Escort.Active);
        Assert.True(BrainKit.HeadsFor(truck, ally.transform.position));
        Assert.True(BrainKit.FiresAt(truck, plane));

        BrainKit.Kill(ally);
        EngineHost.Run(1f);
        Assert.True(truck.EscortPatrol.Active);
        Assert.True(BrainKit.HeadsFor(truck, new Vector3(-75, 0, 80), 3));   // 20 m beyond the base, 15 m aside

        BrainKit.Burn(truck.gameObject);
        EngineHost.Run(0.5f);
        Assert.True(truck.Panic.Active);
    }

    // The legacy tank takes the enemy type it prefers first, charges it (a lighter unit)
    // and fires, takes the next enemy when it dies, and panics while burning.
    [Fact]
    public void LegacyTank_TakesThePreferredEnemyChargesFiresTakesTheNextAndPanics()
    {
        var near = BrainKit.Enemy(new Vector3(0, 0, 45));
        var truck = BrainKit.Enemy(new Vector3(-25, 0, 50), UnitType.ArtilleryTruck, UnitHeaviness.Light);
        var tank = BrainKit.Unit<LegacyTankIntelligence>(Vector3.zero, setup: b => b.UnitTypePreference = new[] { UnitType.ArtilleryTruck });
        EngineHost.Run(2f);
        Assert.Same(truck, tank.Target);
        Assert.Equal(BehaviourMode.Engaged, tank.BehaviourMode);
        Assert.Equal(TankStrategy.Charge, tank.CurrentStrategy);
        Assert.True(BrainKit.HeadsFor(tank, truck.transform.position));
        Assert.True(BrainKit.FiresAt(tank, truck));

        BrainKit.Kill(truck);
        EngineHost.Run(2f);
        Assert.Same(near, tank.Target);
        Assert.True(BrainKit.FiresAt(tank, near));

        BrainKit.Burn(tank.gameObject);
        EngineHost.Run(0.5f);
        Assert.Equal(BehaviourMode.Panic, tank.BehaviourMode);
        Assert.True(BrainKit.Steering(tank).TargetSpeed < 0);
    }

    // The legacy anti-tank gun aims and fires at the nearest enemy and takes the next one.
    [Fact]
    public void LegacyAntiTankGun_FiresAtItsTargetAndTakesTheNext()
    {
        var first = BrainKit.Enemy(new Vector3(30, 0, 30));
        var gun = (LegacyAntiTankIntelligence)BrainKit.Gun(typeof(LegacyAntiTankIntelligence), Vector3.zero, UnitType.AntiTank, typeof(CannonDirectAimController), 60);
        EngineHost.Run(3f);
        Assert.Same(first, gun.Target);
        Assert.True(BrainKit.FiresAt(gun, first));

        var second = BrainKit.Enemy(new Vector3(-40, 0, 50));
        BrainKit.Kill(first);
        EngineHost.Run(3f);
        Assert.Same(second, gun.Target);
        Assert.True(BrainKit.FiresAt(gun, second));
    }

    // The legacy artillery gun lobs shells at its target and takes the next one.
    [Fact]
    public void LegacyArtilleryGun_FiresAtItsTargetAndTakesTheNext()
    {
        var first = BrainKit.Enemy(new Vector3(40, 0, 70));
        var gun = (LegacyArtilleryIntelligence)BrainKit.Gun(typeof(LegacyArtilleryIntelligence), Vector3.zero, UnitType.Artillery, typeof(CannonArtilleryAimController), 250);
        EngineHost.Run(4f);
        Assert.Same(first, gun.Target);
        Assert.True(BrainKit.FiresAt(gun, first) || BrainKit.Cannon(gun).GetComponent<UnitAmmoController>().AmmoLeft < 10);

        var second = BrainKit.Enemy(new Vector3(-50, 0, 80));
        BrainKit.Kill(first);
        EngineHost.Run(4f);
        Assert.Same(second, gun.Target);
        Assert.True(Vector3.Angle(BrainKit.Cannon(gun).CannonDirection, second.transform.position - gun.transform.position - new Vector3(0, second.transform.position.y - gun.transform.position.y, 0)) < 10);
    }

    // The legacy artillery truck drives into range and fires, goes back to base when out of
    // ammunition, and panics while burning.
    [Fact]
    public void LegacyArtilleryTruck_FiresFromRangeGoesBackToBaseForAmmoAndPanics()
    {
        var baseUnit = BrainKit.Ally(new Vector3(0, 0, -100), UnitType.MilitaryBase, MobilityType.Stationary);
        var enemy = BrainKit.Enemy(new Vector3(0, 0, 200));
        var truck = BrainKit.Unit<LegacyArtilleryTruckIntelligence>(Vector3.zero, UnitType.ArtilleryTruck, UnitHeaviness.Light,
            setup: b => b.gameObject.AddComponent<RespawnBase>().SetBaseUnit(baseUnit));
        truck.GetComponent<CannonDirectAimController>()._StrikingDistance = 100;
        truck.GetComponent<UnitAmmoController>()._AmmoCapacity = 2;
        EngineHost.Run(1f);
        Assert.Same(enemy, truck.Target);
        var steer = BrainKit.Steering(truck);
        Assert.True(steer.UseTargetPosition);
        Assert.InRange(steer.TargetPosition.z, 110, 130);   // inside striking distance of the target

        BrainKit.Move(enemy, new Vector3(0, 0, 70));
        EngineHost.Run(4f);
        Assert.False(truck.GetComponent<IAmmoController>().HasAmmo);
        Assert.True(BrainKit.HeadsFor(truck, baseUnit.transform.position, 5));

        BrainKit.Burn(truck.gameObject);
        EngineHost.Run(0.5f);
        Assert.Equal(BehaviourMode.Panic, truck.BehaviourMode);
        Assert.True(steer.TargetSpeed < 0);
    }

    // The legacy officer car drives to its group, kept away from enemies, and
    // panics when fired at.
    [Fact]
    public void LegacyOfficerCar_FollowsItsGroupAwayFromEnemiesAndPanics()
    {
        BrainKit.Ally(new Vector3(60, 0, 0));
        BrainKit.Ally(new Vector3(80, 0, 0));
        BrainKit.Ally(new Vector3(-40, 0, 0), UnitType.OfficerCar);   // another car, far enough not to push this one
        BrainKit.Enemy(new Vector3(40, 0, 80));
        var car = BrainKit.Unit<LegacyOfficerCarIntelligence>(Vector3.zero, UnitType.OfficerCar, UnitHeaviness.Light, armed: false);
        EngineHost.Run(2f);
        Assert.True(car.HasTarget);
        var steer = BrainKit.Steering(car);
        Assert.True(steer.UseTargetPosition);
        Assert.InRange(steer.TargetPosition.x, 60, 200);
        Assert.True(steer.TargetPosition.z < 0);

        car.IsFiredAt = true;
        EngineHost.Run(0.5f);
        Assert.Equal(BehaviourMode.Panic, car.BehaviourMode);
        Assert.True(steer.TargetSpeed < 0);
    }

    // The legacy tracked mine drives at its target, back to base without one, and explodes
    // once a target is within 5 m.
    [Fact]
    public void LegacyTrackedMine_DrivesAtItsTargetReturnsToBaseAndExplodesNearIt()
    {
        var baseUnit = BrainKit.Ally(new Vector3(0, 0, -100), UnitType.MilitaryBase, MobilityType.Stationary);
        var enemy = BrainKit.Enemy(new Vector3(0, 0, 50));
        var mine = BrainKit.Unit<LegacyTrackedMineIntelligence>(Vector3.zero, UnitType.TrackedMine, UnitHeaviness.Light, armed: false, setup: b =>
        {
            b.gameObject.AddComponent<RespawnBase>().SetBaseUnit(baseUnit);
            b.gameObject.AddComponent<ExplosiveController>();
        });
        EngineHost.Run(2f);
        Assert.Same(enemy, mine.Target);
        Assert.True(BrainKit.HeadsFor(mine, enemy.transform.position));

        BrainKit.Kill(enemy);
        EngineHost.Run(1f);
        Assert.True(BrainKit.HeadsFor(mine, baseUnit.transform.position, 5));

        BrainKit.Enemy(new Vector3(2, 0, 2));
        EngineHost.Run(1f);
        Assert.True(mine.GetComponent<ExplosiveController>().IsExploded);
    }

    // Detection rules: immediate within striking distance, near within NearDistance (kept up to
    // 1.2 times that) or at any distance when preferred, far otherwise; preferred first; allies,
    // the dead and excluded types are no targets; a far slot whose enemies all died gives none.
    [Fact]
    public void Detection_SortsEnemiesIntoBandsPreferredFirstAndSkipsInvalidOnes()
    {
        var close = BrainKit.Enemy(new Vector3(0, 0, 40));
        var near = BrainKit.Enemy(new Vector3(0, 0, 80));
        var edge = BrainKit.Enemy(new Vector3(-110, 0, 0));
        var far = BrainKit.Enemy(new Vector3(0, 0, 150));
        var preferred = BrainKit.Enemy(new Vector3(180, 0, 0), UnitType.AntiTank);
        BrainKit.Ally(new Vector3(0, 0, 30));
        BrainKit.Kill(BrainKit.Enemy(new Vector3(0, 0, 50)));
        BrainKit.Enemy(new Vector3(30, 40, 30), UnitType.FighterPlane, mobility: MobilityType.Air);
        var tank = BrainKit.Unit<TankIntelligence>(Vector3.zero, setup: b =>
        {
            b.EnemyDetection.NearDistance = 100;
            b.EnemyDetection.ValidUnitSet.ExcludeMobilityTypes = new[] { MobilityType.Air };
            b.EnemyDetection.UnitPreferences = new[] { new UnitPreference { UnitSet = new UnitSet { IncludeUnitTypes = new[] { UnitType.AntiTank } }, Preference = 1 } };
        });
        EngineHost.Run(1f);
        var detection = tank.EnemyDetection;
        Assert.Equal(new[] { close }, detection.ImmediateEnemies.Take(detection.ImmediateEnemyCount));
        Assert.Same(preferred, detection.NearEnemies[0]);
        Assert.Equal(new[] { close, near }, detection.NearEnemies.Skip(1).Take(detection.NearEnemyCount - 1).OrderBy(g => g.transform.position.z));
        Assert.Equal(new[] { edge, far }, detection.FarEnemies.Take(detection.FarEnemyCount).OrderBy(g => g.transform.position.z));
        Assert.True(detection.KeepNearTarget(edge));
        Assert.Same(preferred, tank.TargetSelection.NearTarget);

        BrainKit.Kill(edge);
        BrainKit.Kill(far);
        Assert.Null(detection.GetFirstFarEnemy());
    }

    // Preference rules: where several preferences cover a unit, one is picked in proportion to
    // its weight; a match-all preference counts once; excluded types get none.
    [Fact]
    public void Preference_PicksByWeightAndCountsAMatchAllPreferenceOnce()
    {
        var preference = new FastUnitPreference();
        preference.Add(new UnitPreference { Preference = 0, Weight = 1 });
        preference.Add(new UnitPreference { UnitSet = new UnitSet { IncludeUnitTypes = new[] { UnitType.MediumTank }, ExcludeMobilityTypes = new[] { MobilityType.Air } }, Preference = 5, Weight = 1 });
        preference.Add(new UnitPreference { UnitSet = new UnitSet { IncludeUnitTypes = new[] { UnitType.AntiTank }, ExcludeUnitTypes = new[] { UnitType.AntiTank } }, Preference = 9, Weight = 1 });
        int fives = Enumerable.Range(0, 4000).Count(i => preference.GetValue(UnitType.MediumTank, MobilityType.Ground) == 5);
        Assert.InRange(fives, 1800, 2200);
        Assert.Equal(0, preference.GetValue(UnitType.MediumTank, MobilityType.Air));
        Assert.Equal(0, preference.GetValue(UnitType.AntiTank, MobilityType.Stationary));
    }
}
