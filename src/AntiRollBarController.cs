/*
 * Counters body roll each physics step by comparing suspension travel within each left/right wheel
 * pair. It pushes the more extended side down and the more compressed side up through the
 * Rigidbody, with force scaled by body mass and shared over all wheels.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class AntiRollBarController : MonoBehaviour
{
    public float AntiRollForce = 40f;
    public WheelCollider[] LeftWheels;
    public WheelCollider[] RightWheels;

    [ComponentReference]
    Rigidbody Rigidbody;

    void UpdateAntiRoll()
    {
        // Pairs are matched by index, so RightWheels needs at least as many entries as LeftWheels.
        for (int i = 0; i < LeftWheels.Length; i++)
        {
            var leftWheel = LeftWheels[i];
            var rightWheel = RightWheels[i];

            var leftSuspensionDist = 0f;

            if (leftWheel.isGrounded)
            {
                WheelHit leftHit;
                leftWheel.GetGroundHit(out leftHit);
                // Travel fraction is the distance from the wheel centre down to the contact point,
                // minus the radius, over the suspension length: 0 is fully compressed and 1 is
                // fully extended.
                leftSuspensionDist = (-leftWheel.transform.InverseTransformPoint(leftHit.point).y - leftWheel.radius) / leftWheel.suspensionDistance;
            }
            else
            {
                // An airborne wheel counts as fully extended.
                leftSuspensionDist = 1f;
            }

            var rightSuspensionDist = 0f;

            if (rightWheel.isGrounded)
            {
                WheelHit rightHit;
                rightWheel.GetGroundHit(out rightHit);
                rightSuspensionDist = (-rightWheel.transform.InverseTransformPoint(rightHit.point).y - rightWheel.radius) / rightWheel.suspensionDistance;
            }
            else
            {
                rightSuspensionDist = 1f;
            }

            // Example: left 0.6, right 0.4, AntiRollForce 40, mass 1000 and 4 wheels give
            // 0.2*40*1000/4 = 2000, pushing the left side down and the right side up.
            var antiRollAmount = ((leftSuspensionDist - rightSuspensionDist) * AntiRollForce * Rigidbody.mass) / (LeftWheels.Length + RightWheels.Length);

            if (leftWheel.isGrounded)
            {
                Rigidbody.AddForceAtPosition(transform.up * -antiRollAmount, leftWheel.transform.position);
            }

            if (rightWheel.isGrounded)
            {
                Rigidbody.AddForceAtPosition(transform.up * antiRollAmount, rightWheel.transform.position);
            }
        }
    }

    void FixedUpdate()
    {
        UpdateAntiRoll();
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
