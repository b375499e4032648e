/*
 * Steers a physics-driven plane on every physics step by turning one chosen goal into pitch, roll,
 * yaw, throttle and brake commands on sibling controllers. The public Set methods choose the goal
 * by flipping Use flags, and DoUpdate reads those flags in a fixed priority. Waypoints feed a
 * target position, which becomes a horizontal heading plus an elevation angle or altitude. Heading
 * becomes a turn amount, which becomes bank or yaw, and elevation becomes a target angle of
 * attack, which becomes pitch input. Weighted IPlaneSteeringEnhancement corrections are blended
 * into elevation, turn and speed while UseEnhancements is set.
 */
using System;
using UnityEngine;
using DG.Tweening;


public class PlaneSteeringController : MonoBehaviour, IPlaneSteeringController
{

//+ Interesting fields

public bool UseConstantPitch
{
	// True only while no other mode that drives pitch is active, which matches the fallback pitch
	// branch in DoUpdate.
	get
	{
		return
			!UseConstantTurn
			&& !UseTargetAltitude
			&& !UseTargetDirection
			&& !UseTargetElevation
			&& !UseTargetElevationAngle
			&& !UseTargetPosition
			;
	}
}

/// <summary>
/// Each mode value has a public backing field, which Unity serializes and other code can write
/// directly, next to a property whose setter is private to this class.
/// </summary>
public float _ConstantPitch;
public float ConstantPitch
{
	get{return _ConstantPitch;}
	private set{_ConstantPitch = value;}
}



public bool UseConstantYaw
{
	get
	{
		return
			!UseConstantTurn
			&& !UseTargetDirection
			&& !UseTargetPosition
			;
	}
}

public float _ConstantYaw;
public float ConstantYaw
{
	get{return _ConstantYaw;}
	private set{_ConstantYaw = value;}
}



/// <summary>
/// Roll is left to ConstantRoll only when no turn, heading, position or roll-angle mode owns it;
/// elevation and altitude modes never touch roll.
/// </summary>
public bool UseConstantRoll
{
	get
	{
		return
			!UseConstantTurn
			&& !UseTargetDirection
			&& !UseTargetPosition
			&& !UseTargetRollAngle
			;
	}
}

public float _ConstantRoll;
public float ConstantRoll
{
	get{return _ConstantRoll;}
	private set{_ConstantRoll = value;}
}



/// <summary>
/// Written by UpdateTargetElevationAngle and read by UpdateTargetAngleOfAttack, in the same units
/// as AeroController.AngleOfAttack.
/// </summary>
public float TargetAngleOfAttack;



public bool _UseTargetElevation;
public bool UseTargetElevation
{
	get{return _UseTargetElevation;}
	private set{_UseTargetElevation = value;}
}

public float _TargetElevation;
public float TargetElevation
{
	get{return _TargetElevation;}
	private set{_TargetElevation = value;}
}



public bool _UseTargetElevationAngle;
public bool UseTargetElevationAngle
{
	get{return _UseTargetElevationAngle;}
	private set{_UseTargetElevationAngle = value;}
}

public float _TargetElevationAngle;
public float TargetElevationAngle
{
	get{return _TargetElevationAngle;}
	private set{_TargetElevationAngle = value;}
}



public bool _UseTargetAltitude;
public bool UseTargetAltitude
{
	get{return _UseTargetAltitude;}
	private set{_UseTargetAltitude = value;}
}

public bool _TargetAbsoluteAltitude;
public bool TargetAbsoluteAltitude
{
	get{return _TargetAbsoluteAltitude;}
	private set{_TargetAbsoluteAltitude = value;}
}

public float _TargetAltitude;
public float TargetAltitude
{
	get{return _TargetAltitude;}
	private set{_TargetAltitude = value;}
}



public bool _UseTargetSpeed;
public bool UseTargetSpeed
{
	get{return _UseTargetSpeed;}
	private set{_UseTargetSpeed = value;}
}

public float _TargetSpeed = 120;
public float TargetSpeed
{
	get{return _TargetSpeed;}
	private set{_TargetSpeed = value;}
}



public bool _UseWayPoints;
public bool UseWayPoints
{
	get{return _UseWayPoints;}
	private set{_UseWayPoints = value;}
}

/// <summary>
/// Holds the Time.time of the most recent waypoint advance, and stays -1 until the first one.
/// </summary>
public float LastWayPointIndexChange=-1;

public WayPoint[] WayPoints;

public int _WayPointIndex;
/// <summary>
/// Reads as 0 whenever waypoint mode is off, while the setter always writes the stored index.
/// </summary>
public int WayPointIndex
{
	get{return UseWayPoints ? _WayPointIndex : 0;}
	set{_WayPointIndex = value;}
}

/// <summary>
/// Angle-of-attack error that produces full pitch input; smaller values make pitch react harder.
/// </summary>
public float TargetAngleFalloff=1;

/// <summary>
/// In safe mode, AoA targets stay within the safe angles, UpdateTargetElevation adds stall guards,
/// bank is reduced while climbing or diving, and turning moves to yaw near the ground.
/// </summary>
public bool SafeMode=true;

void UpdateConstantPitch()
{
	PlanePitchController.SetPitch(ConstantPitch);
}

void UpdateTargetAngleOfAttack()
{
	float a = AeroController.AngleOfAttack;
	// Proportional control: with target 5, current 2 and falloff 1 the raw pitch is 3, which is
	// clamped to full input 1.
	ConstantPitch = (TargetAngleOfAttack-a)/TargetAngleFalloff;
	ConstantPitch = Mathf.Clamp(ConstantPitch,-1,1);
	UpdateConstantPitch();
}

/// <summary>
/// Degree limits on the flight-path elevation. They are used for clamping and as the full-scale
/// ends of the pitch mapping, so Min must stay below Max.
/// </summary>
public float MaxElevationAngle = 35;
public float MinElevationAngle = -35;

public float AltitudeFalloff = 30;

/// <summary>
/// Horizontal run used by UpdateTargetAltitude; larger values give shallower climbs for the same
/// height error.
/// </summary>
public float AltitudeElevationAdvance = 50;

/// <summary>
/// Signed angle in degrees between the velocity and its horizontal projection, positive while
/// climbing.
/// </summary>
public float ElevationAngle
{
	get
	{
		Vector3 pitchAxis = Rigidbody.velocity;
		pitchAxis.y=0;
		pitchAxis.Normalize();
		float angle = Vector3.Angle(Rigidbody.velocity,pitchAxis);
		if(Rigidbody.velocity.y<0) angle*=-1;
		return angle;
	}
}

float GetEnhancedElevationAngle()
{
	if(!UseEnhancements) return TargetElevationAngle;
	
	float sum=0;
	float correction=0;
	
	// Each enhancement adds its weight and weight times correction; the correction is scaled to
	// degrees through MaxElevationAngle or MinElevationAngle depending on its sign.
	foreach(IPlaneSteeringEnhancement enhancement in SteeringEnhancements)
	{
		sum+=enhancement.GetElevationCorrectionWeight();
		correction+=enhancement.GetElevationCorrectionWeight()*enhancement.GetElevationCorrection();
	}
	
	// When the total weight passes 1, the correction is normalized so that enhancements fully
	// replace the target; below 1, the remaining share stays with TargetElevationAngle.
	if(sum>1)
	{
		correction/=sum;
		sum=1;
	}
	
	float correctionAngle = 0;
	if(correction>0)
		correctionAngle = correction*MaxElevationAngle;
	else
		correctionAngle = Mathf.Abs(correction)*MinElevationAngle;
		
	// Example: one enhancement with weight 0.25 and correction 0.5, target 10 and max 35 gives
	// correction 0.125, which is 4.375 degrees, and a result of 10*0.75 + 4.375*0.25 ≈ 8.6.
	return TargetElevationAngle*(1-sum) + correctionAngle*sum;
}

void UpdateTargetElevationAngle()
{
	IAeroController a =AeroController;
	float elevationAngle = ElevationAngle;
	
	float enhancedAngle = GetEnhancedElevationAngle();

	enhancedAngle = Mathf.Clamp(enhancedAngle,MinElevationAngle,MaxElevationAngle);
	
	// The climb gap is measured against the room left up to MaxElevationAngle. At elevation 5 and
	// target 20 with max 35 the fraction is 15/30 = 0.5, so the AoA target lands halfway between
	// NeutralAngle and the safe maximum, or the stall maximum outside safe mode.
	if(enhancedAngle>elevationAngle)
	{
		float pitchUpForceFrac  = (enhancedAngle-elevationAngle)/(MaxElevationAngle-elevationAngle);
		pitchUpForceFrac = Mathf.Clamp(pitchUpForceFrac,0,1);
		TargetAngleOfAttack = Mathf.Lerp(a.NeutralAngle,SafeMode ? a.MaxSafeAngle : a.MaxStallAngle,pitchUpForceFrac);
		UpdateTargetAngleOfAttack();
	}
	else
	{
		// Mirrors the climb case toward MinElevationAngle; outside safe mode the lower end is
		// twice MinSafeAngle.
		float pitchDownForceFrac  = (enhancedAngle-elevationAngle)/(MinElevationAngle-elevationAngle);
		pitchDownForceFrac = Mathf.Clamp(pitchDownForceFrac,0,1);
		TargetAngleOfAttack = Mathf.Lerp(a.NeutralAngle,SafeMode ? a.MinSafeAngle : a.MinSafeAngle*2,pitchDownForceFrac);
		UpdateTargetAngleOfAttack();
	}	
}

void UpdateTargetElevation()
{
	float a = AeroController.AngleOfAttack;

	// Stall guard: once AoA passes the lower of 80% of the max stall angle and the max safe angle,
	// full nose-down input is forced whatever the elevation goal is. The next branch does the same
	// for negative AoA with full nose-up.
	if(SafeMode && a>Mathf.Min((0.8f)*AeroController.MaxStallAngle,AeroController.MaxSafeAngle))
	{
		ConstantPitch = -1;
		UpdateConstantPitch();
	}
	else if(SafeMode && a<Mathf.Max((0.8f)*AeroController.MinStallAngle,AeroController.MinSafeAngle))
	{
		ConstantPitch = +1;
		UpdateConstantPitch();
	}
	else if(TargetElevation>0)
	{
		// TargetElevation is a fraction, so 0.5 with max 35 gives 17.5 degrees; values beyond ±1
		// saturate because Lerp clamps its parameter.
		TargetElevationAngle = Mathf.Lerp(0,MaxElevationAngle,TargetElevation);
		UpdateTargetElevationAngle();
	}
	else
	{
		TargetElevationAngle = Mathf.Lerp(0,MinElevationAngle,-TargetElevation);
		UpdateTargetElevationAngle();
	}
}

void UpdateTargetAltitude()
{
	float Altitude = PlaneController.Altitude;
	// The height error is treated as rise over a fixed horizontal run, so the vector never has
	// zero length while AltitudeElevationAdvance is nonzero.
	Vector3 d = new Vector3(AltitudeElevationAdvance,0,0);
	// An absolute target is compared with world y, otherwise with PlaneController.Altitude.
	if(TargetAbsoluteAltitude)
		d.y = TargetAltitude - transform.position.y;
	else
		d.y = TargetAltitude - Altitude;

	// Example: run 50 and height error 50 give asin(50/70.7) = 45 degrees, which
	// UpdateTargetElevationAngle then clamps to MaxElevationAngle.
	TargetElevationAngle = Mathf.Asin((d.y)/d.magnitude)*180/Mathf.PI;
	UpdateTargetElevationAngle();
}



public bool _UseTargetRollAngle;
public bool UseTargetRollAngle
{
	get{return _UseTargetRollAngle;}
	private set{_UseTargetRollAngle = value;}
}

public float _TargetRollAngle;
public float TargetRollAngle
{
	get{return _TargetRollAngle;}
	private set{_TargetRollAngle = value;}
}



public bool _UseConstantTurn;
public bool UseConstantTurn
{
	get{return _UseConstantTurn;}
	private set{_UseConstantTurn = value;}
}

public float _ConstantTurn;
public float ConstantTurn
{
	get{return _ConstantTurn;}
	private set{_ConstantTurn = value;}
}

/// <summary>
/// Bank error in degrees per unit of roll input.
/// </summary>
public float RollFalloff = 3;

/// <summary>
/// MaxTurnRoll is the bank at full turn; TurnSpeed and CruiseSpeed are blended by bank for
/// pass-through targets.
/// </summary>
public float MaxTurnRoll = 45;
public float TurnSpeed = 125;
public float CruiseSpeed = 150;
public float DescendSpeed = 100;
public bool UseEnhancements=true;


/// <summary>
/// Heading error in degrees that gives full turn: 2.5 degrees off gives 0.5, and 30 degrees off
/// saturates at 1.
/// </summary>
public float TurnFalloff = 5;

/// <summary>
/// Signed tilt of the right wing above the horizontal in degrees, positive when the right side is
/// raised.
/// </summary>
public float RollAngle
{
	get
	{
		Vector3 yawAxis = transform.right;
		yawAxis.y=0;
		yawAxis.Normalize();

		float angle = Vector3.Angle(transform.right,yawAxis);

		if(transform.right.y<0) angle*=-1;
		return angle;
	}
}

void UpdateTargetRollAngle()
{
	// In safe mode the plane banks less while climbing or diving. The factor is 1 up to 5 degrees
	// of elevation and falls linearly to 0.3 at 10 degrees, so 7.5 gives 0.65.
	float angleAtCurrentElevation = Mathf.Clamp((10-Mathf.Abs(ElevationAngle))/5,0,1);
	angleAtCurrentElevation=0.3f+0.7f*angleAtCurrentElevation;
	if(!SafeMode) angleAtCurrentElevation=1;
	
	// Example: target 45, factor 1, current bank 15 and falloff 3 give (45-15)/3 = 10, which is
	// clamped to full roll 1.
	float rollForce = (TargetRollAngle*angleAtCurrentElevation-RollAngle)/RollFalloff;
	rollForce = Mathf.Clamp(rollForce,-1,1);
	ConstantRoll = rollForce;
	UpdateConstantRoll();
}

/// <summary>
/// Throttle and brake per unit of speed error; with 0.2, a 5-unit error already saturates.
/// </summary>
public float ThrottleAggression=.2f,BrakeAgression = 0.2f;

/// <summary>
/// Uses the same weighted blend as GetEnhancedElevationAngle without angle scaling; the result can
/// exceed ±1 until UpdateConstantTurn clamps it.
/// </summary>
float GetEnhancedTurn()
{
	if(!UseEnhancements) return ConstantTurn;
	
	float sum=0;
	float correction=0;
	
	foreach(IPlaneSteeringEnhancement enhancement in SteeringEnhancements)
	{
		sum+=enhancement.GetTurnCorrectionWeight();
		correction+=enhancement.GetTurnCorrectionWeight()*enhancement.GetTurnCorrection();
	}
	
	if(sum>1)
	{
		correction/=sum;
		sum=1;
	}
	
	return (ConstantTurn)*(1-sum) + correction*sum;
}

/// <summary>
/// Uses the same weighted blend, with corrections in speed units.
/// </summary>
float GetEnhancedSpeed()
{
	if(!UseEnhancements) return TargetSpeed;
	
	float sum=0;
	float correction=0;
	
	foreach(IPlaneSteeringEnhancement enhancement in SteeringEnhancements)
	{
		sum+=enhancement.GetSpeedCorrectionWeight();
		correction+=enhancement.GetSpeedCorrectionWeight()*enhancement.GetSpeedCorrection();
	}
	
	if(sum>1)
	{
		correction/=sum;
		sum=1;
	}
	
	return (TargetSpeed)*(1-sum) + correction*sum;
}

/// <summary>
/// Uses the same weighted blend, applied to the TargetElevation fraction.
/// </summary>
float GetEnhancedElevation()
{
	if(!UseEnhancements) return TargetElevation;
	
	float sum=0;
	float correction=0;
	
	foreach(IPlaneSteeringEnhancement enhancement in SteeringEnhancements)
	{
		sum+=enhancement.GetElevationCorrectionWeight();
		correction+=enhancement.GetElevationCorrectionWeight()*enhancement.GetElevationCorrection();
	}
	
	if(sum>1)
	{
		correction/=sum;
		sum=1;
	}
	
	return (TargetElevation)*(1-sum) + correction*sum;
}

/// <summary>
/// CircleTurnAngle sets both how far aim points are swung around the vertical and the arc step when
/// planning turns; MinTurnRadius sizes all turn geometry.
/// </summary>
public float CircleTurnAngle=60;
public float MinTurnRadius=60,LandSpeed=30;

void UpdateConstantTurn()
{
	float Altitude = PlaneController.Altitude;
	// Near the ground, turning moves from bank to yaw. At altitude 15 or more AngleFalloff is 0
	// and the turn is all roll, at 10 or less it is all yaw, and 12.5 splits it evenly.
	float AngleFalloff = Mathf.Clamp((15-Altitude)/5,0,1);
	if(!SafeMode) AngleFalloff=0;
	
	// Slow flight amplifies the turn command: at half of BaseSpeed the factor is 0.5 and the turn
	// is multiplied by 4, and the 0.2 floor caps the gain at 25.
	float minSpeedTurnK = (PlaneController.Speed)/(PlaneController.BaseSpeed);
	minSpeedTurnK = Mathf.Clamp(minSpeedTurnK,0.2f,1);
	
	
	float targetTurnForce = GetEnhancedTurn();
	targetTurnForce /= minSpeedTurnK*minSpeedTurnK;
	targetTurnForce = Mathf.Clamp(targetTurnForce,-1,1);
	
	TargetRollAngle = MaxTurnRoll*targetTurnForce*(1-AngleFalloff);
	ConstantYaw = targetTurnForce*AngleFalloff;

	UpdateTargetRollAngle();
	UpdateConstantYaw();
}

void UpdateTargetSpeed()
{
	float speed = PlaneController.Speed;
	
	float targetSpeed = GetEnhancedSpeed();
	// Throttle opens only when slower than the target and braking applies only when faster, each
	// clamped to 0..1. At speed 100 against 120, throttle is 1 and brake is 0.
	float throttle = (targetSpeed-speed)*ThrottleAggression;
	throttle = Mathf.Max(0,Mathf.Min(1,throttle));
	
	EngineController.SetThrottle(throttle);

	float brake = 0;

	brake = (speed-targetSpeed)*BrakeAgression;
	brake = Mathf.Max(0,Mathf.Min(1,brake));

	// The air brake gets the cube of the brake amount while the ground brake gets it linearly, so
	// 0.5 sends 0.125 and 0.5.
	BrakeController.SetBrake(brake*brake*brake);
	GroundBrakeController.SetBrake(brake);
}

void UpdateConstantRoll()
{
	PlaneRollController.SetRoll(ConstantRoll);
}

void UpdateConstantYaw()
{
	PlaneYawController.SetYaw(ConstantYaw);
}

/// <summary>
/// Travel direction at a waypoint: toward the next one at the start, from the previous one at the
/// end, and the halfway spherical blend of both legs in between. A single waypoint yields the zero
/// vector, which UpdateTargetPosition treats as having no arrival direction.
/// </summary>
Vector3 GetWayPointDirection(int index)
{
	Vector3 direction;

	WayPoint ourWayPoint = WayPoints[index];

	if(WayPoints.Length==1)
	{
		direction = new Vector3(0,0,0);
	}
	else if(_WayPointIndex == 0)
	{
		WayPoint nextWayPoint = WayPoints[1];
		direction = nextWayPoint.Position - ourWayPoint.Position;
		direction.Normalize();
	}
	else if(_WayPointIndex == WayPoints.Length-1)
	{
		WayPoint prevWayPoint = WayPoints[_WayPointIndex-1];
		direction = ourWayPoint.Position - prevWayPoint.Position;
		direction.Normalize();
	}
	else
	{
		WayPoint nextWayPoint = WayPoints[_WayPointIndex+1];
		WayPoint prevWayPoint = WayPoints[_WayPointIndex-1];
		direction = Vector3.Slerp(
			(ourWayPoint.Position-prevWayPoint.Position).normalized,
			(nextWayPoint.Position-ourWayPoint.Position).normalized,
			0.5f);
		direction.Normalize();
	}

	return direction;
}

void UpdateWayPoints()
{
	Vector3 v = Rigidbody.velocity.normalized;
	
	// A waypoint counts as reached when the plane is inside its Radius and flying within 30
	// degrees of its direction, and several can be passed in one step. After the last one the loop
	// ends without writing, so the previous target stays in force.
	while(_WayPointIndex<WayPoints.Length)
	{
		WayPoint ourWayPoint = WayPoints[_WayPointIndex];

		Vector3 direction = GetWayPointDirection(_WayPointIndex);
		float distance = Vector3.Distance(ourWayPoint.Position,transform.position);
		float angle = Vector3.Angle(direction,v);

		if(distance>ourWayPoint.Radius || angle>30)
		{
			TargetPositionDirection = direction;
			TargetPosition = ourWayPoint.Position;
			TargetPositionPassThrough = ourWayPoint.IsPassThrough;
			TargetPositionAbsoluteAltitude = ourWayPoint.AbsoluteAltitude;
			break;
		}
		else
		{
			++_WayPointIndex;
			LastWayPointIndexChange = Time.time;
		}
	}

	UpdateTargetPosition();
}

/// <summary>
/// Picks an intermediate aim point from the target and its optional arrival direction, then steers
/// toward it horizontally and sets the height and speed goals.
/// </summary>
void UpdateTargetPosition()
{
	float distance = Vector3.Distance(transform.position,TargetPosition);
	Vector3 targetDirection = TargetPosition-transform.position;
	
	Vector3 targetDirectionXZ = targetDirection;
	targetDirectionXZ.y=0;
	
	targetDirection.Normalize();
	targetDirectionXZ.Normalize();
	
	Vector3 v = Rigidbody.velocity.normalized;
	
	// ea is the target's elevation seen from the plane, made negative when the target is below,
	// because the second cross product's y has the sign of the target direction's vertical part.
	float ea = Vector3.Angle(targetDirection,targetDirectionXZ);
	Vector3 yn = Vector3.Cross(targetDirection,targetDirectionXZ);
	if(Vector3.Cross(targetDirection,yn).y<0) ea*=-1;

	Vector3 horizontalForward = targetDirection;
	horizontalForward.y=0;
	horizontalForward.Normalize();
	Vector3 horizontalVelocity = v;
	horizontalVelocity.y=0;
	horizontalVelocity.Normalize();
	
	// Signed horizontal angle between the bearing to the target and the current velocity.
	float turnAngle = Vector3.Angle(horizontalForward,horizontalVelocity);
	if(Vector3.Cross(horizontalForward,horizontalVelocity).y<0) turnAngle*=-1;

	Vector3 targetPositionDirection = TargetPositionDirection;
	targetPositionDirection.y=0;
	targetPositionDirection.Normalize();

	float turnAngle2 = Vector3.Angle(horizontalForward,targetPositionDirection);
	if(Vector3.Cross(horizontalForward,targetPositionDirection).y<0) turnAngle2*=-1;

	Vector3 intermediate;

	// A nonzero arrival direction means the target must be reached on a set heading, which needs
	// turn planning.
	if(TargetPositionDirection.magnitude>=0.001f)
	{
		// For a target too steep above, aim at a point swung CircleTurnAngle around the vertical
		// at the same range. The point is raised by sin(0.8*MaxElevationAngle) times the range, at
		// least twice MinTurnRadius, and capped at the target's height, so the plane spirals up.
		if(ea>MaxElevationAngle)
		{
			intermediate = transform.position + Quaternion.Euler(0,CircleTurnAngle,0)*targetDirectionXZ*distance + new Vector3(
				0,
				Mathf.Sin(MaxElevationAngle/180*Mathf.PI*0.8f)*Mathf.Max(distance,MinTurnRadius*2),
				0);
			intermediate.y = Mathf.Min(intermediate.y,TargetPosition.y);
		}
		else if(ea<MinElevationAngle && TargetPosition.y>10)
		{
			intermediate = transform.position + Quaternion.Euler(0,CircleTurnAngle,0)*targetDirectionXZ*distance + new Vector3(
				0,
				Mathf.Sin(MinElevationAngle/180*Mathf.PI*0.8f)*Mathf.Max(distance,MinTurnRadius*2),
				0);
			intermediate.y = Mathf.Max(intermediate.y,TargetPosition.y);
		}
		else
		{

			
			// Turn planning runs when the target is closer than the arc needs, or when the heading
			// is more than 30 degrees off the arrival direction. With MinTurnRadius 60 and 90
			// degrees off, any distance under 48 qualifies.
			if(distance<(MinTurnRadius*2*Mathf.Abs(turnAngle))*0.8f/180 ||(Vector3.Angle(horizontalVelocity,targetPositionDirection)>30))
			{
				
				Vector3 center;
				Vector3 position = transform.position;
				position.y=0;
				Vector3 TargetPositionCentered = TargetPosition;
				TargetPositionCentered.y=0;
				
				// Planning happens in the XZ plane. center is where the current track meets the
				// line running back from the target along the arrival direction; parallel lines
				// fall back to a point far ahead.
				bool lli =
					Math3d.LineLineIntersection(out center,
					position,horizontalVelocity,
					TargetPositionCentered,-targetPositionDirection);

				if(!lli)
				{
					center = position + horizontalVelocity*9000.0001f;
				}

				// theta is the angle at that corner; horizontalDirection is its bisector, found by
				// rotating the velocity halfway toward the reversed arrival direction.
				float theta = Vector3.Angle(horizontalVelocity,-targetPositionDirection);

				float thetaRad = theta*Mathf.PI/180;

				Vector3 horizontalDirection = Vector3.RotateTowards(horizontalVelocity,-targetPositionDirection,thetaRad/2,0);
				Vector3 d1;
				// d1 is where the perpendicular to the track at the plane meets the bisector, so
				// rho is the radius of the circle tangent to the track at the plane; rho2 does the
				// same at the target.
				Math3d.LineLineIntersection(out d1,
					position,
					
					Quaternion.Euler(0,90,0)*horizontalVelocity,
					center,
					
					horizontalDirection
					
					);
					
				float rho = Vector3.Distance(d1,position);

				Vector3 d3;
				Math3d.LineLineIntersection(out d3,
					TargetPositionCentered,
					
					Quaternion.Euler(0,90,0)*targetPositionDirection,
					center,
					
					horizontalDirection
					
					);

				float rho2 = Vector3.Distance(d3,TargetPositionCentered);

				float radius;

				// The dot-product signs tell whether the plane and target lie before or past the
				// corner. In this first case the smaller radius is kept and the bisector flipped,
				// unless it is under 70% of MinTurnRadius on a turn of 90 degrees or more, where
				// MinTurnRadius is used.
				if(Vector3.Dot(horizontalVelocity,position-center)<0 && Vector3.Dot(-targetPositionDirection,TargetPositionCentered-center)<0)
				{
					radius = Mathf.Min(rho2,rho);
					if(radius>=MinTurnRadius*0.7f || Vector3.Angle(horizontalVelocity,targetPositionDirection)<90)
					{
						horizontalDirection*=-1;
					}
					else
					{
						radius = MinTurnRadius;
					}
				}
				else if(Vector3.Dot(horizontalVelocity,position-center)<0 && Vector3.Dot(-targetPositionDirection,TargetPositionCentered-center)>0)
				{
					radius = Mathf.Max(MinTurnRadius,rho2);
				}
				else if(Vector3.Dot(horizontalVelocity,position-center)>0 && Vector3.Dot(-targetPositionDirection,TargetPositionCentered-center)<0)
				{
					radius = Mathf.Max(MinTurnRadius,rho);
				}
				else
				{
					radius = Mathf.Max(MinTurnRadius,rho2,rho);
				}
				
				// A circle of that radius tangent to both lines has its center on the bisector at
				// radius/sin(theta/2) from the corner; intermediate3 is the center's foot on the
				// plane's track, the entry point.
				Vector3 intermediate2 = center + horizontalDirection*(radius/Mathf.Sin(thetaRad/2));
				
				Vector3 intermediate3 = position + horizontalVelocity*Vector3.Dot(horizontalVelocity,intermediate2-position);

				float dist = Vector3.Distance(position,intermediate3);
				// When the entry point is more than 100 units away, fly straight along the track
				// toward it at the target's height.
				if(dist>100)
				{
					
					intermediate = intermediate3;
					intermediate.y = TargetPosition.y;
				}
				else
				{
				
					// Otherwise aim a little way around the circle: the center-to-entry vector is
					// rotated by min(CircleTurnAngle, remaining turn) times MinTurnRadius/radius
					// degrees, toward the side the center lies on, plus a lead along the arrival
					// direction.
					float turnAngle3 = Vector3.Angle(horizontalVelocity,targetPositionDirection);
						//Clockwise
						if(Vector3.Cross(horizontalVelocity,intermediate2-position).y>0)
						{
							intermediate = intermediate2 + TargetPositionDirection*Mathf.Max(0,CircleTurnAngle-turnAngle3)/180*MinTurnRadius
							+ Quaternion.Euler(0,Mathf.Min(CircleTurnAngle,turnAngle3)*MinTurnRadius/radius,0)*(intermediate3-intermediate2);
							intermediate.y = TargetPosition.y;
						}
						//Counter-clockwise
						else
						{
							intermediate = intermediate2 + TargetPositionDirection*Mathf.Max(0,CircleTurnAngle-turnAngle3)/180*MinTurnRadius
							+ Quaternion.Euler(0,-Mathf.Min(CircleTurnAngle,turnAngle3)*MinTurnRadius/radius,0)*(intermediate3-intermediate2);
							intermediate.y = TargetPosition.y;
						}
				}
				
				// If the planned circle reaches more than 4 MinTurnRadius from the target, the
				// plan is dropped: aim at the target if it lies ahead along the arrival direction,
				// otherwise at a point 2 MinTurnRadius to its side.
				if(Vector3.Distance(TargetPositionCentered,intermediate2)+radius>MinTurnRadius*4)
				{
					if(Vector3.Dot(targetPositionDirection,TargetPositionCentered-position)>0)
					{
						intermediate=TargetPosition;
					}
					else
					{
						intermediate=TargetPosition - Quaternion.Euler(0,90,0)*targetPositionDirection*MinTurnRadius*2;
					}
					
				}
			}
			else
			{
				intermediate = TargetPosition;
			}
		}
	}
	else
	{
		// Without an arrival direction the steep cases swing the aim point by a fixed 120 degrees
		// instead.
		if(ea>MaxElevationAngle)
		{
			intermediate = transform.position + Quaternion.Euler(0,120,0)*targetDirectionXZ*distance + new Vector3(
				0,
				Mathf.Sin(MaxElevationAngle/180*Mathf.PI*0.8f)*Mathf.Max(distance,MinTurnRadius*2),
				0);
			intermediate.y = Mathf.Min(intermediate.y,TargetPosition.y);
		}
		else if(ea<MinElevationAngle && TargetPosition.y>10)
		{
			// MinElevationAngle is negative, so this offset is downward. The Max below then keeps
			// the aim point at or above the target's height.
			intermediate = transform.position + Quaternion.Euler(0,120,0)*targetDirectionXZ*distance + new Vector3(
				0,
				Mathf.Sin(MinElevationAngle/180*Mathf.PI*0.8f)*Mathf.Max(distance,MinTurnRadius*2),
				0);
			intermediate.y = Mathf.Max(intermediate.y,TargetPosition.y);
		}
		else
		{
			// Too close to turn onto the target: fly straight ahead for 2 MinTurnRadius at the
			// current height to open up distance first.
			if(distance<(MinTurnRadius*2*Mathf.Abs(turnAngle))*0.8f/180)
			{
				intermediate = transform.position + v*MinTurnRadius*2;
				intermediate.y=transform.position.y;
			}
			else
			{
				intermediate = TargetPosition;
			}
		}
	}
	
	// A non-pass-through target reached near the ground, below altitude 2 and within 30, ends with
	// a zero speed target, no turn and half nose-up pitch.
	if(!TargetPositionPassThrough && PlaneController.Altitude < 2 && distance<30)
	{
		TargetSpeed = 0;
		UpdateTargetSpeed();
		
		ConstantTurn = 0;
		UpdateConstantTurn();

		ConstantPitch = 0.5f;
		UpdateConstantPitch();
	}
	else
	{
		// The heading uses only the horizontal offset to the aim point; height is handled
		// separately below.
		Vector3 dd = intermediate-transform.position;
		dd.y=0;
		
		TargetDirection = dd;
		UpdateTargetDirectionXZ();
		
		if(!TargetPositionPassThrough)
		{
			// Landing approach: descend along the line to the target plus 2 degrees, capped at 0
			// so the approach never climbs.
			float ea2 = Mathf.Asin((TargetPosition.y-transform.position.y)/(Vector3.Distance(TargetPosition,transform.position)))/Mathf.PI*180;
			TargetElevationAngle = Mathf.Min(0,ea2+2);
			UpdateTargetElevationAngle();

			// dst grows as the flight path gets steeper than the glide angle. With target -5 and
			// current -7.5, dst is 0.5 and speed is 0.5*90 + 0.5*30 = 60 with defaults; below
			// altitude 3 it is LandSpeed.
			float dst = (TargetElevationAngle-ElevationAngle)/5;
			dst = Mathf.Clamp(dst,0,1);

			if(PlaneController.Altitude<3)
			{
				dst=0;
			}

			TargetSpeed = dst*CruiseSpeed*0.6f + (1-dst)*LandSpeed;
			UpdateTargetSpeed();
		}
		else
		{
			// The speed slides from CruiseSpeed to TurnSpeed as bank nears MaxTurnRoll. The height
			// goal is the aim point's y, read as absolute or relative according to the target's
			// flag.
			float rollPortion = Mathf.Clamp(Mathf.Abs(RollAngle/MaxTurnRoll),0,1);
			TargetSpeed = (rollPortion)*TurnSpeed + (1-rollPortion)*CruiseSpeed;
			UpdateTargetSpeed();
			
			
			TargetAltitude = intermediate.y;
			TargetAbsoluteAltitude = TargetPositionAbsoluteAltitude;
			UpdateTargetAltitude();
		}
	}
}
	
/// <summary>
/// Sets the turn from the horizontal part first, then the elevation angle of the full vector, using
/// the same sign test as UpdateTargetPosition.
/// </summary>
void UpdateTargetDirection()
{
	Vector3 position = TargetDirection;
	Vector3 positionXZ = TargetDirection;
	positionXZ.y=0;

	position.Normalize();
	positionXZ.Normalize();

	UpdateTargetDirectionXZ();

	float ea = Vector3.Angle(position,positionXZ);

	Vector3 yn = Vector3.Cross(position,positionXZ);
	if(Vector3.Cross(position,yn).y<0) ea*=-1;

	TargetElevationAngle = ea;
	UpdateTargetElevationAngle();
}

void UpdateTargetDirectionXZ()
{
	Vector3 position = TargetDirection;

	position.y=0;
	position.Normalize();

	
	
	Vector3 vel = Rigidbody.velocity;
	vel.y=0;
	vel.Normalize();
	
	float angle = Vector3.Angle(position,vel);

	if(Vector3.Cross(position,vel).y<0) angle*=-1;
	
	ConstantTurn = angle/TurnFalloff;
	ConstantTurn = Mathf.Clamp(ConstantTurn,-1,1);

	UpdateConstantTurn();
}


/// <summary>
/// Exactly one pitch source runs, the first matching flag. Waypoints come before target position
/// because SetWayPoints also sets UseTargetPosition. The position chain already commands roll
/// through the turn, and the roll block here then resends the ConstantRoll it just computed.
/// </summary>
void DoUpdate()
{

	if(UseWayPoints)
	{
		UpdateWayPoints();
	}
	else if(UseTargetPosition)
	{
		UpdateTargetPosition();
	}
	else if(UseTargetDirection)
	{
		UpdateTargetDirection();
	}
	else if(UseTargetElevation)
	{
		UpdateTargetElevation();
	}
	else if(UseTargetElevationAngle)
	{
		UpdateTargetElevationAngle();
	}
	else if(UseTargetAltitude)
	{
		UpdateTargetAltitude();
	}
	else
	{
		UpdateConstantPitch();
	}

	if(UseTargetRollAngle)
	{
		UpdateTargetRollAngle();
	}
	else if(UseConstantTurn)
	{
		UpdateConstantTurn();
	}
	else
	{
		UpdateConstantRoll();
	}

	if(UseTargetSpeed)
	{
		UpdateTargetSpeed();
	}

}

/// <summary>
/// Runs on the physics step, so every command follows the Rigidbody's current velocity.
/// </summary>
void FixedUpdate()
{
	DoUpdate();
}

// Target position

public bool _UseTargetPosition;
public bool UseTargetPosition
{
	get{return _UseTargetPosition;}
	private set{_UseTargetPosition = value;}
}

public Vector3 _TargetPosition;
public Vector3 TargetPosition
{
	get{return _TargetPosition;}
	private set{_TargetPosition = value;}
}


public Vector3 _TargetPositionDirection;
public Vector3 TargetPositionDirection
{
	get{return _TargetPositionDirection;}
	private set{_TargetPositionDirection = value;}
}

public bool _TargetPositionAbsoluteAltitude;
public bool TargetPositionAbsoluteAltitude
{
	get{return _TargetPositionAbsoluteAltitude;}
	private set{_TargetPositionAbsoluteAltitude = value;}
}


public bool _TargetPositionPassThrough;
public bool TargetPositionPassThrough
{
	get{return _TargetPositionPassThrough;}
	private set{_TargetPositionPassThrough = value;}
}

// Target direction

public bool _UseTargetDirection;
public bool UseTargetDirection
{
	get{return _UseTargetDirection;}
	private set{_UseTargetDirection = value;}
}

public Vector3 _TargetDirection;
public Vector3 TargetDirection
{
	get{return _TargetDirection;}
	private set{_TargetDirection = value;}
}

// Interface methods

public void SetTargetPosition(Vector3 position, bool passThrough=true, Vector3 direction = default(Vector3), bool absoluteAltitude=false)
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	
	UseWayPoints = false;
	WayPoints = null;

	UseTargetPosition = true;
	UseTargetDirection = false;
	UseConstantTurn = false;
	UseTargetAltitude = false;
	UseTargetElevation = false;
	UseTargetElevationAngle = false;
	UseTargetRollAngle = false;
	UseTargetSpeed = false;
	TargetPosition = position;
	TargetPositionPassThrough = passThrough;
	TargetPositionDirection = direction;
	TargetPositionAbsoluteAltitude = absoluteAltitude;

	SafeMode=true;
}

/// <summary>
/// Keeps UseTargetPosition set beside UseWayPoints and restarts at the first waypoint.
/// </summary>
public void SetWayPoints(WayPoint[] wayPoints)
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	
	SafeMode=true;
	
	UseWayPoints = true;
	
	UseTargetPosition = true;
	UseTargetDirection = false;
	UseConstantTurn = false;
	UseTargetAltitude = false;
	UseTargetElevation = false;
	UseTargetElevationAngle = false;
	UseTargetRollAngle = false;
	UseTargetSpeed = false;
	WayPoints = wayPoints;
	_WayPointIndex = 0;
}

/// <summary>
/// The only setter that can turn safe mode off. It leaves UseTargetSpeed as it is, so it can pair
/// with SetTargetSpeed.
/// </summary>
public void SetTargetDirection(Vector3 direction, bool safeMode=true)
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	UseWayPoints = false;
	WayPoints = null;
	
	SafeMode=safeMode;

	UseTargetPosition = false;
	UseTargetDirection = true;
	UseConstantTurn = false;
	UseTargetAltitude = false;
	UseTargetElevation = false;
	UseTargetElevationAngle = false;
	UseTargetRollAngle = false;
	TargetDirection = direction;
}

/// <summary>
/// Only drops the position and waypoint modes, so it combines with heading, altitude or elevation
/// goals.
/// </summary>
public void SetTargetSpeed(float speed)
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	UseWayPoints = false;
	WayPoints = null;

	UseTargetPosition = false;
	UseTargetSpeed = true;
	TargetSpeed = speed;
}

/// <summary>
/// Releases both brakes at once; the throttle keeps its last value because UpdateTargetSpeed no
/// longer runs.
/// </summary>
public void SetNoTargetSpeed()
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	UseWayPoints = false;
	WayPoints = null;
	
	UseTargetPosition = false;
	UseTargetSpeed = false;
	TargetSpeed = 0;
	BrakeController.SetBrake(0);
	GroundBrakeController.SetBrake(0);
}

/// <summary>
/// The value is blended with enhancements, scaled by speed and clamped to ±1 in UpdateConstantTurn.
/// </summary>
public void SetConstantTurn(float turn)
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	UseWayPoints = false;
	WayPoints = null;
	
	UseTargetPosition = false;
	UseTargetDirection = false;
	UseConstantTurn = true;
	UseTargetRollAngle = false;
	ConstantTurn = turn;

	SafeMode=true;
}

public void SetTargetAltitude(float altitude,bool absoluteAltitude=false)
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	UseWayPoints = false;
	WayPoints = null;
	
	UseTargetPosition = false;
	UseTargetAltitude = true;
	UseTargetElevation = false;
	UseTargetElevationAngle = false;
	TargetAltitude = altitude;
	TargetAbsoluteAltitude = absoluteAltitude;

	SafeMode=true;
}

public void SetTargetRollAngle(float angle)
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	UseWayPoints = false;
	WayPoints = null;
	
	UseTargetPosition = false;
	UseTargetDirection = false;
	UseConstantTurn = false;
	UseTargetRollAngle = true;
	TargetRollAngle = angle;

	SafeMode=true;
}

public void SetTargetElevation(float elevation)
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	UseWayPoints = false;
	WayPoints = null;
	
	UseTargetPosition = false;
	UseTargetDirection = false;
	UseTargetAltitude = false;
	UseTargetElevation = true;
	UseTargetElevationAngle = false;
	TargetElevation = elevation;

	SafeMode=true;
}

public void SetTargetElevationAngle(float angle)
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	UseWayPoints = false;
	WayPoints = null;
	
	UseTargetPosition = false;
	UseTargetAltitude = false;
	UseTargetElevation = false;
	UseTargetElevationAngle = true;
	TargetElevationAngle = angle;

	SafeMode=true;
}

public void SetConstantPitch(float pitch)
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	UseWayPoints = false;
	WayPoints = null;
	
	UseTargetPosition = false;
	UseTargetDirection = false;
	UseConstantTurn = false;
	UseTargetAltitude = false;
	UseTargetElevation = false;
	UseTargetElevationAngle = false;
	ConstantPitch = pitch;

	SafeMode=true;
}

public void SetConstantYaw(float yaw)
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	UseWayPoints = false;
	WayPoints = null;
	
	UseTargetPosition = false;
	UseTargetDirection = false;
	UseConstantTurn = false;
	ConstantYaw = yaw;

	SafeMode=true;
}

public void SetConstantRoll(float roll)
{
	if(DeathController.IsDead || Immobilizable.IsImmobilized) return;
	UseWayPoints = false;
	WayPoints = null;
	
	UseTargetPosition = false;
	UseTargetDirection = false;
	UseConstantTurn = false;
	UseTargetRollAngle = false;
	ConstantRoll = roll;
	
	SafeMode=true;
}

// Component init

void Awake()
{
	// Awake runs before any FixedUpdate, so ComponentReference.Init runs before DoUpdate first
	// reads the attributed fields below.
	ComponentReference.Init(this);
}

// Private component fields

[ComponentReference] IPlaneController PlaneController;
[ComponentReference] IEngineController EngineController;
[ComponentReference] IAeroController AeroController;
[ComponentReference] IPlanePitchController PlanePitchController;
[ComponentReference] IPlaneYawController PlaneYawController;
[ComponentReference] IPlaneRollController PlaneRollController;
[ComponentReference] IAirBrakeController BrakeController;
[ComponentReference] IGroundBrakeController GroundBrakeController;
[ComponentReference] Rigidbody Rigidbody;
/// <summary>
/// Iterated by each GetEnhanced method on every call.
/// </summary>
[ComponentReferenceList] IPlaneSteeringEnhancement[] SteeringEnhancements;
[ComponentReference] IDeathController DeathController;
[ComponentReference] IImmobilizable Immobilizable;

}
