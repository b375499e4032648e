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

    // Job 12: a target becomes throttle, turn, brake and reverse, then gears, track torques and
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

    // Job 12: a path asked through the Seeker comes back and is followed way point by way point.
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
        for (int i = 0; i < 300 && Vector3.Distance(rover.transform.position, goal) > 12; i++)
        {
            EngineHost.Step();
            if (steering.Path != null && steering.PathIndex > lastIndex) advances++;
            lastIndex = steering.Path != null ? steering.PathIndex : 0;
            if (i % 10 == 0) Console.WriteLine($"{i} pos {rover.transform.position} path {(steering.Path != null ? steering.Path.vectorPath.Count : -1)} idx {steering.PathIndex} calc {steering.PathCalculating} dir {steering.TargetDirection} speed {steering.TargetSpeed} usePath {steering.UsePath}");
        }
        Assert.True(advances > 3);
        Assert.True(Vector3.Distance(rover.transform.position, goal) < 15);
    }
}
