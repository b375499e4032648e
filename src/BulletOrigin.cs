/*
 * Holds the shooter of a bullet, which hit handlers read to skip collisions with it.
 */
using UnityEngine;

/// <summary>
/// Keep reference to Origin so that game objects don't hit their shooter.
/// </summary>
public class BulletOrigin : MonoBehaviour
{
    public GameObject Origin;                   // GameObject that originated the bullet
}
