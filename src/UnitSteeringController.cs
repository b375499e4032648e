/*
 * Drives a vehicle by setting reverse, in-place, turn, throttle and brake outputs on every physics
 * step. The public setters choose a mode (constant turn, target direction, target position or
 * path), and UpdateTurn dispatches to the matching update. Position and path updates turn into a
 * TargetDirection and a TargetSpeed, which UpdateThrottle and UpdateBrake then compare with the
 * measured speed. Path requests go through the Seeker via GameSpeedManager, the result arrives in
 * OnPathComplete, and PathCalculating holds back further requests in between. Steering
 * enhancements blend their corrections into turn and speed by weight.
 */
using UnityEngine;
using System;
using Pathfinding;

public class UnitSteeringController : MonoBehaviour, ISteeringController, IDeathListener, IImmobilizeListener 
{
	[ComponentReference] private IVehicleController VehicleController;
	[ComponentReference] private IThrottleController ThrottleController;		// Output
	[ComponentReference] private IBrakeController BrakeController;				// Output
	[ComponentReference] private IReverseController ReverseController;			// Output
	[ComponentReference] private ITurnController TurnController;				// Output
	[ComponentReference] private Seeker Seeker;	
    [ComponentReferenceList] private ISteeringEnhancement[] SteeringEnhancements;
	[ComponentReference] private IDeathController DeathController;
	[ComponentReference] private IImmobilizable Immobilizable;

    public float TargetSpeed;

// Settings
    public bool UseEnhancements = true;
    public float MaxTargetDivergence = 10.0f;           // Recalc path if destination increases by X
    public Vector3 _TargetDirection = new Vector3(0, 0, 0);
    public float _ConstantTurn;
    public bool _UseTargetDirection;
    public Vector3 _TargetPosition = new Vector3(0, 0, 0);
    public bool _UseTargetPosition;

    /// <summary>
    /// End of the current path request, at most MaxIntermediateDistance toward TargetPosition;
    /// UpdatePath replans as the vehicle nears it.
    /// </summary>
    public Vector3 IntermediateTargetPosition;
    /// <summary>
    /// Remaining path length: set to the full length when a path arrives, reduced only when
    /// waypoints are skipped, and 0 in direct steering.
    /// </summary>
    public float PathDistance;

    public bool UsePath;
    public Path Path;
    public int PathIndex;
    public float MaxWayPointDistance = 15.0f;
    private float MaxIntermediateDistance = 70.0f;
    public bool PathCalculating;

// Settings

	public float ThrottleAggression = 1.0f;
	public float BrakeAgression = 0.1f;
	public float TurnFalloff = 10.0f;
	public float DistanceFalloff = 10.0f;

// Properties

    public float ConstantTurn { get { return _ConstantTurn; } private set { _ConstantTurn = value; } }
    public bool UseConstantTurn { get { return !UseTargetDirection && !UseTargetPosition; } }

    public bool UseTargetDirection { get { return _UseTargetDirection; } private set { _UseTargetDirection = value; } }
    public Vector3 TargetDirection { get { return _TargetDirection; } private set { _TargetDirection = value; } }

    public bool UseTargetPosition { get { return _UseTargetPosition; } private set { _UseTargetPosition = value; } }
    public Vector3 TargetPosition { get { return _TargetPosition; } private set { _TargetPosition = value; } }

// Public Methods

	public void SetTargetSpeed(float speed)
	{
		TargetSpeed = speed;

		// A direct speed command ends position and path steering. The unit falls back to direction
		// mode using the last TargetDirection the position or path update wrote.
		if (UseTargetPosition || UsePath)
		{
			UseTargetPosition = false;
			UseTargetDirection = true;
			Seeker.ReleaseClaimedPath();
			Path = null;
			UsePath = false;
		}
	}

	public void SetConstantTurn(float turn)
	{
        ConstantTurn = turn;
		UseTargetDirection = false;

		UseTargetPosition = false;
		Seeker.ReleaseClaimedPath();
		Path = null;
		UsePath = false;
	}

	public void SetTargetDirection(Vector3 direction)
	{        
        ConstantTurn = 0.0f;
        direction.y = 0.0f;
        direction.Normalize();
		TargetDirection = direction;
		UseTargetDirection = true;

		UseTargetPosition = false;
        Seeker.ReleaseClaimedPath();
        Path = null;
        UsePath = false;
	}

    public void OnPathComplete(Path path)
    {
        PathCalculating = false;
        Path = path;
        PathIndex = 0;

        var vehicle = VehicleController;
        var curPosition = vehicle.Position;

        if (Terrain.activeTerrain != null)
        {
            curPosition.y = Terrain.activeTerrain.SampleHeight(curPosition) + Terrain.activeTerrain.transform.position.y;
        }

        // Skips the leading waypoints within MaxWayPointDistance of the vehicle's ground point and
        // stops at the first farther one; distances 3, 8, 20, 5 give PathIndex 1.
        for (var i = 0; i < Path.vectorPath.Count; ++i)
        {
            if (Vector3.Distance(Path.vectorPath[i], curPosition) < MaxWayPointDistance)
            {
                PathIndex = i;
            }
            else
            {
                break;
            }
        }

        PathDistance = Path.GetTotalLength();
    }

    /// <summary>
    /// Works on the horizontal plane, then raises the result to the terrain surface. Start at the
    /// origin and end 100 units along x give a point 70 units along x; equal points give start.
    /// </summary>
    public Vector3 CalculateIntermediate(Vector3 start, Vector3 end)
    {
        end.y = 0.0f;
        start.y = 0.0f;

        var dist = Vector3.Distance(start, end);
        var dir = end - start;
        dir.y = 0.0f;
        dir.Normalize();

        var ret = start + Mathf.Min(dist, MaxIntermediateDistance) * dir;
        ret.y = Terrain.activeTerrain.SampleHeight(ret) +
            Terrain.activeTerrain.transform.position.y;

        return ret;
    }

	public void SetTargetPosition(Vector3 position)
	{
        var dist = Vector3.Distance(position, gameObject.transform.position);

        if (dist < 12.0f)
        {
            ConstantTurn = 0.0f;
            TargetDirection = new Vector3 (0.0f, 0.0f, 0.0f);

            position.y = Terrain.activeTerrain.SampleHeight(position) + 
                Terrain.activeTerrain.transform.position.y;
            TargetPosition = position;

            Seeker.ReleaseClaimedPath();
            Path = null;
            UsePath = false;
            PathIndex = 0;

            UseTargetDirection = false;
            UseTargetPosition = true;
            PathDistance = 0.0f;

            return;
        }

        // Drops a path whose last waypoint is farther from the previous target than the vehicle
        // is. This runs before the divergence check, so UpdatePath requests a fresh path even when
        // the target barely moved.
        if (Path != null && Path.vectorPath.Count > 0 &&
            Vector3.Distance(Path.vectorPath[Path.vectorPath.Count - 1], TargetPosition) >
            Vector3.Distance(transform.position, TargetPosition))
        {
            Seeker.ReleaseClaimedPath();
            Path = null;
        }

		// A target within MaxTargetDivergence of the current one keeps the current path and
		// target. Otherwise path mode starts with Path null, which makes the next UpdatePath call
		// RecalculatePath.
		if (UseTargetPosition && 
            Vector3.Distance(position, TargetPosition) < MaxTargetDivergence)
		{
			return;
		}

        ConstantTurn = 0.0f;
        TargetDirection = new Vector3 (0.0f, 0.0f, 0.0f);

        position.y = Terrain.activeTerrain.SampleHeight(position) + 
            Terrain.activeTerrain.transform.position.y;
        TargetPosition = position;

        Seeker.ReleaseClaimedPath();
        Path = null;
        UsePath = true;
        PathIndex = 0;

        UseTargetDirection = false;
		UseTargetPosition = true;
        PathDistance = 0.0f;
	}

// Private Methods
	private void UpdateThrottle()
	{
		var vehicle = VehicleController;

		var speed = vehicle.Speed;
		var targetSpeed = GetEnhancedSpeed();

        var speedTurn = vehicle.TurnSpeed;
        var targetTurn = GetEnhancedTurn() * vehicle.MaxTurnSpeed;

		var reverse = ReverseController;
		// Read before SwitchReverse below, so this step's throttle sign uses the direction from
		// before any switch.
		var isReverse = reverse.IsReverse;

        var turnReversed = targetTurn < 0.0f;

        // Switch reverse if I'm speed is too slow or wrong direction
        if (Mathf.Abs(speed) < 2.0f && 
            Mathf.Abs(targetSpeed) < 0.5f)
        {
            reverse.SwitchInPlace(true);
        }
        else
        {
            reverse.SwitchInPlace(false);
        }
        

		if (targetSpeed < -0.01f && !reverse.IsReverse)
		{
			reverse.SwitchReverse(true);
		}
		else if (targetSpeed > 0.01f && reverse.IsReverse)
		{
			reverse.SwitchReverse(false);
		}

		// Don't accelerate against movement
		var againstMovement = Mathf.Abs(speed) > VehicleController.ReverseSpeed &&
			speed * (isReverse ? -1.0f : 1.0f) < 0.0f;

		float ret;
		if (againstMovement)
		{
			ret = 0.0f;
		}
		else
		{
			// The 1.1 factor aims above the target so throttle holds near it: target 30, speed
			// 32.5 and aggression 1 give 0.5, and speed 34 gives 0. In reverse both values are
			// negative, and the sign flip keeps throttle positive.
			ret = (targetSpeed * 1.1f - speed) * (isReverse ? -1.0f : 1.0f) * ThrottleAggression;
			ret = Mathf.Clamp(ret, 0.0f, 1.0f);

	        if (reverse.IsInPlace)
	        {
	            // In place, throttle follows the turn-rate error instead, signed by the wanted
	            // turn direction.
	            ret = (targetTurn * 1.03f - speedTurn) * (turnReversed ? -1.0f : 1.0f) * ThrottleAggression;
	            ret = Mathf.Clamp(ret, 0.0f, 1.0f);
	        }
		}

		ThrottleController.SetThrottle(ret);
	}

	private void UpdateBrake()
	{
		var vehicle = VehicleController;

		var speed = vehicle.Speed;
		var targetSpeed = GetEnhancedSpeed();

        var speedTurn = vehicle.TurnSpeed;
        var targetTurn = GetEnhancedTurn() * vehicle.MaxTurnSpeed;

		var reverse = ReverseController;
		var isReverse = reverse.IsReverse;

        var turnReversed = targetTurn < 0.0f;

        // Full brake when moving against the gear direction
		var againstMovement = Mathf.Abs(speed) > VehicleController.ReverseSpeed &&
			speed * (isReverse ? -1.0f : 1.0f) < 0.0f;

		float ret = 0.0f;
		if (againstMovement)
		{
            ret = 1.0f;
		}
		else
		{
			ret = (speed - targetSpeed * 1.1f) * (isReverse ? -1.0f : 1.0f) * BrakeAgression;
	        ret = Mathf.Clamp(ret, 0.0f, 1.0f);
		}

        // This in-place result replaces even the full brake that againstMovement set.
        if (reverse.IsInPlace)
        {
	        ret = (speedTurn - targetTurn * 1.03f) * (turnReversed ? -1.0f : 1.0f) * BrakeAgression;
	        ret = Mathf.Clamp(ret, 0.0f, 1.0f);
        }

		// Cubing softens light braking: 0.3 becomes 0.027, while 1 stays 1.
		BrakeController.SetBrake (ret * ret * ret);
	}

	private float GetEnhancedTurn()
	{
		if (!UseEnhancements)
		{
			return ConstantTurn;
		}

        var sumWeight = 0.0f;
        var sumTurn = 0.0f;

        for (var i = 0; i < SteeringEnhancements.Length; ++i)
        {
            var e = SteeringEnhancements[i];

            sumWeight += e.GetTurnCorrectionWeight();
            sumTurn += e.GetTurnCorrectionWeight() * e.GetTurnCorrection();
        }

		// With weights up to 1, the remainder goes to ConstantTurn; above 1, the corrections are
		// normalized and ConstantTurn drops out. ConstantTurn 0.5 with weight 0.3 and correction 1
		// gives 0.65. Weights 0.5 and 1 with corrections 0.2 and -0.4 give -0.3/1.5 = -0.2. With
		// no enhancements, ConstantTurn is returned.
		if (sumWeight > 1.0f)
		{
			sumTurn /= sumWeight;
			sumWeight = 1.0f;
		}

        return ConstantTurn * (1.0f - sumWeight) + sumTurn;
	}

    private float GetEnhancedSpeed()
    {
        if (!UseEnhancements)
        {
            return TargetSpeed;
        }

        var sumWeight = 0.0f;
        var sumSpeed = 0.0f;

        for (var i = 0; i < SteeringEnhancements.Length; ++i)
        {
            var e = SteeringEnhancements[i];

            sumWeight += e.GetSpeedCorrectionWeight();
            sumSpeed += e.GetSpeedCorrectionWeight() * e.GetSpeedCorrection();
        }

        if (sumWeight > 1.0f)
        {
            sumSpeed /= sumWeight;
            sumWeight = 1.0f;
        }

        // Same weighting as GetEnhancedTurn, applied to TargetSpeed.
        return TargetSpeed * (1.0f - sumWeight) + sumSpeed;
    }

	public void OnImmobilized(bool value)
	{
		if (value)
		{
			// Only the path is dropped; UsePath stays set, so path steering requests a new path
			// once DoUpdate runs again.
			Path = null;
			Seeker.ReleaseClaimedPath();
		}
	}

	public void OnDeath()
	{
		Path = null;
		Seeker.ReleaseClaimedPath();
	}

	private void UpdateConstantTurn()
	{
        var turnController = TurnController;
		var turn = GetEnhancedTurn();
		turnController.SetTurn(turn);
	}

	private void UpdateTargetDirection()
	{
		var vehicle = VehicleController;
		var direction = TargetDirection;
		direction.y = 0.0f;
		direction.Normalize();

        // Positive when the target lies to the right, where the cross product's y is positive. A
        // 25 degree error with TurnFalloff 10 clamps to 1. The result is written to ConstantTurn
        // so that UpdateConstantTurn blends it with the enhancements.
        var turn = Vector3.Angle(vehicle.Direction, direction) / TurnFalloff;
        var cross = Vector3.Cross(vehicle.Direction, direction);
        if (cross.y < 0.0f)
        {
            turn = -turn;
        }

		turn = Mathf.Max(-1.0f, Mathf.Min(1.0f, turn));
		ConstantTurn = turn;

		UpdateConstantTurn();
	}

	private void UpdateTargetPosition()
	{
		var vehicle = VehicleController;
		var position = vehicle.Position;
		position.y = Terrain.activeTerrain.SampleHeight(position) + 
			Terrain.activeTerrain.transform.position.y;

		var diff = TargetPosition - position;
		diff.y = 0.0f;
		TargetDirection = diff;
		
		// Uses the full 3D distance: 5 units away with DistanceFalloff 10 and MaxSpeed 45 gives
		// 22.5.
		var speed = Mathf.Min((TargetPosition - position).magnitude / DistanceFalloff, 1.0f);
		TargetSpeed = speed * VehicleController.MaxSpeed;

		UpdateTargetDirection();
	}

    private bool HasPath
    {
        get { return Path != null && PathIndex < Path.vectorPath.Count; }
    }

    private void RecalculatePath()
    {
        if (PathCalculating)
        {
            return;
        }

        PathCalculating = true;

        var vehicle = VehicleController;
        var position = vehicle.Position;
        position.y = Terrain.activeTerrain.SampleHeight(position) +
            Terrain.activeTerrain.transform.position.y;


        // The old path is dropped at once, so UpdatePath steers straight at the target until
        // OnPathComplete delivers the new one.
        Path = null;
        Seeker.ReleaseClaimedPath();

        // Plans from about half a second ahead along the smoothed velocity.
        var start = position + vehicle.Velocity / 2.0f;
        IntermediateTargetPosition = CalculateIntermediate(start, TargetPosition);

        var newPath = Seeker.GetNewPath(start, IntermediateTargetPosition);
        var gameSpeedManager = GameSpeedManager.Instance;
        gameSpeedManager.StartPath(Seeker, newPath, OnPathComplete);
    }

	private void UpdatePath()
	{
        var vehicle = VehicleController;
        var position = vehicle.Position;
        position.y = Terrain.activeTerrain.SampleHeight(position) +
            Terrain.activeTerrain.transform.position.y;

        var originalDist = Vector3.Distance(position, TargetPosition);

        // Within 15 units of the final target, the path is no longer followed and PathIndex is
        // parked on the last waypoint.
        if (originalDist < 15.0f)
        {
            UpdateTargetPosition();
            if (Path != null)
            {
                PathIndex = Path.vectorPath.Count - 1;
            }
            else
            {
                PathIndex = 0;
            }
            PathDistance = 0.0f;

            return;
        }

        // With no usable path, a request is made unless the vehicle is already near both goals,
        // and it steers straight at the target meanwhile.
        if (Path == null || PathIndex >= Path.vectorPath.Count ||
            PathIndex >= Path.path.Count)
        {
            if (Vector3.Distance(TargetPosition, position) > 15.0f || 
                Vector3.Distance(IntermediateTargetPosition, position) > 15.0f)
            {
                if (!PathCalculating)
                {
                    RecalculatePath();
                }
            }

            UpdateTargetPosition();

            return;
        }

        var dir = Path.vectorPath[PathIndex];

        // Replans near the intermediate goal, at the last two waypoints, or when the waypoint
        // rises steeply (more than 0.3 height per unit, e.g. 4 up over 10) within 45 of the goal.
        // RecalculatePath ignores the call while a request is pending.
        if (Vector3.Distance(IntermediateTargetPosition, position) < 15.0f ||
            PathIndex >= Path.vectorPath.Count - 2 ||
            ((dir.y - transform.position.y) / Vector3.Distance(dir, transform.position) > 0.3f && Vector3.Distance(IntermediateTargetPosition, position) < 45.0f))
        {
            RecalculatePath();
            UpdateTargetPosition();
            return;
        }

        // Invalid path, recalculate
        if (!Path.path[PathIndex].Walkable &&
            Vector3.Distance(Path.vectorPath[PathIndex], position) > 6.0f)
        {
            RecalculatePath();
            UpdateTargetPosition();
            return;
        }

        // Invalid path, reecalculate
        for (var i = Math.Max(0, PathIndex + 1);
            i < Path.path.Count && i <= PathIndex + 3; ++i)
        {
            // Checks up to three nodes ahead. An unwalkable node, or one not linked to the
            // previous node while more than 6 units away, triggers a replan; i starts at PathIndex
            // + 1, so i - 1 is valid.
            if (  (!Path.path[i].Walkable ||
                  (!Path.path[i].ContainsConnection(Path.path[i - 1]) &&
                   Vector3.Distance((Vector3)Path.path[i].position, position) > 6.0f)))
            {
                RecalculatePath();
                UpdateTargetPosition();
                return;
            }
        }

        // Check to skip path
        var curIndex = PathIndex;
        // Advances to either of the next two waypoints if it lies within min(15, max(10, 1.5 × the
        // current distance)); a current distance of 8 allows 12. PathDistance loses the skipped
        // segments, accumulated so that a two-waypoint jump subtracts both.
        var minDist = 0.0f;
        var curDist = Vector3.Distance(position, Path.vectorPath[PathIndex]);
        for (var i = curIndex + 1;
            i < Path.vectorPath.Count && i < curIndex + 3; ++i)
        {
            minDist += Vector3.Distance(Path.vectorPath[i - 1], Path.vectorPath[i]);
            if (Vector3.Distance(position, Path.vectorPath[i]) <
                Mathf.Min(15.0f, Mathf.Max(10.0f, curDist * 1.5f)))
            {
                PathIndex = i;
                PathDistance -= minDist;
                minDist = 0.0f;
            }
        }

        // Next position on the path
        var targetPos = Path.vectorPath[PathIndex];

        // Direction to it
        var newDir = targetPos - position;
        newDir.y = 0.0f;
        newDir.Normalize();
        TargetDirection = newDir;

        // Calculate speed
        var speed = Mathf.Min(Mathf.Max(PathDistance, originalDist) / DistanceFalloff, 1.0f);

        // Detect if it's a sharp turn
        float angle;
        if (PathIndex < Path.vectorPath.Count - 1)
        {
            var tdir = Path.vectorPath[PathIndex + 1] - position;
            angle = Vector3.Angle(vehicle.Direction, tdir);
            angle /= Mathf.Max(1.0f, tdir.magnitude / 7.0f);
        }
        else
        {
            angle = 0.0f;
        }


        // Speed uses the larger of path length and straight distance, so PathDistance 8 at
        // distance 30 with DistanceFalloff 10 gives full MaxSpeed.
        TargetSpeed = speed * vehicle.MaxSpeed;

        UpdateTargetDirection();
	}

	private void UpdateTurn()
	{
		if (UsePath)
		{
			UpdatePath();
		}
        else if (UseTargetPosition)
        {
            UpdateTargetPosition();
        }
        else if (UseTargetDirection)
        {
            UpdateTargetDirection();
        }
        else
        {
            UpdateConstantTurn();
        }
	}

	private void DoUpdate()
	{
		if (DeathController.IsDead || Immobilizable.IsImmobilized)
		{
			return;
		}

        // Turn runs first because it writes the TargetSpeed and ConstantTurn that throttle and
        // brake read in the same step.
        UpdateTurn();
		UpdateThrottle();
		UpdateBrake();
	}

    void FixedUpdate()
    {
		// Unlike the gear and vehicle controllers, steering runs at the physics rate whatever
		// SuperSpeed is set to.
		DoUpdate();
    }

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
