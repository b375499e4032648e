/*
 * Fire contract extended with a bomb anchor position.
 */
using UnityEngine;

public interface IBomberFireController : IFireController
{
    Vector3 BombAnchor { get; }
}
