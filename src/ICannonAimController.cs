/*
 * Aim contract adding horizontal and vertical angle corrections and muzzle slowdown for a target,
 * inaccuracy by distance, and flags for vertical turning and distance inaccuracy.
 */
using UnityEngine;

public interface ICannonAimController : IAimController
{
    bool HasVerticalTurn { get; }

    bool HasDistanceInaccuracy { get; }

    float GetAngleCorrection(Vector3 target);

    float GetVerticalAngleCorrection(Vector3 target);

    float GetMuzzleSlowDown(Vector3 target);

    float GetInaccuracy(float distance);
}
