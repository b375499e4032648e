/*
 * Declares the shared enumerations for teams, difficulty, fire and behaviour modes, armour and
 * armour-piercing kinds, pathfinding heuristics and graph settings, plus a delegate that maps a
 * path and a current position to an array of target points.
 */
using UnityEngine;

public enum ActivityIndicator
{
    Resupply,
    Repair,
    Fuel,
    TakeOver
}

/// <summary>
/// Members carry explicit numbers so each keeps its integer even if the list is reordered; Standard
/// is 0, which is also the value of any unassigned field of this type.
/// </summary>
public enum ArmourKind
{
    // Default
    Standard = 0,
    TankArmour = 1,
    CannonShield = 2,
    Wall = 3,
    PlaneArmour = 4,
    TankDestroyerArmour = 5,
    FireTankArmour = 6,
    SpecialTankArmour = 7
}

public enum ArmourPiercingKind
{
    // Default
    Standard = 0,
    MachineGun = 1,
    TankShell = 2,
    ArtilleryShell = 3,
    AntiTankShell = 4,
    Bomb = 5,
    Rocket = 6,
    AntiAirShell = 7,
    Force = 8,
    BunkerFireFlame = 9,
    BunkerGun = 10,
    Mine = 11,
    SpecialTankShell = 12,
    TrackedMine = 13,
    GermanTankShell = 14,
    FireTankFireFlame = 15
}

public enum BehaviourMode
{
    AtEase,
    Engaged,
    Panic
}

public enum BonusIndicator
{
    Fire,
    Armour
}

public enum ConnectionType
{
    Connection,
    ModifyNode
}

[System.Serializable]
public enum DifficultyLevel
{
    Easy,
    Normal,
    Hard,
    Impossible
}

/// <summary>
/// Defines a simple way to tell a heuristic function what it should do.
/// </summary>
public enum Heuristic
{
	Manhattan,
	DiagonalManhattan,
	Euclidean,
	None
};

public enum EnvironmentAssetIdent
{
    /// <summary>
    /// Unknown is first, so it is the value an unassigned field of this type holds.
    /// </summary>
    Unknown,
    House,
    Tree,
    Bush,
    Plant,
    Rock				
}

public enum FireMode
{
    HoldFire,
    SingleFire,
    ContinuoutFire
}

[System.Serializable]
public enum GameTeam
{
    TeamRed,
    TeamBlue
}

public delegate Vector3[] GetNextTargetDelegate(Pathfinding.Path p, Vector3 currentPosition);

public enum GraphDebugMode
{
    Areas,
    G,
    H,
    F,
    Penalty,
    Connections,
    Tags
}

/// <summary>
/// Specifies how to update node graphs.
/// </summary>
public enum GraphUpdateThreading
{
	UnityThread,
	SeparateThread,
	SeparateAndUnityInit
}
