using UnityEngine;

/// <summary>
/// What aiming reads of a target: its object and the body whose centre of mass is aimed at.
/// </summary>
public interface IGameTarget
{
    GameObject GameObject { get; }

    Rigidbody Rigidbody { get; }
}
