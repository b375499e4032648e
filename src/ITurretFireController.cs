using UnityEngine;

/// <summary>
/// Where a turret weapon's barrel is and where it points.
/// </summary>
public interface ITurretFireController
{
    Vector3 BarrelPosition { get; }

    Vector3 BarrelDirection { get; }
}
