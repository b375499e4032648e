using UnityEngine;

/// <summary>
/// Ground obstacle avoider: casts a ray ahead of the vehicle each physics step, keeps the last
/// result, and while something is within Distance bends the steering away from it (to the side the
/// hit surface faces) and slows down, both the more the closer the obstacle is. It slows by asking for
/// a stop with that weight, so a reverse (as when stuck) stays a reverse. Disabled, it corrects
/// nothing.
/// </summary>
public class CollisionAvoidanceEnhancement : MonoBehaviour, ISteeringEnhancement
{
    [ComponentReference] private IVehicleController VehicleController;

    public float Distance = 15.0f;
    public float Height = 1.0f;
    public LayerMask LayerMask = -1;

    public bool LastHitResult;
    public RaycastHit LastHit;

    public float GetTurnCorrection()
    {
        var direction = VehicleController.Direction;
        var right = Vector3.Cross(Vector3.up, direction);
        return Vector3.Dot(LastHit.normal, right) < 0.0f ? -1.0f : 1.0f;
    }

    public float GetTurnCorrectionWeight()
    {
        if (!enabled || !LastHitResult)
        {
            return 0.0f;
        }
        return 1.0f - LastHit.distance / Distance;
    }

    public float GetSpeedCorrection()
    {
        return 0.0f;
    }

    public float GetSpeedCorrectionWeight()
    {
        return GetTurnCorrectionWeight();
    }

    void FixedUpdate()
    {
        var origin = VehicleController.Position + Vector3.up * Height;
        // A ray starting inside the vehicle's own collider does not hit it.
        LastHitResult = Physics.Raycast(origin, VehicleController.Direction, out LastHit, Distance, LayerMask);
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
