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
    /// A red unit at the position facing +z with DriveKit's tracks and cannon, damage (it can burn)
    /// and the brain, registered as a target. The brain's fields are set before its Start.
    /// </summary>
    public static T Unit<T>(Vector3 position, UnitType type = UnitType.MediumTank, UnitHeaviness heaviness = UnitHeaviness.Medium, Action<T> setup = null) where T : MonoBehaviour
    {
        var go = DriveKit.Tank(position, ShellPrefab, 10);
        var unitClass = go.GetComponent<UnitClass>();
        unitClass.UnitType = type;
        unitClass.Heaviness = heaviness;
        var brain = go.AddComponent<T>();
        var damage = go.AddComponent<SimpleDamageController>();
        damage._HitPoints = 1000;
        damage._Armour = 100;
        damage.ArmourIdent = BattleKit.TankArmour;
        setup?.Invoke(brain);
        TargetManager.Instance.RegisterTarget(go);
        return brain;
    }

    /// <summary>A blue enemy of the given type standing at the position, registered as a target.</summary>
    public static GameObject Enemy(Vector3 position, UnitType type = UnitType.MediumTank, UnitHeaviness heaviness = UnitHeaviness.Medium)
    {
        var go = new GameObject(type.ToString());
        go.SetActive(false);
        go.transform.position = position + new Vector3(0, 1, 0);
        BattleKit.Tank(go, type, GameTeam.TeamBlue);
        go.GetComponent<UnitClass>().Heaviness = heaviness;
        go.AddComponent<IdentTeamAssignment>().Team = GameTeam.TeamBlue;
        go.SetActive(true);
        TargetManager.Instance.RegisterTarget(go);
        return go;
    }

    public static void Kill(GameObject unit) { unit.GetComponent<IDeathController>().Die(); }

    public static void Burn(GameObject unit) { unit.GetComponent<IFlammable>().Ignite(unit, 0, BattleKit.Piercing(ArmourPiercingKind.TankShell)); }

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

    // Job 8: the tank detects, prefers and selects, charges a lighter target, aims and fires,
    // follows the next (same weight) target when the first dies, and panics while burning.
    [Fact]
    public void Tank_SelectsThePreferredEnemyChargesFiresTakesTheNextAndPanicsWhenBurning()
    {
        var near = BrainKit.Enemy(new Vector3(0, 0, 45));
        var truck = BrainKit.Enemy(new Vector3(-25, 0, 55), UnitType.ArtilleryTruck, UnitHeaviness.Light);
        var tank = BrainKit.Unit<TankIntelligence>(Vector3.zero, setup: b =>
            b.EnemyDetection.UnitPreferences = new[] { new UnitPreference { UnitSet = new UnitSet { IncludeUnitTypes = new[] { UnitType.ArtilleryTruck } }, Preference = 1 } });
        EngineHost.Run(3f);
        Console.WriteLine($"target {tank.TargetSelection.GetCurrentTarget()} strat {tank.AdaptiveStrategy.CurrentStrategy} active {tank.AdaptiveStrategy.Active} usepos {BrainKit.Steering(tank).UseTargetPosition} {BrainKit.Steering(tank).TargetPosition} fire {BrainKit.Cannon(tank).FireMode} dir {BrainKit.Cannon(tank).CannonDirection}");
        Assert.Same(truck, tank.TargetSelection.GetCurrentTarget());
        Assert.True(tank.AdaptiveStrategy.Active);
        Assert.Equal(TankStrategy.Charge, tank.AdaptiveStrategy.CurrentStrategy);
        Assert.True(BrainKit.HeadsFor(tank, truck.transform.position));
        Assert.True(BrainKit.FiresAt(tank, truck));

        BrainKit.Kill(truck);
        EngineHost.Run(3f);
        Assert.Same(near, tank.TargetSelection.GetCurrentTarget());
        Assert.Equal(TankStrategy.Follow, tank.AdaptiveStrategy.CurrentStrategy);
        Console.WriteLine($"target {tank.TargetSelection.GetCurrentTarget()} strat {tank.AdaptiveStrategy.CurrentStrategy} active {tank.AdaptiveStrategy.Active} usepos {BrainKit.Steering(tank).UseTargetPosition} {BrainKit.Steering(tank).TargetPosition} fire {BrainKit.Cannon(tank).FireMode} dir {BrainKit.Cannon(tank).CannonDirection} pos {tank.transform.position}");
        Assert.True(BrainKit.FiresAt(tank, near));

        BrainKit.Burn(tank.gameObject);
        EngineHost.Run(0.5f);
        Assert.True(tank.Panic.Active);
        Assert.True(BrainKit.Steering(tank).TargetSpeed < 0);
    }
}
