/*
 * Steers a tank's wheel colliders so each wheel points around the turning centre implied by the
 * left and right track drive, and reports wheel contact to other objects. Each physics step
 * UpdateSteerAngle averages the gearbox transmissions, and every SteeringInterval it derives a
 * turning centre and a steer angle per wheel. Every WheelCollisionInterval, UpdateCollision tests
 * a box around the wheels and notifies IWheelCollisionListener on objects outside this tank's
 * hierarchy. The box comes from StartWheelBounds, computed in Start and again whenever gizmos are
 * drawn. Each side array needs at least one wheel, and its first and last wheels mark the track
 * ends.
 */
using System;

using UnityEngine;

public class TankWheelController : MonoBehaviour
{
    public WheelCollider[] LeftWheels;
    public WheelCollider[] RightWheels;

    private float LastSteeringUpdate = -1;
    private float SteeringInterval = 0.1f;

    [ComponentReference]
    private IGearboxController GearboxController;

    [ComponentReference]
    private ITurnController TurnController;

    /// <summary>
    /// Time-weighted sum of left transmission and the elapsed weight since the last steering
    /// update. Their quotient is the interval average.
    /// </summary>
    private float LeftTransmissionAcc = 0;
    private float LeftTransmissionWeight = 0;

    private float RightTransmissionAcc = 0;
    private float RightTransmissionWeight = 0;

    public float LastWheelCollision = -1;
    public float WheelCollisionInterval = 0.1f;

    private LayerMask CollisionLayerMask;
    private float OriginalTime;

    public float CollisionHeight = 2;
    public float CollisionMargin = 0.5f;

    private WheelCollider FirstLeft
    {
        get { return LeftWheels[0]; }
    }

    private WheelCollider FirstRight
    {
        get { return RightWheels[0]; }
    }

    private WheelCollider LastLeft
    {
        get { return LeftWheels[LeftWheels.Length - 1]; }
    }

    private WheelCollider LastRight
    {
        get { return RightWheels[RightWheels.Length - 1]; }
    }

    private Vector3 LeftTrackCenter
    {
        get { return (FirstLeft.transform.position + LastLeft.transform.position) / 2; }
    }

    private Vector3 RightTrackCenter
    {
        get { return (FirstRight.transform.position + LastRight.transform.position) / 2; }
    }

    private Vector3 TrackCenter
    {
        get { return (LeftTrackCenter + RightTrackCenter) / 2; }
    }

    private float LeftTrackMagnitude
    {
        get { return (FirstLeft.transform.position - LastLeft.transform.position).magnitude; }
    }

    private float RightTrackMagnitude
    {
        get { return (FirstRight.transform.position - LastRight.transform.position).magnitude; }
    }

    private float TrackDistance
    {
        get { return (LeftTrackCenter - RightTrackCenter).magnitude; }
    }

    /// <summary>
    /// Returns -asin(x/y) in degrees, where x is the wheel's signed distance from the midpoint of
    /// its side's end wheels and y its signed distance to the turning centre. The middle wheel gets
    /// 0 and the end wheels turn opposite ways; for example, x = 2 and y = 4 give -30°. A null
    /// centre means straight driving and gives 0.
    /// </summary>
    private float GetSteerAngle(Vector3? relative, WheelCollider wheel, WheelCollider[] allWheels)
    {
        if (relative == null)
            return 0;
        var steerCenter = (Vector3)relative;

        var endLeftWheelPos = allWheels[0].transform.position;
        var endRightWheelPos = allWheels[allWheels.Length - 1].transform.position;
        var trackCenter = (endLeftWheelPos + endRightWheelPos) / 2;
        var localPos = wheel.transform.position;
        float x = (localPos - trackCenter).magnitude;
        // x is negative for wheels nearer the last wheel than the first.
        if ((endLeftWheelPos - localPos).magnitude > (endRightWheelPos - localPos).magnitude)
            x *= -1; // inverted for sign calculation
        float y = (localPos - steerCenter).magnitude;
        // y flips sign with the side of the track the centre lies on, judged by the cross product
        // of the end-wheel directions against this transform's up vector.
        if (Vector3.Dot(Vector3.Cross(endLeftWheelPos - steerCenter, endRightWheelPos - steerCenter), transform.up) < 0)
            y *= -1; // inverted for sign calculation
        float steerAngle = -Mathf.Asin(x / y) * 180 / 3.14159265f;
        return steerAngle;
    }

    private float LeftTransmission
    {
        get
        {
            return GearboxController.GetLeftTransmissionForIndex(GearboxController.CurrentGearIndex, GearboxController.CurrentTurnIndex);
        }
    }

    private float RightTransmission
    {
        get
        {
            return GearboxController.GetRightTransmissionForIndex(GearboxController.CurrentGearIndex, GearboxController.CurrentTurnIndex);
        }
    }

    private bool TurningRight
    {
        get
        {
            return TurnController.Turn > 0.01f;
        }
    }

    private bool TurningLeft
    {
        get
        {
            return TurnController.Turn < -0.01f;
        }
    }

    private Vector3? GetSteerCenter(float leftTransmission, float rightTransmission)
    {
        var transmissionDifferential = leftTransmission - rightTransmission;
        var rightTrackPos = RightTrackCenter;
        var leftTrackPos = LeftTrackCenter;
        // Near-equal drive means no turn, and the null result makes GetSteerAngle set every wheel
        // straight.
        if (Mathf.Abs(transmissionDifferential) < 0.01)
            return null;

        // Places the centre on the line through both track centres, where track speeds scale with
        // distance from it. Left 6 and right 2 give weight 0.5, half a track width outside the
        // right track, where the left track is three times as far. Left -1 and right 1 give -0.5,
        // the midpoint, which is a pivot turn.
        var weightRight = rightTransmission / transmissionDifferential;
        return rightTrackPos + (rightTrackPos - leftTrackPos) * weightRight;
    }

    private void UpdateSteerAngle()
    {
        // Uses fixedDeltaTime because DoUpdate runs only from FixedUpdate. Every step gets the
        // same weight, so the average is the mean of the samples.
        LeftTransmissionAcc += LeftTransmission * Time.fixedDeltaTime;
        LeftTransmissionWeight += Time.fixedDeltaTime;
        RightTransmissionAcc += RightTransmission * Time.fixedDeltaTime;
        RightTransmissionWeight += Time.fixedDeltaTime;

        if (Time.time - LastSteeringUpdate > SteeringInterval)
        {
            LastSteeringUpdate = Time.time;

            // Averaging evens out changes between samples, such as a turn index alternating from
            // step to step.
            var averageLeft = LeftTransmissionAcc / LeftTransmissionWeight;
            var averageRight = RightTransmissionAcc / RightTransmissionWeight;

            var center = GetSteerCenter(averageLeft, averageRight);

            // The sums are cleared after use so each update averages only its own interval.
            LeftTransmissionAcc = 0;
            LeftTransmissionWeight = 0;
            RightTransmissionAcc = 0;
            RightTransmissionWeight = 0;

            foreach (var wheel in LeftWheels)
            {
                wheel.steerAngle = GetSteerAngle(center, wheel, LeftWheels);
            }
            foreach (var wheel in RightWheels)
            {
                wheel.steerAngle = GetSteerAngle(center, wheel, RightWheels);
            }
        }
    }

    /* Wheel collision */
    private void UpdateCollision()
    {
        // The box is centred on WheelBounds.center rotated into world space, with half its size as
        // extents and this transform's rotation. Only colliders on the MineEnvironment layer are
        // returned.
        if (Time.time - LastWheelCollision > WheelCollisionInterval)
        {
            LastWheelCollision = Time.time;

            // We do the wheel collision with a box
            var objectsInBox = Physics.OverlapBox(transform.position + transform.rotation * WheelBounds.center,
                                                  WheelBounds.extents,
                                                  transform.rotation,
                                                  CollisionLayerMask);
            // Propagate wheel collisions
            foreach (var objectInBox in objectsInBox)
            {
                // Roots are compared, so colliders anywhere in this tank's hierarchy are skipped.
                // Each other object with a listener is passed this GameObject.
                var objectGO = objectInBox.gameObject;
                // Ignore itself
                if (objectGO.transform.root.gameObject == gameObject.transform.root.gameObject)
                    continue;
                var wheelListener = objectGO.GetComponent<IWheelCollisionListener>();
                if (wheelListener != null)
                    wheelListener.OnWheelCollision(gameObject);
            }
        }
    }

    private void DoUpdate()
    {
        UpdateSteerAngle();
        UpdateCollision();
    }

    private void FixedUpdate()
    {
        DoUpdate();
    }

    private Bounds WheelBounds;

    private void OnDrawGizmosSelected()
    {
        // compute the wheel box
        StartWheelBounds();
        // Recomputes the box in the editor, where Start may not have run, and draws it in this
        // transform's space.
        DebugExtension.DrawBox(WheelBounds.center, WheelBounds.size, transform, Color.red, 0, true);
    }

    private void StartWheelBounds()
    {
        var min = Vector3.zero;
        var max = Vector3.zero;
        // Seeds min and max from the first left wheel so the zero vector does not widen the box.
        // With no left wheels the seed stays at the local origin.
        if (LeftWheels.Length > 0)
        {
            min = LeftWheels[0].transform.localPosition;
            max = LeftWheels[0].transform.localPosition;
        }
        // Reads localPosition, treating wheel positions as offsets in this object's space, which
        // matches how UpdateCollision places the box.
        for (int i = 0; i < LeftWheels.Length; i++)
        {
            var wheel = LeftWheels[i];
            min = Vector3.Min(min, wheel.transform.localPosition);
            max = Vector3.Max(max, wheel.transform.localPosition);
        }
        for (int i = 0; i < RightWheels.Length; i++)
        {
            var wheel = RightWheels[i];
            min = Vector3.Min(min, wheel.transform.localPosition);
            max = Vector3.Max(max, wheel.transform.localPosition);
        }
        // The centre is taken before padding, and the padding is symmetric, so it does not move.
        WheelBounds.center = (min + max) / 2;

        // Add some more space to the top to take into account the collider size
        max.y += CollisionHeight / 2;
        min.y -= CollisionHeight / 2;

        // Add some more margin to taka into account the collider width
        max.x += CollisionMargin / 2;
        min.x -= CollisionMargin / 2;
        max.z += CollisionMargin / 2;
        min.z -= CollisionMargin / 2;

        // Size grows by CollisionHeight in y and CollisionMargin in x and z: wheels spanning 3
        // units in x give a box 3.5 wide with the default margin.
        WheelBounds.size = max - min;
    }


    private void Start()
    {
        OriginalTime = Time.time;
        // Random offsets stagger the collision and steering timers of tanks started on the same
        // frame.
        LastWheelCollision = Time.time - UnityEngine.Random.Range(0, WheelCollisionInterval);
        LastSteeringUpdate = Time.time - UnityEngine.Random.Range(0, SteeringInterval);
        
        StartWheelBounds();
        CollisionLayerMask = (int)(1 << LayerMask.NameToLayer("MineEnvironment"));
    }

    private void Awake()
    {
        // Runs before FixedUpdate reads GearboxController.
        ComponentReference.Init(this);
    }
}
