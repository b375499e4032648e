using System;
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
    public static GameObject Unit(GameObject go, GameTeam team, UnitType type, MobilityType mobility, Vector3 size, float hitPoints, float armour = 0)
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
        damage._Armour = armour;
        damage.RestoreOnRepair = true;
        go.AddComponent<UnitDeathController>();
        return go;
    }

    /// <summary>Wakes the airport and the plane, with the airport as the plane's home base.</summary>
    public static void HomeAt(GameObject airport, GameObject plane)
    {
        airport.SetActive(true);
        airport.GetComponent<RegisterRespawnBase>().OnNewSpawn(plane);
        plane.SetActive(true);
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
    /// An airport base: an airfield landing from +z toward -z (touch-down 60 m ahead, take-off spot
    /// 20 m ahead), capturable, with a team-coloured flag, a team spawner with its respawn-base extension,
    /// and damage on take-over. Left inactive: the caller wakes it.
    /// </summary>
    public static GameObject Airport(Vector3 position, GameTeam team)
    {
        var go = Unit(Inactive("Airport", position), team, UnitType.AirportBase, MobilityType.Stationary, new Vector3(6, 4, 6), 500);
        var pad = go.AddComponent<UnitLandingBase>();
        pad.RepairRefuelUnitSet.IncludeMobilityTypes = new[] { MobilityType.Air };
        pad._LandPosition = new Vector3(0, 0, 60);
        pad._TakeOffPosition = new Vector3(0, 0, 20);
        pad.LandingBounds = new Bounds(new Vector3(0, 2, 20), new Vector3(200, 8, 300));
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
        spawner.SpawnAnchor = new Vector3(0, 0.7f, 20);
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

    static FreeSpinWheelCollider Wheel(GameObject plane, Vector3 position)
    {
        var go = new GameObject("Wheel");
        go.transform.SetParent(plane.transform, false);
        go.transform.localPosition = position;
        var wheel = go.AddComponent<FreeSpinWheelCollider>();
        wheel.LayerMask = 1;
        wheel.SuspensionDistance = 0.5f;
        return wheel;
    }

    /// <summary>
    /// A plane without a brain: body on sprung wheels, engine, aero, steering (banks up to 55 degrees,
    /// an 85 m turn at turn speed, near enough the approach planner's 60 m; holds 60 km/h on the glide
    /// path so as not to stall short of the pad, and brakes to a stop at touch-down), fuel and its home base.
    /// </summary>
    public static GameObject Plane(GameObject go, GameTeam team, UnitType type)
    {
        Unit(go, team, type, MobilityType.Air, new Vector3(9, 1.5f, 7), 30, 70);
        var body = go.AddComponent<Rigidbody>();
        body.mass = 1000;
        body.angularDrag = 0.5f;
        var plane = go.AddComponent<PlaneController>();
        plane.LayerMask = 1;
        plane.MaxAltitude = 1000;
        var engine = go.AddComponent<PlaneEngineController>();
        engine.MaxEngineThrust = 6000;
        engine.ThrustDirection = Vector3.forward;
        var aero = go.AddComponent<PlaneAeroController>();
        aero.MaxDragTorque = 4000;
        go.AddComponent<UnitVehicleController>();
        var steering = go.AddComponent<PlaneSteeringController>();
        steering.MaxTurnRoll = 55;
        steering.LandSpeed = 60;
        var left = Wheel(go, new Vector3(-1.5f, -0.5f, 1));
        var right = Wheel(go, new Vector3(1.5f, -0.5f, 1));
        var tail = Wheel(go, new Vector3(0, -0.5f, -2));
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

    /// <summary>A dive bomber: a plane with a bomb bay, one bomb and the dive-bomber brain.</summary>
    public static GameObject DiveBomber(GameObject go, GameTeam team)
    {
        Plane(go, team, UnitType.DiveBomber);
        var bomb = Bullet(50);
        bomb.GetComponent<Rigidbody>().useGravity = true;
        var fire = go.AddComponent<BomberFireController>();
        fire.BombPrefab = bomb;
        // Released clear of the plane's collider bounds, which the stand-in takes world-aligned.
        fire._BombAnchor = new Vector3(0, -11, 0);
        fire.ReloadTime = 1;
        go.AddComponent<BomberAimController>().AimDistanceTolerance = 20;
        var ammo = go.AddComponent<UnitAmmoController>();
        ammo._AmmoCapacity = 1;
        ammo.SupplyDelay = 0.5f;
        go.AddComponent<ResupplyAmmoInBase>().ResupplyDistance = 150;
        var brain = go.AddComponent<DiveBomberIntelligence>();
        brain.TargetSelection.AllowFarTarget = true;
        return go;
    }

    /// <summary>A ground target: a unit standing on the terrain, registered as a target.</summary>
    public static GameObject Target(Vector3 position, GameTeam team)
    {
        var go = Unit(Inactive("Target", position), team, UnitType.MediumTank, MobilityType.Ground, new Vector3(3, 2, 5), 100);
        go.AddComponent<Rigidbody>().mass = 20000;
        go.SetActive(true);
        TargetManager.Instance.RegisterTarget(go);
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
        UnityEngine.Random.InitState(1);   // the flights repeat run to run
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
    // A fighter spawned by its airport takes off, climbs and dogfights an enemy plane, hitting
    // it; short of fuel and badly damaged it lands on the pad, is refuelled and repaired, and takes
    // off to fight again.
    [Fact]
    public void Fighter_TakesOffAndDogfights_LandsToRefuelAndRepair_TakesOffAgain()
    {
        PlaneKit.Field();
        var airport = PlaneKit.Airport(new Vector3(0, 0, -20), GameTeam.TeamBlue);
        var prefab = PlaneKit.Fighter(EngineHost.NewPrefab("Fighter"), GameTeam.TeamBlue);
        airport.GetComponent<TeamUnitSpawner>().TeamPrefabs = new[] { new TeamPrefab { Team = GameTeam.TeamBlue, UnitPrefab = prefab } };
        airport.AddComponent<SpawnOnInterval>().SpawnLimit = 1;
        airport.SetActive(true);
        var drone = PlaneKit.Drone(new Vector3(0, 100, 1500), airport);
        EngineHost.Step();
        var fighter = airport.GetComponent<SpawnOnInterval>().Spawns[0];
        Assert.Same(airport, fighter.GetComponent<IRespawnBase>().BaseUnit);
        var brain = fighter.GetComponent<FighterPlaneIntelligence>();
        var plane = fighter.GetComponent<PlaneController>();

        Assert.True(PlaneKit.RunUntil(() => brain.DogFight.Active, 40));
        Assert.True(plane.Altitude > plane.CruiseAltitude * 0.6f);
        Assert.Same(drone, brain.FollowTargetSelection.GetCurrentTarget());
        Assert.True(PlaneKit.RunUntil(() => drone.GetComponent<SimpleDamageController>().DamageLevel < 1, 60));

        var damage = fighter.GetComponent<SimpleDamageController>();
        damage.AddDamage(65, ArmourPiercingIdent.STANDARD);
        var fuel = fighter.GetComponent<UnitFuelController>();
        fuel.FuelLeft = fuel.TankCapacity * 0.25f;
        Assert.True(PlaneKit.RunUntil(() => brain.Landing.Active, 1));
        Assert.True(PlaneKit.RunUntil(() => fuel.FuelLevel > 0.9f, 150));
        Assert.True(airport.GetComponent<UnitLandingBase>().IsLanded(fighter));
        Assert.True(PlaneKit.RunUntil(() => damage.DamageLevel == 1, 10));
        Assert.True(PlaneKit.RunUntil(() => brain.DogFight.Active && plane.Altitude > 60, 60));
    }

    // A dive bomber takes off, dives on a ground target and drops its bomb; out of bombs
    // it reserves the pad, lands, is rearmed and takes off again.
    [Fact]
    public void DiveBomber_DiveBombsAGroundTarget_ReservesThePadLandsAndIsRearmed_TakesOffAgain()
    {
        PlaneKit.Field();
        var airport = PlaneKit.Airport(new Vector3(0, 0, -20), GameTeam.TeamBlue);
        var bomber = PlaneKit.DiveBomber(PlaneKit.Inactive("Bomber", new Vector3(0, 0.7f, 0)), GameTeam.TeamBlue);
        PlaneKit.HomeAt(airport, bomber);
        PlaneKit.Target(new Vector3(300, 0, 600), GameTeam.TeamRed);
        var brain = bomber.GetComponent<DiveBomberIntelligence>();
        var ammo = bomber.GetComponent<UnitAmmoController>();
        var pad = airport.GetComponent<UnitLandingBase>();
        var plane = bomber.GetComponent<PlaneController>();

        Assert.True(PlaneKit.RunUntil(() => brain.DiveBomb.DoDive.Active, 60));
        Assert.True(PlaneKit.RunUntil(() => ammo.AmmoLeft == 0, 120));
        Assert.True(PlaneKit.RunUntil(() => brain.Landing.Active, 10));
        Assert.True(PlaneKit.RunUntil(() => pad.GetReservation(GameTeam.TeamBlue) == bomber, 120));
        Assert.True(PlaneKit.RunUntil(() => ammo.AmmoLeft == 1, 60));
        Assert.True(PlaneKit.RunUntil(() => brain.TakeOff.Active && bomber.GetComponent<PlaneController>().Altitude > 30, 60));
    }

    // A dive bomber with no target wanders, and out of bombs it leaves wandering to land.
    [Fact]
    public void WanderingDiveBomberLandsWhenOutOfBombs()
    {
        PlaneKit.Field();
        var airport = PlaneKit.Airport(new Vector3(0, 0, -20), GameTeam.TeamBlue);
        var bomber = PlaneKit.DiveBomber(PlaneKit.Inactive("Bomber", new Vector3(0, 0.7f, 0)), GameTeam.TeamBlue);
        PlaneKit.HomeAt(airport, bomber);
        var brain = bomber.GetComponent<DiveBomberIntelligence>();
        Assert.True(PlaneKit.RunUntil(() => brain.RandomWander.Active, 60));

        bomber.GetComponent<UnitAmmoController>().UseAmmo();
        Assert.True(PlaneKit.RunUntil(() => brain.Landing.Active, 1));
    }

    // The pad's reservation: a fighter of the team on its final approach while another unit
    // holds the pad goes around and keeps off it until that reservation has run out, then
    // lands on it and is refuelled.
    [Fact]
    public void SecondPlaneGoesAroundWhileThePadIsReservedAndLandsWhenTheReservationEnds()
    {
        PlaneKit.Field();
        var airport = PlaneKit.Airport(new Vector3(0, 0, -20), GameTeam.TeamBlue);
        var fighter = PlaneKit.Fighter(PlaneKit.Inactive("Fighter", new Vector3(0, 0.7f, 0)), GameTeam.TeamBlue);
        PlaneKit.HomeAt(airport, fighter);
        PlaneKit.Drone(new Vector3(0, 100, 1500), airport);
        var brain = fighter.GetComponent<FighterPlaneIntelligence>();
        var fuel = fighter.GetComponent<UnitFuelController>();
        var pad = airport.GetComponent<UnitLandingBase>();
        var plane = fighter.GetComponent<PlaneController>();
        Assert.True(PlaneKit.RunUntil(() => brain.DogFight.Active, 40));

        pad.ReservationDuration = 90;
        pad.Reserve(Member(GameTeam.TeamBlue), GameTeam.TeamBlue);
        fuel.FuelLeft = fuel.TankCapacity * 0.25f;
        var steering = fighter.GetComponent<PlaneSteeringController>();
        var holder = pad.GetReservation(GameTeam.TeamBlue);
        Assert.True(PlaneKit.RunUntil(() => steering.WayPointIndex == 1, 85));
        Assert.True(PlaneKit.RunUntil(() => steering.WayPointIndex == 0, 40));
        Assert.True(brain.Landing.Active && plane.Altitude > 5);
        Assert.Same(holder, pad.GetReservation(GameTeam.TeamBlue));
        Assert.True(PlaneKit.RunUntil(() => pad.GetReservation(GameTeam.TeamBlue) == null, 40));
        Assert.True(pad.CanReserve(fighter, GameTeam.TeamBlue));
        Assert.True(PlaneKit.RunUntil(() => pad.IsLanded(fighter), 120));
        Assert.True(PlaneKit.RunUntil(() => fuel.FuelLevel > 0.9f, 20));
    }

    // A ground unit of the other team standing at the airport (the stand-in's wheels do not
    // drive it there) takes it over through its brain: the base changes side, its flag takes the new colour, its spawner spawns for the new team and the
    // take-over damages it.
    [Fact]
    public void GroundUnitTakesTheAirportOver_ColourSpawnerAndDamageFollowTheNewTeam()
    {
        PlaneKit.Field();
        var airport = PlaneKit.Airport(Vector3.zero, GameTeam.TeamBlue);
        var spawner = airport.GetComponent<TeamUnitSpawner>();
        var red = PlaneKit.Unit(EngineHost.NewPrefab("RedTruck"), GameTeam.TeamRed, UnitType.AntiAirTruck, MobilityType.Ground, new Vector3(2, 2, 5), 100);
        spawner.TeamPrefabs = new[] {
            new TeamPrefab { Team = GameTeam.TeamBlue, UnitPrefab = PlaneKit.Unit(EngineHost.NewPrefab("BlueTruck"), GameTeam.TeamBlue, UnitType.AntiAirTruck, MobilityType.Ground, new Vector3(2, 2, 5), 100) },
            new TeamPrefab { Team = GameTeam.TeamRed, UnitPrefab = red } };
        airport.SetActive(true);
        TargetManager.Instance.RegisterTarget(airport);
        var tank = BrainKit.Unit<TankIntelligence>(new Vector3(0, 0, -10), armed: false, setup: b =>
        {
            b.TakeOverEnabled = true;
            b.TakeOverUnitSet.IncludeUnitTypes = new[] { UnitType.AirportBase };
        });

        Assert.True(PlaneKit.RunUntil(() => airport.GetComponent<ITeamAssignment>().Team == GameTeam.TeamRed, 10));
        Assert.True(tank.TakeOver.Active);
        Assert.Equal(Color.red, PlaneKit.FlagColour(airport));
        Assert.Equal(400, airport.GetComponent<SimpleDamageController>().HitPointsLeft);
        Assert.Equal(GameTeam.TeamRed, spawner.Team);
        BrainKit.Move(tank.gameObject, new Vector3(0, 0, -150));
        EngineHost.Run(2);
        var spawn = spawner.SpawnUnit();
        Assert.Equal("RedTruck(Clone)", spawn.name);
        Assert.Equal(GameTeam.TeamRed, spawn.GetComponent<ITeamAssignment>().Team);
    }

    // The yaw controller keeps the yaw it is given and turns a flying plane about its
    // up axis.
    [Fact]
    public void YawControllerTurnsAFlyingPlaneAboutItsUpAxis()
    {
        PlaneKit.Field();
        var plane = PlaneKit.Plane(PlaneKit.Inactive("Plane", new Vector3(0, 100, 0)), GameTeam.TeamBlue, UnitType.FighterPlane);
        var yaw = plane.AddComponent<PlaneYawController>();
        plane.SetActive(true);
        plane.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 30);
        EngineHost.Step();

        yaw.SetYaw(1);
        EngineHost.Run(0.2f);
        Assert.Equal(1, yaw.YawAmount);
        Assert.True(Vector3.Dot(plane.GetComponent<Rigidbody>().angularVelocity, plane.transform.up) > 0.05f);
    }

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
