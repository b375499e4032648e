using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Composes the airport base and the planes of the planes-and-bases tests from the project's own
/// components, built inactive and then woken as an instantiated prefab is.
/// </summary>
static class PlaneKit
{
    /// <summary>A flat 3 x 3 km terrain at height 0, centred on the origin.</summary>
    public static Terrain Ground()
    {
        var data = new TerrainData { heightmapResolution = 33, size = new Vector3(3000f, 50f, 3000f) };
        data.SetHeights(0, 0, new float[33, 33]);
        var go = new GameObject("Terrain");
        go.transform.position = new Vector3(-1500f, 0f, -1500f);
        go.AddComponent<TerrainCollider>().terrainData = data;
        var terrain = go.AddComponent<Terrain>();
        terrain.terrainData = data;
        return terrain;
    }

    public static readonly int UnitLayer = LayerMask.NameToLayer("Unit");

    /// <summary>A unit's common parts: body box, class, team, hit points and death.</summary>
    public static GameObject Unit(GameObject go, GameTeam team, UnitType type, MobilityType mobility, Vector3 size, float hitPoints)
    {
        go.layer = UnitLayer;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = new Vector3(0, size.y / 2, 0);
        var unitClass = go.AddComponent<UnitClass>();
        unitClass.UnitType = type;
        unitClass.MobilityType = mobility;
        go.AddComponent<IdentTeamAssignment>().Team = team;
        var damage = go.AddComponent<SimpleDamageController>();
        damage._HitPoints = hitPoints;
        damage.RestoreOnRepair = true;
        go.AddComponent<UnitDeathController>();
        return go;
    }

    public static GameObject Inactive(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        return go;
    }

    static TeamMaterial Colour(GameTeam team, Color colour) =>
        new TeamMaterial { Team = team, Material = new Material((Shader)null) { color = colour } };

    /// <summary>
    /// An airport base: a pad landing from +z toward -z (touch-down 60 m ahead, take-off spot 20 m
    /// ahead), capturable, with a team-coloured flag, a team spawner with its respawn-base extension,
    /// and damage on take-over. Left inactive: the caller wakes it.
    /// </summary>
    public static GameObject Airport(Vector3 position, GameTeam team)
    {
        var go = Unit(Inactive("Airport", position), team, UnitType.AirportBase, MobilityType.Static, new Vector3(6, 4, 6), 500);
        var pad = go.AddComponent<UnitLandingBase>();
        pad.RepairRefuelUnitSet.IncludeMobilityTypes = new[] { MobilityType.Air };
        pad._LandPosition = new Vector3(0, 0, 60);
        pad._TakeOffPosition = new Vector3(0, 0, 20);
        pad.LandingBounds = new Bounds(new Vector3(0, 2, 0), new Vector3(40, 8, 200));
        pad.LayerMask = 1 << UnitLayer;
        go.AddComponent<TakeOverController>();
        go.AddComponent<Animator>();
        var flag = new GameObject("Flag");
        flag.transform.SetParent(go.transform, false);
        flag.AddComponent<MeshRenderer>();
        var colours = go.AddComponent<TeamMaterialController>();
        colours.Elements = new[] { flag };
        colours.TeamMaterials = new[] { Colour(GameTeam.TeamBlue, Color.blue), Colour(GameTeam.TeamRed, Color.red) };
        var spawner = go.AddComponent<TeamUnitSpawner>();
        spawner.Team = team;
        spawner.SpawnAnchor = pad._TakeOffPosition;
        go.AddComponent<RegisterRespawnBase>();
        go.AddComponent<DamageOnTakeOver>();
        return go;
    }

    public static Color FlagColour(GameObject airport)
    {
        var block = new MaterialPropertyBlock();
        airport.GetComponentInChildren<MeshRenderer>().GetPropertyBlock(block);
        return block.GetColor("_Color");
    }

    static FreeSpinWheelCollider Wheel(GameObject plane, Vector3 position, bool free)
    {
        var go = new GameObject("Wheel");
        go.transform.SetParent(plane.transform, false);
        go.transform.localPosition = position;
        var wheel = go.AddComponent<FreeSpinWheelCollider>();
        wheel.LayerMask = 1;
        wheel.FreeDirection = free;
        wheel.SuspensionDistance = 0.5f;
        return wheel;
    }

    /// <summary>A plane without a brain: body, engine, aero, steering, fuel and its home base.</summary>
    public static GameObject Plane(GameObject go, GameTeam team, UnitType type)
    {
        Unit(go, team, type, MobilityType.Air, new Vector3(9, 1.5f, 7), 100);
        var body = go.AddComponent<Rigidbody>();
        body.mass = 1000;
        body.angularDrag = 0.5f;
        var plane = go.AddComponent<PlaneController>();
        plane.LayerMask = 1;
        plane.MaxAltitude = 1000;
        var engine = go.AddComponent<PlaneEngineController>();
        engine.MaxEngineThrust = 6000;
        engine.ThrustDirection = Vector3.forward;
        go.AddComponent<PlaneAeroController>().MaxDragTorque = 4000;
        go.AddComponent<UnitVehicleController>();
        go.AddComponent<PlaneSteeringController>().MinTurnRadius = 130;
        var left = Wheel(go, new Vector3(-1.5f, -0.5f, 1), false);
        var right = Wheel(go, new Vector3(1.5f, -0.5f, 1), false);
        var tail = Wheel(go, new Vector3(0, -0.5f, -2), true);
        var turn = go.AddComponent<FreeSpinWheelTurnController>();
        turn.LeftTurnWheels = new[] { left };
        turn.RightTurnWheels = new[] { right };
        turn.TurnCenter = new Vector3(0, 0, -2);
        go.AddComponent<FreeSpinBrakeController>().Wheels = new[] { left, right, tail };
        go.AddComponent<UnitFuelController>().BurnRate = 1;
        go.AddComponent<UnitIndicator>();
        go.AddComponent<RespawnBase>()._RespawnPosition = new Vector3(0, 0, 20);
        return go;
    }

    /// <summary>A bullet prefab: a small fast body that deals its damage to the first thing it hits.</summary>
    public static GameObject Bullet(float damage)
    {
        var bullet = EngineHost.NewPrefab("Bullet");
        bullet.AddComponent<CapsuleCollider>().radius = 0.05f;
        bullet.AddComponent<Rigidbody>().useGravity = false;
        bullet.AddComponent<BulletCollisionController>().MultiHit = false;
        bullet.AddComponent<AddDamageOnBulletCollision>()._DamageAmount = damage;
        bullet.AddComponent<DestroyOnBulletCollision>();
        return bullet;
    }

    /// <summary>A fighter: a plane with a forward gun and the fighter brain.</summary>
    public static GameObject Fighter(GameObject go, GameTeam team)
    {
        Plane(go, team, UnitType.FighterPlane);
        var gun = new GameObject("Gun");
        gun.transform.SetParent(go.transform, false);
        gun.transform.localPosition = new Vector3(0, 0.75f, 0);
        var fire = go.AddComponent<CannonFireController>();
        fire.Cannon = gun;
        fire.BulletPrefab = Bullet(10);
        fire._BarrelPosition = new Vector3(0, 0, 5);
        fire.ReloadTime = 0.2f;
        fire.FireDelay = 0;
        var turn = go.AddComponent<TransformCannonTurnController>();
        turn.Cannon = gun;
        turn._CannonMinAngle = -3;
        turn._CannonMaxAngle = 3;
        turn._TurnSpeed = 30;
        go.AddComponent<CannonAntiAirAimController>()._StrikingDistance = 150;
        go.AddComponent<CannonSteeringController>();
        go.AddComponent<UnitAmmoController>()._AmmoCapacity = -1;
        var brain = go.AddComponent<FighterPlaneIntelligence>();
        brain.FollowTargetSelection.AllowFarTarget = true;
        brain.FireTargetSelection.AllowImmediateTarget = true;
        return go;
    }

    /// <summary>A red plane without a brain circling slowly at 100 m: a target for the fighter.</summary>
    public static GameObject Drone(Vector3 position, GameObject home)
    {
        var go = Plane(Inactive("Drone", position), GameTeam.TeamRed, UnitType.FighterPlane);
        go.GetComponent<RespawnBase>().SetBaseUnit(home);
        go.transform.rotation = Quaternion.Euler(0, 180, 0);
        go.SetActive(true);
        go.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -28);
        go.GetComponent<PlaneEngineController>().SetEngineOn(true);
        var steering = go.GetComponent<PlaneSteeringController>();
        steering.SetTargetAltitude(100);
        steering.SetTargetSpeed(100);
        steering.SetConstantTurn(0.1f);
        TargetManager.Instance.RegisterTarget(go);
        return go;
    }

    /// <summary>The battle field: terrain, damage rules and the HUD the units report to.</summary>
    public static void Field()
    {
        TestWorld.Clear();
        BattleKit.Mechanics();
        Ground();
        CameraHudKit.Scene();
    }

    /// <summary>Steps the loop until the condition holds or the time runs out; true if it held.</summary>
    public static bool RunUntil(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += 0.1f)
        {
            if (condition()) return true;
            EngineHost.Run(0.1f);
        }
        return condition();
    }
}

public class PlanesBasesTests
{
    static GameObject Member(GameTeam team)
    {
        var go = new GameObject(team.ToString());
        go.AddComponent<IdentTeamAssignment>().Team = team;
        go.AddComponent<Rigidbody>().isKinematic = true;
        return go;
    }

    [Fact]
    public void PadHoldsOneReservationPerTeamUntilItsHolderFreesItOrItExpires()
    {
        TestWorld.Clear();
        var airport = PlaneKit.Airport(Vector3.zero, GameTeam.TeamBlue);
        airport.SetActive(true);
        var pad = airport.GetComponent<UnitLandingBase>();
        GameObject first = Member(GameTeam.TeamBlue), second = Member(GameTeam.TeamBlue);

        pad.Reserve(first, GameTeam.TeamBlue);
        pad.Reserve(second, GameTeam.TeamBlue);
        Assert.True(pad.CanReserve(first, GameTeam.TeamBlue));
        Assert.False(pad.CanReserve(second, GameTeam.TeamBlue));
        Assert.True(pad.CanReserve(second, GameTeam.TeamRed));
        pad.FreeUp(second, GameTeam.TeamBlue);
        EngineHost.Run(pad.ReservationDuration / 2);
        Assert.Same(first, pad.GetReservation(GameTeam.TeamBlue));

        pad.FreeUp(first, GameTeam.TeamBlue);
        Assert.True(pad.CanReserve(second, GameTeam.TeamBlue));
        pad.Reserve(second, GameTeam.TeamBlue);
        EngineHost.Run(pad.ReservationDuration + 1);
        Assert.True(pad.CanReserve(first, GameTeam.TeamBlue));
        Assert.Null(pad.GetReservation(GameTeam.TeamBlue));
    }

    [Fact]
    public void BaseChangesSideOnlyWhenAnotherTeamsStartedTakeOverCompletes()
    {
        TestWorld.Clear();
        var airport = PlaneKit.Airport(Vector3.zero, GameTeam.TeamBlue);
        airport.SetActive(true);
        var controller = airport.GetComponent<ITakeOverController>();
        var team = airport.GetComponent<ITeamAssignment>();
        GameObject blue = Member(GameTeam.TeamBlue), red = Member(GameTeam.TeamRed);
        var redTeam = red.GetComponent<ITeamAssignment>();

        Assert.False(controller.CanTakeOver(blue, blue.GetComponent<ITeamAssignment>()));
        controller.StartTakeOver(blue, blue.GetComponent<ITeamAssignment>());
        Assert.False(controller.IsTakingOver(blue));
        controller.TakeOver(red, redTeam);
        Assert.Equal(GameTeam.TeamBlue, team.Team);

        controller.StartTakeOver(red, redTeam);
        Assert.True(controller.IsTakingOver(red));
        controller.CancelTakeOver(red);
        controller.TakeOver(red, redTeam);
        Assert.Equal(GameTeam.TeamBlue, team.Team);

        controller.StartTakeOver(red, redTeam);
        controller.TakeOver(red, redTeam);
        Assert.Equal(GameTeam.TeamRed, team.Team);
        Assert.False(controller.IsTakingOver(red));
        Assert.False(controller.CanTakeOver(red, redTeam));
        Assert.True(controller.CanTakeOver(blue, blue.GetComponent<ITeamAssignment>()));
    }

    [Fact]
    public void DamagedUnitAtItsBaseIsRepairedAndResupplied()
    {
        TestWorld.Clear();
        BattleKit.Mechanics();
        PlaneKit.Ground();
        var airport = PlaneKit.Airport(Vector3.zero, GameTeam.TeamBlue);
        var truck = PlaneKit.Unit(PlaneKit.Inactive("Truck", new Vector3(0, 0, 20)), GameTeam.TeamBlue, UnitType.AntiAirTruck, MobilityType.Ground, new Vector3(2, 2, 5), 100);
        truck.AddComponent<Rigidbody>();
        var ammo = truck.AddComponent<UnitAmmoController>();
        ammo._AmmoCapacity = 3;
        ammo.SupplyOnStart = false;
        ammo.SupplyDelay = 1;
        truck.AddComponent<RespawnBase>()._RespawnPosition = new Vector3(0, 0, 20);
        truck.AddComponent<RepairInBase>();
        truck.AddComponent<ResupplyAmmoInBase>();
        airport.SetActive(true);
        airport.GetComponent<RegisterRespawnBase>().OnNewSpawn(truck);
        truck.SetActive(true);
        EngineHost.Step();
        var damage = truck.GetComponent<SimpleDamageController>();
        damage.AddDamage(60, ArmourPiercingIdent.STANDARD);
        Assert.True(damage.HitPointsLeft < 100);

        EngineHost.Run(5);
        Assert.Equal(100, damage.HitPointsLeft);
        Assert.True(truck.GetComponent<IRepairable>().IsRepaired);
        Assert.Equal(3, ammo.AmmoLeft);
    }
}
