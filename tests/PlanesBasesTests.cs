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

    /// <summary>A plane without a brain: body, engine, aero, steering, fuel and its home base.</summary>
    public static GameObject Plane(GameObject go, GameTeam team, UnitType type)
    {
        Unit(go, team, type, MobilityType.Air, new Vector3(9, 1.5f, 7), 100);
        var body = go.AddComponent<Rigidbody>();
        body.mass = 1000;
        body.angularDrag = 1;
        var plane = go.AddComponent<PlaneController>();
        plane.LayerMask = 1;
        plane.MaxAltitude = 1000;
        var engine = go.AddComponent<PlaneEngineController>();
        engine.MaxEngineThrust = 6000;
        engine.ThrustDirection = Vector3.forward;
        go.AddComponent<PlaneAeroController>();
        go.AddComponent<UnitVehicleController>();
        go.AddComponent<PlaneSteeringController>();
        go.AddComponent<FreeSpinWheelTurnController>();
        go.AddComponent<FreeSpinBrakeController>();
        go.AddComponent<UnitFuelController>();
        go.AddComponent<UnitIndicator>();
        go.AddComponent<RespawnBase>()._RespawnPosition = new Vector3(0, 0, 20);
        return go;
    }

    public static string Log = "/tmp/planes-probe.txt";
    public static void Print(string s) { File.AppendAllText(Log, s + "\n"); }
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

    [Fact]
    public void Probe()
    {
        TestWorld.Clear();
        File.Delete(PlaneKit.Log);
        PlaneKit.Ground();
        var home = PlaneKit.Airport(new Vector3(0, 0, -20), GameTeam.TeamBlue);
        var p = PlaneKit.Plane(PlaneKit.Inactive("Fighter", Vector3.zero), GameTeam.TeamBlue, UnitType.FighterPlane);
        p.GetComponent<RespawnBase>().SetBaseUnit(home);
        home.SetActive(true);
        p.SetActive(true);
        EngineHost.Step();
        var steering = p.GetComponent<PlaneSteeringController>();
        var pc = p.GetComponent<PlaneController>();
        p.GetComponent<PlaneEngineController>().SetEngineOn(true);
        steering.SetTargetAltitude(pc.CruiseAltitude);
        steering.SetTargetSpeed(pc.CruiseSpeed);
        steering.SetConstantTurn(0);
        for (int i = 0; i < 60; i++)
        {
            EngineHost.Run(1f);
            var aero = p.GetComponent<PlaneAeroController>();
            PlaneKit.Print($"t={Time.time:F0} pos={p.transform.position} alt={pc.Altitude:F1} speed={pc.Speed:F1} aoa={aero.AngleOfAttack:F1} rot={p.transform.eulerAngles} pitch={aero.PitchAmount:F2} roll={aero.RollAmount:F2}");
        }
    }
}
