/*
 * Aim contract extended with a bomb position computed for a given altitude.
 */
using UnityEngine;

public interface IBomberAimController : IAimController
{
    Vector3 GetBombPosition(float altitude);
}
