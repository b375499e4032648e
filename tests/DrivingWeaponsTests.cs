using System;
using System.Linq;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>
/// A flat terrain and a tank composed from the project's driving and weapon components, as the
/// editor would build the prefab.
/// </summary>
static class DriveKit
{
    /// <summary>A flat 400 x 400 m terrain at height 0, centred on the origin.</summary>
    public static Terrain FlatTerrain()
    {
        var data = new TerrainData { heightmapResolution = 33, size = new Vector3(400f, 50f, 400f) };
        data.SetHeights(0, 0, new float[33, 33]);
        var go = new GameObject("Terrain");
        go.transform.position = new Vector3(-200f, 0f, -200f);
        go.AddComponent<TerrainCollider>().terrainData = data;
        var terrain = go.AddComponent<Terrain>();
        terrain.terrainData = data;
        return terrain;
    }

    static WheelCollider[] Wheels(GameObject tank, float x)
    {
        return new[] { -2f, 0f, 2f }.Select(z =>
        {
            var wheel = new GameObject("Wheel");
            wheel.transform.SetParent(tank.transform);
            wheel.transform.localPosition = new Vector3(x, -0.5f, z);
            return wheel.AddComponent<WheelCollider>();
        }).ToArray();
    }

    /// <summary>
    /// A tank at rest on the ground facing +z: tracks (engine, tank gearbox, gear switch, brakes,
    /// wheel steering), steering with a path seeker and collision avoidance, and a turret with a
    /// cannon, direct aim, ammo and burst heat. Built inactive, then woken as an instantiated prefab is.
    /// </summary>
    public static GameObject Tank(Vector3 position, GameObject shell = null, int ammo = 3)
    {
        var tank = new GameObject("Tank");
        tank.SetActive(false);
        tank.layer = LayerMask.NameToLayer("Unit");
        tank.transform.position = position + new Vector3(0, 1f, 0);
        tank.AddComponent<BoxCollider>().size = new Vector3(3, 1.6f, 6);
        var body = tank.AddComponent<Rigidbody>();
        body.mass = 20000;
        body.useGravity = false;
        var unitClass = tank.AddComponent<UnitClass>();
        unitClass.UnitType = UnitType.MediumTank;
        tank.AddComponent<IdentTeamAssignment>().Team = GameTeam.TeamRed;
        tank.AddComponent<UnitDeathController>();

        var left = Wheels(tank, -1.5f);
        var right = Wheels(tank, 1.5f);
        tank.AddComponent<UnitVehicleController>();
        tank.AddComponent<Seeker>();
        tank.AddComponent<UnitSteeringController>();
        tank.AddComponent<CollisionAvoidanceEnhancement>();
        var engine = tank.AddComponent<UnitEngineController>();
        engine.LeftWheels = left;
        engine.RightWheels = right;
        tank.AddComponent<TankGearboxController>();
        tank.AddComponent<UnitGearSwitchController>();
        var brake = tank.AddComponent<UnitBrakeController>();
        brake.LeftWheels = left;
        brake.RightWheels = right;
        var wheels = tank.AddComponent<TankWheelController>();
        wheels.LeftWheels = left;
        wheels.RightWheels = right;

        if (shell != null)
        {
            var turret = new GameObject("Turret");
            turret.transform.SetParent(tank.transform);
            turret.transform.localPosition = new Vector3(0, 0.5f, 0);
            var fire = tank.AddComponent<CannonFireController>();
            fire.Cannon = turret;
            fire.BulletPrefab = shell;
            fire._BarrelPosition = new Vector3(0, 0, 4);
            fire._Inaccuracy = 0;
            fire.ReloadTime = 0.5f;
            fire.FireDelay = 0;
            var turn = tank.AddComponent<TransformCannonTurnController>();
            turn.Cannon = turret;
            turn._TurnSpeed = 90;
            tank.AddComponent<CannonDirectAimController>()._StrikingDistance = 60;
            tank.AddComponent<CannonSteeringController>();
            tank.AddComponent<UnitAmmoController>()._AmmoCapacity = ammo;
            tank.AddComponent<UnitFireBurstController>();
        }
        tank.SetActive(true);
        return tank;
    }

    /// <summary>
    /// A vehicle driven by forces (ForceMovementController) under the project's steering and path
    /// seeker: the plain physics moves it, so it can follow a path.
    /// </summary>
    public static GameObject Rover(Vector3 position)
    {
        var rover = new GameObject("Rover");
        rover.SetActive(false);
        rover.transform.position = position + new Vector3(0, 1f, 0);
        rover.AddComponent<BoxCollider>().size = new Vector3(2, 1, 3);
        var body = rover.AddComponent<Rigidbody>();
        body.mass = 1000;
        body.useGravity = false;
        rover.AddComponent<UnitDeathController>();
        rover.AddComponent<ForceMovementController>();
        rover.AddComponent<Seeker>();
        rover.AddComponent<UnitSteeringController>();
        rover.SetActive(true);
        return rover;
    }

    /// <summary>A shell prefab: a small fast body that deals its damage to what it hits and is destroyed.</summary>
    public static GameObject Shell(float damage)
    {
        var shell = EngineHost.NewPrefab("Shell");
        shell.AddComponent<CapsuleCollider>().radius = 0.05f;
        shell.AddComponent<Rigidbody>().useGravity = false;
        shell.AddComponent<BulletCollisionController>().MultiHit = false;
        var add = shell.AddComponent<AddDamageOnBulletCollision>();
        add._DamageAmount = damage;
        add.Piercing = BattleKit.Piercing(ArmourPiercingKind.TankShell);
        shell.AddComponent<DestroyOnBulletCollision>();
        return shell;
    }
}

public class DrivingWeaponsTests
{
    public DrivingWeaponsTests() { TestWorld.Clear(); }

    static WheelCollider[] Wheels(GameObject tank) { return tank.GetComponentsInChildren<WheelCollider>(); }

    // A target becomes throttle, turn, brake and reverse, then gears, track torques and
    // steer angles.
    [Fact]
    public void Driving_TargetBecomesThrottleTurnBrakeReverse_ThenTorquesAndSteerAngles()
    {
        DriveKit.FlatTerrain();
        var tank = DriveKit.Tank(Vector3.zero);
        var steering = tank.GetComponent<UnitSteeringController>();
        var engine = tank.GetComponent<UnitEngineController>();
        var gearbox = tank.GetComponent<TankGearboxController>();
        var brake = tank.GetComponent<UnitBrakeController>();
        EngineHost.Step();

        steering.SetTargetPosition(new Vector3(8, 0, 6));           // ahead to the right
        EngineHost.Run(3f);
        var left = Wheels(tank).Where(w => w.transform.localPosition.x < 0).ToArray();
        var right = Wheels(tank).Where(w => w.transform.localPosition.x > 0).ToArray();
        Assert.Equal(1f, engine.Throttle);
        Assert.True(gearbox.Turn > 0.5f && gearbox.CurrentGearIndex == 1 && gearbox.CurrentTurnIndex > 0);
        Assert.True(left[0].motorTorque > right[0].motorTorque && right[0].motorTorque > 0);
        Assert.True(left[0].steerAngle != 0 && left[0].steerAngle == -left[2].steerAngle);

        steering.SetTargetSpeed(-5);                                 // back up
        EngineHost.Run(3f);
        Assert.True(gearbox.IsReverse && gearbox.CurrentGearIndex < 0);
        Assert.True(left[0].motorTorque < 0);

        steering.SetTargetSpeed(0);                                  // rolling forward against the reverse gear
        tank.GetComponent<Rigidbody>().velocity = tank.transform.forward * 10;
        EngineHost.Run(1.5f);
        Assert.Equal(0f, engine.Throttle);
        Assert.Equal(1f, brake.Brake);
        Assert.Equal(brake.MaxBrakeTorque / 6, left[1].brakeTorque, 1);   // shared by the six wheels
    }

    // A path asked through the Seeker comes back and is followed way point by way point.
    [Fact]
    public void Driving_PathFromSeekerComesBackAndIsFollowedWayPointByWayPoint()
    {
        DriveKit.FlatTerrain();
        var rover = DriveKit.Rover(Vector3.zero);
        var steering = rover.GetComponent<UnitSteeringController>();
        EngineHost.Step();

        var goal = new Vector3(40, 0, 60);
        steering.SetTargetPosition(goal);
        Assert.True(steering.UsePath);
        EngineHost.Run(0.1f);
        Assert.NotNull(steering.Path);
        var points = steering.Path.vectorPath;
        Assert.True(points.Count > 5);
        Assert.True(Vector3.Distance(points[points.Count - 1], steering.IntermediateTargetPosition) < 0.01f);

        int lastIndex = steering.PathIndex, advances = 0;
        for (int i = 0; i < 800 && Vector3.Distance(rover.transform.position, goal) > 12; i++)
        {
            EngineHost.Step();
            if (steering.Path != null && steering.PathIndex > lastIndex) advances++;
            lastIndex = steering.Path != null ? steering.PathIndex : 0;
        }
        Assert.True(advances > 10);
        Assert.True(Vector3.Distance(rover.transform.position, goal) < 15);
    }

    /// <summary>Aims the cannon at the target every step and fires while the aim sees it, as the cannon follow and fire states do.</summary>
    static void Engage(GameObject tank, GameObject target, float seconds)
    {
        var steering = tank.GetComponent<CannonSteeringController>();
        var aim = tank.GetComponent<CannonDirectAimController>();
        for (float t = 0; t < seconds; t += EngineHost.FrameStep)
        {
            steering.SetTargetPosition(target.transform.position);
            steering.SetFireMode(aim.IsTargetVisible(target.transform.position) ? FireMode.ContinuoutFire : FireMode.HoldFire);
            EngineHost.Step();
        }
    }

    // A turret turns toward its target, fires when aimed, each shot a shell with its damage,
    // spending ammo until none is left; a resupply lets it fire again.
    [Fact]
    public void Weapons_TurretTurnsFiresWhenAimed_ShellsDamage_AmmoRunsOutUntilResupply()
    {
        DriveKit.FlatTerrain();
        BattleKit.Mechanics();
        var tank = DriveKit.Tank(Vector3.zero, DriveKit.Shell(30), ammo: 3);
        var target = BattleKit.Tank("target", new Vector3(28, 1, 28));   // 40 m away, 45° right
        var fire = tank.GetComponent<CannonFireController>();
        var ammo = tank.GetComponent<UnitAmmoController>();
        var damage = target.GetComponent<SimpleDamageController>();
        EngineHost.Step();

        Engage(tank, target, 0.2f);
        Assert.Equal(3, ammo.AmmoLeft);                              // still turning: no shot yet
        Engage(tank, target, 4f);
        Assert.True(Vector3.Angle(fire.BarrelDirection, target.transform.position - fire.BarrelPosition) < 3);
        Assert.Equal(0, ammo.AmmoLeft);
        Assert.Equal((0f, 60f), (damage.ArmourLeft, damage.HitPointsLeft));   // 3 x 30: armour, then hit points

        Engage(tank, target, 2f);                                    // out of ammo: silent
        Assert.Equal(60f, damage.HitPointsLeft);
        ammo.SupplyAmmo(1);
        Assert.True(ammo.IsResupplying);
        Engage(tank, target, ammo.SupplyDelay + 1f);
        Assert.Equal(30f, damage.HitPointsLeft);
    }

    // Burst heat: each shot heats the gun; past the limit it stops until the cool-off passes.
    [Fact]
    public void Weapons_BurstHeatStopsAMachineGunUntilItCools()
    {
        DriveKit.FlatTerrain();
        var gun = DriveKit.Tank(Vector3.zero, DriveKit.Shell(1), ammo: 100);
        var fire = gun.GetComponent<CannonFireController>();
        fire.ReloadTime = 0.1f;
        var burst = gun.GetComponent<UnitFireBurstController>();
        var ammo = gun.GetComponent<UnitAmmoController>();
        Assert.Equal((11, 4f), (fire.BurstLength.Value, fire.BurstInterval.Value));   // 300 heat / 30 a shot, 4 s cool-off
        EngineHost.Step();

        gun.GetComponent<CannonSteeringController>().SetFireMode(FireMode.ContinuoutFire);
        EngineHost.Run(2.5f);
        int left = ammo.AmmoLeft;
        Assert.InRange(100 - left, 11, 14);                          // about a burst (the gun cools a little between shots)
        Assert.False(burst.CanFire());
        EngineHost.Run(2f);
        Assert.Equal(left, ammo.AmmoLeft);                           // hot: silent
        EngineHost.Run(2f);
        Assert.True(ammo.AmmoLeft < left);                           // cooled off: firing again
    }

    // The flamethrower ignites what burns in front of it, not what is beside it.
    [Fact]
    public void Weapons_FlamethrowerIgnitesWhatBurnsInFrontOfIt()
    {
        DriveKit.FlatTerrain();
        BattleKit.Mechanics();
        var tank = new GameObject("FlameTank");
        tank.SetActive(false);
        tank.transform.position = new Vector3(0, 1, 0);
        tank.AddComponent<UnitDeathController>();
        var flame = tank.AddComponent<FlamethrowerFireController>();
        flame.Cannon = tank;
        flame.ReloadTime = 0.5f;
        tank.AddComponent<UnitFireBurstController>();
        tank.SetActive(true);
        var ahead = BattleKit.Tank("ahead", new Vector3(0, 1, 12));
        var beside = BattleKit.Tank("beside", new Vector3(15, 1, 0));
        EngineHost.Step();

        for (int i = 0; i < 60 && !flame.IsFiring; i++) { flame.Fire(); EngineHost.Step(); }
        Assert.False(flame.IsReady);                                 // a shot starts the reload
        EngineHost.Run(0.5f);
        Assert.True(ahead.GetComponent<SimpleDamageController>().IsBurning);
        Assert.False(beside.GetComponent<SimpleDamageController>().IsBurning);
    }

    // The force field damages every unit in range, fully up to FullDamageDistance, then less with distance.
    [Fact]
    public void Weapons_ForceFieldDamagesUnitsInRangeWithFalloff()
    {
        DriveKit.FlatTerrain();
        BattleKit.Mechanics();
        var weapon = new GameObject("Glocke");
        weapon.SetActive(false);
        weapon.transform.position = new Vector3(0, 1, 0);
        weapon.AddComponent<SphereCollider>();
        weapon.AddComponent<UnitClass>().UnitType = UnitType.SpecialWeapon;
        weapon.AddComponent<UnitDeathController>();
        var field = weapon.AddComponent<ForceFieldFireController>();
        field.StrikingDistances = new[] { 60f };
        field.ReloadTimes = new[] { 1f };
        field.UnitLayerMask = LayerMask.GetMask("Unit");
        weapon.SetActive(true);
        var near = BattleKit.Tank("near", new Vector3(0, 1, 10));
        var middle = BattleKit.Tank("middle", new Vector3(0, 1, -40));
        var far = BattleKit.Tank("far", new Vector3(70, 1, 0));
        EngineHost.Step();

        field.Fire();                                                // not reloaded yet
        EngineHost.Run(1.2f);
        field.Fire();
        EngineHost.Run(1f);
        Assert.Equal(100f + 50f - 80f, Health(near));                // full 80
        Assert.Equal(100f + 50f - 40f, Health(middle));              // halfway from 20 m to 60 m: 40
        Assert.Equal(150f, Health(far));
    }

    static float Health(GameObject unit)
    {
        var damage = unit.GetComponent<SimpleDamageController>();
        return damage.HitPointsLeft + damage.ArmourLeft;
    }

    public class BombLog : MonoBehaviour, IFireListener
    {
        public System.Collections.Generic.List<GameObject> Bombs = new System.Collections.Generic.List<GameObject>();
        public void OnFire(GameObject bullet) { Bombs.Add(bullet); }
        public void OnCeaseFire() { }
    }

    // The bomber drops a bomb only once reloaded, at the carrier's speed, where its aim foresaw.
    [Fact]
    public void Weapons_BomberDropsABombAfterItsReloadWhereItsAimForesaw()
    {
        DriveKit.FlatTerrain();
        var bomb = EngineHost.NewPrefab("Bomb");
        bomb.AddComponent<SphereCollider>().radius = 0.3f;
        bomb.AddComponent<Rigidbody>();
        var plane = new GameObject("Bomber");
        plane.SetActive(false);
        plane.transform.position = new Vector3(0, 50, -150);
        var body = plane.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.velocity = new Vector3(0, 0, 40);
        plane.AddComponent<UnitDeathController>();
        var fire = plane.AddComponent<BomberFireController>();
        fire.BombPrefab = bomb;
        fire._BombAnchor = new Vector3(0, -2, 0);
        var aim = plane.AddComponent<BomberAimController>();
        var log = plane.AddComponent<BombLog>();
        plane.SetActive(true);
        EngineHost.Step();

        Vector3 foreseen = default;
        for (int i = 0; i < 200 && log.Bombs.Count == 0; i++)
        {
            foreseen = aim.GetBombPosition(0);
            fire.Fire();
            EngineHost.Step();
        }
        Assert.Single(log.Bombs);
        Assert.InRange(Time.time, 2.9f, 3.2f);                       // ReloadTime 3
        Assert.Equal(0f, fire.Reload, 1);
        var dropped = log.Bombs[0];
        Assert.Equal(40f, dropped.GetComponent<Rigidbody>().velocity.z, 1);
        fire.Fire();
        for (int i = 0; i < 250 && dropped.transform.position.y > 0.5f; i++) EngineHost.Step();
        Assert.Single(log.Bombs);
        Assert.True(Vector2.Distance(new Vector2(foreseen.x, foreseen.z), new Vector2(dropped.transform.position.x, dropped.transform.position.z)) < 2);
    }

    // Steering rules: a position enters position (path) mode and a direction leaves it; at rest with
    // no speed asked the tracks turn in place; an obstacle ahead bends the turn (not while the avoider
    // is disabled) and, close and slow, counts as stuck.
    [Fact]
    public void Steering_ModesInPlace_AvoidanceBendsTheTurn_StuckWhenCloseAndSlow()
    {
        DriveKit.FlatTerrain();
        var tank = DriveKit.Tank(Vector3.zero);
        var steering = tank.GetComponent<UnitSteeringController>();
        var gearbox = tank.GetComponent<TankGearboxController>();
        var avoidance = tank.GetComponent<CollisionAvoidanceEnhancement>();
        EngineHost.Step();

        steering.SetTargetPosition(new Vector3(0, 0, 50));
        Assert.True(steering.UseTargetPosition && steering.UsePath);
        steering.SetTargetDirection(Vector3.forward);
        Assert.True(steering.UseTargetDirection && !steering.UseTargetPosition && !steering.UsePath);
        steering.SetTargetSpeed(0);
        EngineHost.Step();
        Assert.True(gearbox.IsInPlace);
        steering.SetTargetSpeed(10);
        EngineHost.Step();
        Assert.False(gearbox.IsInPlace);
        Assert.Equal(0f, gearbox.Turn, 2);

        var wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0, 1, 9);
        wall.AddComponent<BoxCollider>().size = new Vector3(10, 4, 1);
        EngineHost.Run(0.2f);
        Assert.True(avoidance.LastHitResult);
        Assert.Equal(8.5f, avoidance.LastHit.distance, 1);
        Assert.InRange(gearbox.Turn, 0.1f, 1f);                     // turns away, the more the nearer
        avoidance.enabled = false;
        EngineHost.Run(0.2f);
        Assert.Equal(0f, gearbox.Turn, 2);

        var stuck = new StuckDetectionState { GameObject = tank, StuckDistance = 10 };
        var machine = new IntelligenceStateMachine();
        machine.RegisterState(machine.RegisterLayer("Stuck"), stuck);
        machine.Update();
        Assert.True(stuck.IsStuck);
    }

    // Aim: a hit on the target's own unit counts as seeing it; another unit in the way
    // blocks the shot unless it is the target's ally.
    [Fact]
    public void Aim_SeesTheTargetUnit_BlockedByOthersButNotByTheTargetsAllies()
    {
        DriveKit.FlatTerrain();
        var tank = DriveKit.Tank(Vector3.zero, DriveKit.Shell(1));
        var aim = tank.GetComponent<CannonDirectAimController>();
        var target = BattleKit.Tank("target", new Vector3(0, 1, 40));
        EngineHost.Step();
        Assert.True(aim.IsTargetVisible(target));

        var blocker = BattleKit.Tank("blocker", new Vector3(0, 1, 20));
        blocker.AddComponent<IdentTeamAssignment>().Team = GameTeam.TeamBlue;
        EngineHost.Step();
        Assert.False(aim.IsTargetVisible(target));
        target.AddComponent<IdentTeamAssignment>().Team = GameTeam.TeamBlue;
        Assert.True(aim.IsTargetVisible(target));
    }
}
