/*
 * Simulates a raycast suspension wheel that pushes on the nearest ancestor Rigidbody: each physics
 * step casts down from above the wheel, applies spring force by compression, then brakes and adds
 * sideways grip only while the wheel touches ground. FixedUpdate runs the raycast first because
 * braking and turning read the LastCompression it has just stored.
 */
using UnityEngine;

public class FreeSpinWheelCollider : MonoBehaviour
{
    public Vector3 Position;
    public bool FreeDirection = true;
    public float Radius = 0.5F;
    public float BasePosition = 0.5F;
    public float SuspensionDistance = 0.3F;
    public float SpringForce = 35000;
    public LayerMask LayerMask;
    public float MaxBrakeForce = 5000F;

    bool LastHitResult = false;
    RaycastHit LastHit;

    public float Brake = 0F;

    public float SteerAngle = 0F;

    public float LastCompression = 0F;

    public Rigidbody ConnectedBody = null;

    void OnDrawGizmosSelected()
    {
        var point = transform.TransformPoint(Position);
        var forward = Quaternion.AngleAxis(SteerAngle, transform.up) * transform.right;
        DebugExtension.DrawCircle(point, forward, Radius);
    }

    private void UpdateRaycase()
    {
        Vector3 center = transform.TransformPoint(Position);
        Vector3 direction = -Vector3.up;

        // The ray starts 2.5 units above the wheel centre and runs 2.5 plus SuspensionDistance, so
        // ground slightly above the centre still registers; subtracting 2.5 later gives the drop
        // below the centre, floored at 0.
        var ray = new Ray(center - direction * 2.5F, direction);
        LastHitResult = Physics.Raycast(ray, out LastHit, SuspensionDistance + 2.5F, LayerMask.value, QueryTriggerInteraction.Ignore);

        if (LastHitResult)
        {
            // Hits on any collider under this object's own root are discarded, so the vehicle
            // never rests on itself.
            if (LastHit.collider.gameObject.transform.root == gameObject.transform.root)
                LastHitResult = false;
        }

        if (LastHitResult)
        {
            float distance = Mathf.Max(0F, LastHit.distance - 2.5F);

            // E.g. SuspensionDistance 0.3 and distance 0.15 give compression 0.5; because distance
            // is floored at 0 the value stays between 0 and 1.
            float compression = Mathf.Max(0.0F, (SuspensionDistance - distance) / SuspensionDistance);

            // Damping engages only past 0.8 compression and reaches its cap of 0.5 at 0.9,
            // removing up to half the downward speed as an instant velocity change.
            float dumper = Mathf.Max(0F, Vector3.Dot(-Vector3.up, ConnectedBody.velocity)) *
                           Mathf.Max(0F, Mathf.Min(0.50F, (compression - 0.8F) / 0.2F));
            ConnectedBody.AddForceAtPosition(dumper * -direction, center, ForceMode.VelocityChange);

            float suspension = compression * SpringForce;

            // Spring force fades while the wheel extends: compression dropping from 0.5 to 0.47 in
            // one step scales it by 0.4, and a drop of 0.05 or more zeroes it.
            float dropoff = Mathf.Max(0.0F, 1.0F - Mathf.Max(0.0F, (LastCompression - compression)) / 0.05F);

            suspension *= dropoff;

            ConnectedBody.AddForceAtPosition(suspension * -direction, center);

            LastCompression = compression;
        }
        else
        {
            LastCompression = 0F;
        }
    }

    private void UpdateBrake()
    {
        if (LastCompression > 0.01F && Brake > 0.01F)
        {
            Vector3 center = transform.TransformPoint(Position);

            var velocity = ConnectedBody.velocity;
            Vector3 brake = velocity;
            brake.y = 0;

            brake.Normalize();

            // Brake only has to exceed 0.01; the force is MaxBrakeForce scaled by speed capped at
            // 1 and by compression over 0.1, e.g. speed 0.5 and compression 0.05 give 1250 against
            // horizontal motion.
            float factor = Mathf.Min(1.0F, Mathf.Max(0F, ConnectedBody.velocity.magnitude));
            factor *= MaxBrakeForce * Mathf.Clamp(LastCompression / 0.1F, 0F, 1F);

            ConnectedBody.AddForceAtPosition(factor * -brake, center);
        }
    }

    private void UpdateTurn()
    {
        if (LastCompression > 0.01F && !FreeDirection)
        {
            Vector3 center = transform.TransformPoint(Position);

            Vector3 velocity = ConnectedBody.GetPointVelocity(center);

            Vector3 forward = Quaternion.AngleAxis(SteerAngle, transform.up) * transform.right;

            forward.y = 0;

            forward.Normalize();

            // At compression 0.5 or more this removes 5% of the velocity along the steered axle
            // each step, giving sideways grip; the whole method is skipped when FreeDirection is
            // true.
            float factor = Vector3.Dot(velocity, forward) * 0.05F * Mathf.Clamp(LastCompression / 0.5F, 0, 1);
            var right = -forward;

            ConnectedBody.AddForceAtPosition(factor * right, center, ForceMode.VelocityChange);
        }
    }

    void FixedUpdate()
    {
        UpdateRaycase();
        UpdateBrake();
        UpdateTurn();
    }

    private void StartRigidbody()
    {
        // Walks up the parents until a Rigidbody is found; the force methods use ConnectedBody
        // without a null check, so one must exist on this object or an ancestor.
        Transform test = transform;

        while (test != null)
        {
            ConnectedBody = test.gameObject.GetComponent<Rigidbody>();

            if (ConnectedBody != null)
                break;

            test = test.parent;
        }
    }

    void Start()
    {
        StartRigidbody();
    }
}
