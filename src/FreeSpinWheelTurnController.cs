/*
 * Steers free-spin wheels from a turn value set through SetTurn. Each physics step, UpdateAngle
 * derives a steering pivot from the two track centers and the turn value, then angles every
 * turning wheel so it lies along a circle around that pivot. SetTurn is ignored once the unit is
 * dead, so the last turn value stays in effect.
 */
using System;
using UnityEngine;

public class FreeSpinWheelTurnController : MonoBehaviour, ITurnController
{
    [ComponentReference]
    IDeathController DeathController;
    
    public FreeSpinWheelCollider[] LeftTurnWheels;
    public FreeSpinWheelCollider[] RightTurnWheels;

    FreeSpinWheelCollider FirstLeft { get { return LeftTurnWheels[0]; } }
    FreeSpinWheelCollider FirstRight { get { return RightTurnWheels[0]; } }
    FreeSpinWheelCollider LastLeft { get { return LeftTurnWheels[LeftTurnWheels.Length - 1]; } }
    FreeSpinWheelCollider LastRight { get { return RightTurnWheels[RightTurnWheels.Length - 1]; } }
    
    /// <summary>
    /// In local space, moves from the last left turning wheel to TurnCenter's z and shifts x left
    /// by zDiff / tan(MaxTurnAngle); e.g. zDiff 2 at 45 degrees gives a point 2 units left at the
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
    /// Same construction as LeftTrackCenter, mirrored to the right of the last right turning wheel.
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

    /// <summary>
    /// Returns 0 with no pivot; otherwise takes the unit direction from the pivot to the wheel,
    /// signs its dot with the wheel's forward by the side the cross product reports, and converts
    /// asin of that to degrees, so a wheel whose forward is perpendicular to that direction gets 0.
    /// </summary>
    float GetSteerAngle(Vector3? relative, FreeSpinWheelCollider wheel)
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

    public float _Turn = 0;
    public float Turn { get { return _Turn; } private set { _Turn = value; } }

    Vector3? SteerCenter
    {
        get
        {
            Vector3 right = RightTrackCenter;
            Vector3 left = LeftTrackCenter;
            // Below 0.01 in magnitude the wheels are set straight.
            if (Mathf.Abs(Turn) < 0.01)
            {
                return null;
            }
            // Places the pivot on the line through both track centers: turn 1 gives ratio 0, the
            // right center itself; turn -1 gives ratio -1, the left center; turn 0.5 gives ratio
            // 0.5, half a track width beyond the right center.
            float ratio = (1 - Turn)/(2 * Turn);
            return right + (right - left)*ratio;
        }
    }

    
    void UpdateAngle()
    {
        Vector3? center = SteerCenter;
        foreach (var wheel in LeftTurnWheels)
        {
            wheel.SteerAngle = GetSteerAngle(center, wheel);
        }
        foreach (var wheel in RightTurnWheels)
        {
            wheel.SteerAngle = GetSteerAngle(center, wheel);
        }
    }

    void CollideWheel(FreeSpinWheelCollider wheel)
    {
    }

    void UpdateCollision()
    {
    }

    void DoUpdate()
    {
        UpdateAngle();
        UpdateCollision();
    }

    /// <summary>
    /// Steering is refreshed every physics step from the stored Turn.
    /// </summary>
    void FixedUpdate()
    {
        DoUpdate();
    }

    public void SetTurn(float turn)
    {
        if(DeathController.IsDead)
        {
            return;
        }
        Turn = turn;
    }
    
    void Awake()
    {
        ComponentReference.Init(this);
    }
}
