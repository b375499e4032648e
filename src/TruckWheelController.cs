/*
 * Drives a truck's wheel colliders each physics step: it sets the steer angle of the turning
 * wheels from the turn controller's Turn, and reports grounded wheels that rest on another unit to
 * that unit. The steering pivot comes from the two track centers and the turn value, and each
 * turning wheel is angled to lie along a circle around it. Collision reports start four seconds
 * after Start.
 */
using System;
using UnityEngine;

public class TruckWheelController : MonoBehaviour
{
    public WheelCollider[] LeftTurnWheels;
    public WheelCollider[] RightTurnWheels;

    public WheelCollider[] AllLeftWheels;
    public WheelCollider[] AllRightWheels;

    /// <summary>
    /// Fixed to true, so DoUpdate runs only from FixedUpdate.
    /// </summary>
    bool UseFixedUpdate { get { return true; } }

    WheelCollider FirstLeft { get { return LeftTurnWheels[0]; } }
    WheelCollider FirstRight { get { return RightTurnWheels[0]; } }
    WheelCollider LastLeft { get { return LeftTurnWheels[LeftTurnWheels.Length - 1]; } }
    WheelCollider LastRight { get { return RightTurnWheels[RightTurnWheels.Length - 1]; } }

    /// <summary>
    /// In local space, moves from the last left turning wheel to TurnCenter's z and shifts x left
    /// by zDiff / tan(MaxTurnAngle); e.g. zDiff 3 at 45 degrees gives a point 3 units left at the
    /// turn center's depth.
    /// </summary>
    Vector3 LeftTrackCenter
    {
        get
        {
            Vector3 lastLeftPos = gameObject.transform.InverseTransformPoint(LastLeft.transform.position);
            float zDiff = (lastLeftPos - TurnCenter).z;
            Vector3 newCenter = new Vector3(
                lastLeftPos.x - zDiff/(Mathf.Tan(MaxTurnAngle * Mathf.PI / 180)),
                lastLeftPos.y,
                TurnCenter.z
            );
            return gameObject.transform.TransformPoint(newCenter);
        }
    }
    /// <summary>
    /// Same construction, mirrored to the right of the last right turning wheel.
    /// </summary>
    Vector3 RightTrackCenter
    {
        get
        {
            Vector3 lastRightPos = gameObject.transform.InverseTransformPoint(LastRight.transform.position);
            float zDiff = (lastRightPos - TurnCenter).z;
            Vector3 newCenter = new Vector3(
                lastRightPos.x + zDiff/(Mathf.Tan(MaxTurnAngle * Mathf.PI/180)),
                lastRightPos.y,
                TurnCenter.z
            );
            return gameObject.transform.TransformPoint(newCenter);
        }
    }

    Vector3 TrackCenter { get { return (LeftTrackCenter + RightTrackCenter)/2;  } }

    float LeftTrackMagnitude { get { return (FirstLeft.transform.position - LastLeft.transform.position).magnitude; } }
    float RightTrackMagnitude { get { return (FirstRight.transform.position - LastRight.transform.position).magnitude; } }
    
    float TrackDistance { get { return (LeftTrackCenter - RightTrackCenter).magnitude; } }

    public Vector3 TurnCenter;

    public float MaxTurnAngle = 35;

    [ComponentReference]
    IGearboxController GearboxController;
    
    [ComponentReference]
    ITurnController TurnController;

    /// <summary>
    /// Returns 0 without a pivot; otherwise normalizes the pivot-to-wheel direction, signs its dot
    /// with the wheel's forward by the side the cross product reports, and converts asin of that to
    /// degrees, so a wheel whose forward is already perpendicular to that direction gets 0.
    /// </summary>
    float GetSteerAngle(Vector3? relative, WheelCollider wheel)
    {
        if (relative == null)
        {
            return 0;
        }
        Vector3 rel = relative.Value;
        Vector3 pos = wheel.transform.position;
        Vector3 diff = pos - rel;
        diff.Normalize();
        float rotation = Vector3.Dot(wheel.transform.forward, diff);
        if (Vector3.Cross(wheel.transform.forward, diff).y < 0)
        {
            rotation *= -1;
        }
        return -Mathf.Asin(rotation) * 180 / Mathf.PI;
    }
    
    float LeftTransmission
    {
        get
        {
            var controller = GearboxController;
            return controller.GetLeftTransmissionForIndex(controller.CurrentGearIndex, controller.CurrentTurnIndex);
        }
    }
    
    float RightTransmission
    {
        get
        {
            var controller = GearboxController;
            return controller.GetRightTransmissionForIndex(controller.CurrentGearIndex, controller.CurrentTurnIndex);
        }
    }
    
    bool TurningRight {
        get { return TurnController.Turn > 0.01f; }
    }
    
    bool TurningLeft {
        get { return TurnController.Turn < -0.01f; }
    }

    Vector3? SteerCenter
    {
        get
        {
            var controller = TurnController;
            float turn = controller.Turn;
            Vector3 right = RightTrackCenter;
            Vector3 left = LeftTrackCenter;
            // A turn under 0.01 in magnitude means straight wheels.
            if (Mathf.Abs(turn) < 0.01)
            {
                return null;
            }
            // Places the pivot on the line through both track centers: turn 1 puts it at the right
            // center, turn -1 at the left, and turn 0.25 gives ratio 1.5, one and a half track
            // widths beyond the right center; smaller turns push it farther out, so the wheels
            // straighten.
            float ratio = (1 - turn)/(2 * turn);
            return right + (right - left)*ratio;
        }
    }

    
    void UpdateAngle()
    {
        Vector3? center = SteerCenter;
        foreach (var wheel in LeftTurnWheels)
        {
            wheel.steerAngle = GetSteerAngle(center, wheel);
        }
        foreach (var wheel in RightTurnWheels)
        {
            wheel.steerAngle = GetSteerAngle(center, wheel);
        }
    }

    void CollideWheel(WheelCollider wheel)
    {
        // Ignores ground contacts for the first four seconds after Start.
        if (Time.time - OriginalTime < 4f)
        {
            return;
        }
        WheelHit hit;
        bool success = wheel.GetGroundHit(out hit);
        if (!success)
        {
            return;
        }
        // Reports to the root object of whatever was hit, only if that root is tagged Unit and has
        // a wheel collision listener; the listener receives this truck's game object.
        GameObject hitObject = hit.collider.gameObject.transform.root.gameObject;
        if (hitObject.tag == "Unit")
        {
            var collisionListener = hitObject.GetComponent<IWheelCollisionListener>();
            if (collisionListener != null)
            {
                collisionListener.OnWheelCollision(gameObject);
            }
        }
    }

    /// <summary>
    /// Checks every wheel on both sides, not just the turning ones; isGrounded is tested first, and
    /// CollideWheel still confirms the contact with GetGroundHit.
    /// </summary>
    void UpdateCollision()
    {
        foreach (var wheel in AllLeftWheels)
        {
            if (wheel.isGrounded)
            {
                CollideWheel(wheel);
            }
        }
        foreach (var wheel in AllRightWheels)
        {
            if (wheel.isGrounded)
            {
                CollideWheel(wheel);
            }
        }
    }

    void DoUpdate()
    {
        UpdateAngle();
        UpdateCollision();
    }
    
    float OriginalTime;

    void FixedUpdate()
    {
        if (UseFixedUpdate )
        {
            DoUpdate();
        }
    }
    
    void Update()
    {
        if(!UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    void Start()
    {
        // Recorded at Start, so the four-second delay in CollideWheel counts from when Start ran.
        OriginalTime = Time.time;
    }
    
    void Awake()
    {
        ComponentReference.Init(this);
    }
}
