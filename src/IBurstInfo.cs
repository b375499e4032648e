/*
 * Contract giving the interval and the number of shots of a burst.
 */
using UnityEngine;

public interface IBurstInfo
{
    float BurstInterval { get; }

    int BurstLength { get; }
}
