/*
 * Runs a dive-bombing attack as a nested state machine of four sub-states, and every sub-state
 * that needs a target reads it from one shared TargetSelectionState. CircleAway flies to a point
 * beyond the target at cruise altitude, and Approach heads straight for the target. DoDive steers
 * down onto the target with a smoothed aim correction and fires once, and Recover levels out and
 * climbs. OnRegister gives each sub-state the owner's GameObject and the target selection before
 * registering it, with CircleAway first, and then wires the transitions whose predicates are
 * defined below.
 */
using System;
using UnityEngine;

[Serializable]
public class DiveBombState : IntelligenceStateBase 
{
    [Serializable]
    public class CircleAwayState : IntelligenceStateBase
    {
        public TargetSelectionState TargetSelectionState
        {
            get;
            set;
        }

        [ComponentReference]
        IPlaneController PlaneController;

        [ComponentReference]
        IPlaneSteeringController SteeringController;

        [ComponentReference]
        Rigidbody Rigidbody;

        public float CircleAwayForesight = 6;
        public float CircleAwayDistance = 350;

        protected override void OnFixedUpdateState()
        {
            TargetSelectionState targetSelection = TargetSelectionState;
            IPlaneController planeController = PlaneController;

            Vector3? currentTargetPosition = targetSelection.GetCurrentTargetPosition();
            if (!currentTargetPosition.HasValue)
            {
                // With no target, no steering command is issued on this step.
                return;
            }

            //Вектор "от цели, к нам". Опорный вектор
            Vector3 awayTargetVector = GameObject.transform.position + Rigidbody.velocity * CircleAwayForesight 
                - currentTargetPosition.Value;
            // The plane's position is extrapolated CircleAwayForesight seconds along its velocity
            // and reduced to a horizontal bearing. Example: a predicted point 100 east of the
            // target gives a fly point 350 east of it, at cruise altitude. If the predicted point
            // is straight above the target, Normalize leaves a zero vector and the fly point is
            // the target itself.
            awayTargetVector.y = 0;
            awayTargetVector.Normalize();

            //Куда нужно лететь
            Vector3 targetFlyPoint = currentTargetPosition.Value +
                awayTargetVector * CircleAwayDistance;
            targetFlyPoint.y = planeController.CruiseAltitude;
            SteeringController.SetTargetPosition(targetFlyPoint, true, default(Vector3), false);
        }

        protected override void OnRegister()
        {
            ComponentReference.Init(this);
        }
    }

    [Serializable]
    public class ApproachState : IntelligenceStateBase
    {
        public TargetSelectionState TargetSelectionState
        {
            get;
            set;
        }

        [ComponentReference]
        IPlaneController PlaneController;

        [ComponentReference]
        IPlaneSteeringController SteeringController;
        
        protected override void OnFixedUpdateState()
        {
            IPlaneController planeController = PlaneController;
            TargetSelectionState targetSelection = TargetSelectionState;

            Vector3? currentTargetPosition = targetSelection.GetCurrentTargetPosition();
            if (!currentTargetPosition.HasValue)
            {
                return;
            }

            Vector3 targetPosition = currentTargetPosition.Value;
            // Height is held at cruise altitude so the plane arrives high enough for the 90%
            // altitude check in ShouldDive.
            targetPosition.y = planeController.CruiseAltitude;
            SteeringController.SetTargetPosition(targetPosition, true, default(Vector3), false);
        }
        
        protected override void OnRegister()
        {
            ComponentReference.Init(this);
        }
    }

    [Serializable]
    public class DoDiveState : IntelligenceStateBase
    {
        public TargetSelectionState TargetSelectionState
        {
            get;
            set;
        }

        [ComponentReference]
        IBomberAimController AimController;

        [ComponentReference]
        IPlaneSteeringController SteeringController;

        [ComponentReference]
        IFireController FireController;

        public float DiveDistance = 250;
        public float DiveRatio = 0.5f;
        
        public float AverageTargetInterval = 0.5f;
        public float MaxCorrection = 80;

        public Vector3 AverageTargetCorr;

        public GameObject DiveTarget;
        public bool BombReleased;

        protected override void OnEnter()
        {
            // The target is fixed on entry, so a later change in target selection does not
            // redirect this dive; the correction average also restarts from zero.
            DiveTarget = TargetSelectionState.GetCurrentTarget();
            BombReleased = false;
            AverageTargetCorr = Vector3.zero;
        }

        protected override void OnFixedUpdateState()
        {
            TargetSelectionState targetSelection = TargetSelectionState;
            IPlaneSteeringController steering = SteeringController;

            Vector3? targetPositionSt = targetSelection.GetTargetPosition(DiveTarget);
            if (!targetPositionSt.HasValue)
            {
                return;
            }
            Vector3 targetPosition = targetPositionSt.Value;

            Vector3 bombPosition = AimController.GetBombPosition(targetPosition.y);
            // The correction is the gap between the target and the predicted bomb impact at the
            // target's height, scaled by DiveRatio and then capped. Example: a 300-unit gap at
            // ratio 0.5 gives 150, which is clamped to 80.
            Vector3 targetCorr = (targetPosition - bombPosition) * DiveRatio;
            targetCorr = Vector3.ClampMagnitude(targetCorr, MaxCorrection);

            // This is exponential smoothing. With a 0.02 s physics step and the 0.5 s interval,
            // each step moves 4% toward the new correction, and the Min keeps the weight at no
            // more than 1.
            float lerpAmount = Mathf.Min(1, Time.fixedDeltaTime / AverageTargetInterval);
            AverageTargetCorr = AverageTargetCorr * (1 - lerpAmount) + lerpAmount * targetCorr;

            Vector3 targetToPlane = targetPosition - GameObject.transform.position;
            targetToPlane.y = 0;
            targetToPlane.Normalize();
            // Only the part of the smoothed correction that lies along the horizontal line to the
            // target is kept, so the aim point moves nearer or farther but never sideways.
            Vector3 corrProjection = Math3d.ProjectPointOnLine(Vector3.zero, targetToPlane, AverageTargetCorr);

            Vector3 targetDirection = (targetPosition + corrProjection) - GameObject.transform.position;
            steering.SetTargetDirection(targetDirection, false);

            // BombReleased limits firing to once per dive, and it also makes ShouldRecover end the
            // dive.
            if (AimController.IsTargetVisible(targetPosition) && !BombReleased)
            {
                FireController.Fire();
                BombReleased = true;
            }
        }

        protected override void OnExit()
        {
            // A dive that ends before release, for example by dropping below RecoverAltitude,
            // still releases the bomb if the target is still valid.
            if (!BombReleased && DiveTarget != null &&
                TargetSelectionState.EnemyDetectionState.IsValidTarget(DiveTarget))
            {
                FireController.Fire();
                BombReleased = true;
            }
            DiveTarget = null;
        }

        protected override void OnRegister()
        {
            ComponentReference.Init(this);
        }
    }
    
    [Serializable]
    public class RecoverState : IntelligenceStateBase
    {
        public float RecoverAltitude = 60;

        [ComponentReference]
        IPlaneSteeringController SteeringController;

        [ComponentReference]
        IPlaneController PlaneController;

        protected override void OnEnter()
        {
            IPlaneSteeringController steeringController = SteeringController;
            IPlaneController planeController = PlaneController;
            
            // Recover only sets goals on entry: straight flight, 80% of cruise altitude and cruise
            // speed. ShouldCircleAway returns the plane to circling once its altitude is back at
            // 80% of cruise.
            steeringController.SetConstantTurn(0);
            steeringController.SetTargetAltitude(planeController.CruiseAltitude * 0.8f, false);
            steeringController.SetTargetSpeed(planeController.CruiseSpeed);
        }

        protected override void OnRegister()
        {
            ComponentReference.Init(this);
        }
    }
    
    public CircleAwayState CircleAway;
    public ApproachState Approach;
    public DoDiveState DoDive;
    public RecoverState Recover;

    public TargetSelectionState TargetSelectionState
    {
        get;
        set;
    }

    [ComponentReference]
    IPlaneController PlaneController;

    [ComponentReference]
    IAmmoController AmmoController;

    private bool ShouldApproach()
    {
        TargetSelectionState targetSelection = TargetSelectionState;
        Vector3? currentTargetPosition = targetSelection.GetCurrentTargetPosition();
        if (!currentTargetPosition.HasValue)
        {
            return false;
        }
        Vector3 targetPos = currentTargetPosition.Value;
        targetPos.y = 0;

        Vector3 carrierPosition = GameObject.transform.position;
        carrierPosition.y = 0;

        // Approach starts once the plane is horizontally farther from the target than the
        // circle-away ring.
        return Vector3.Distance(targetPos, carrierPosition) > CircleAway.CircleAwayDistance;
    }

    private bool ShouldDive()
    {
        IPlaneController planeController = PlaneController;
        TargetSelectionState targetSelection = TargetSelectionState;
        Vector3? currentTargetPosition = targetSelection.GetCurrentTargetPosition();

        // Without ammo the plane never starts a dive and keeps cycling between Approach and
        // CircleAway.
        if (!AmmoController.HasAmmo)
        {
            return false;
        }

        if (!currentTargetPosition.HasValue)
        {
            return false;
        }
        Vector3 targetPos = currentTargetPosition.Value;
        targetPos.y = 0;

        Vector3 carrierPosition = GameObject.transform.position;
        carrierPosition.y = 0;

        // Example: with a cruise altitude of 100, the dive needs an altitude of at least 90 and a
        // horizontal range under the default 250.
        return Vector3.Distance(targetPos, carrierPosition) < DoDive.DiveDistance &&
            planeController.Altitude >= planeController.CruiseAltitude * 0.9f;
    }

    private bool ShouldRecover()
    {
        // Any of these ends the dive: the bomb is released, the target is gone or no longer valid,
        // or the altitude is below RecoverAltitude.
        return DoDive.Active &&
             (DoDive.BombReleased ||
             DoDive.DiveTarget == null ||
             !TargetSelectionState.EnemyDetectionState.IsValidTarget(DoDive.DiveTarget) ||
             PlaneController.Altitude < Recover.RecoverAltitude);
    }

    private bool ShouldCircleAway()
    {
        TargetSelectionState targetSelection = TargetSelectionState;
        IPlaneController planeController = PlaneController;
        // This returns false while DoDive is Active, so this predicate never cuts a dive short.
        if (DoDive.Active)
        {
            return false;
        }

        Vector3? currentTargetPosition = targetSelection.GetCurrentTargetPosition();
        if (!currentTargetPosition.HasValue ||
            Recover.Active) 
        {
            //Летать по кругу в место, откуда было пикирование
            return planeController.Altitude >= planeController.CruiseAltitude * 0.8f;
        }
        // Otherwise the plane turns back out only when it is within half of CircleAwayDistance,
        // which is 175 with the default 350.
        Vector3 targetPos = currentTargetPosition.Value;
        targetPos.y = 0;

        Vector3 carrierPosition = GameObject.transform.position;
        carrierPosition.y = 0;

        //В режиме круга уменьшаем максимальный круг
        return Vector3.Distance(targetPos, carrierPosition) < (CircleAway.CircleAwayDistance * 0.5f);
    }

    protected override void OnRegister()
    {
        ComponentReference.Init(this);

        #region Инициализация состояний
        // Each sub-state receives the owner's GameObject and the shared target selection before it
        // is registered; Recover reads no targets, so it gets only the GameObject.
        CircleAway.GameObject = GameObject;
        CircleAway.TargetSelectionState = TargetSelectionState;
        Machine.RegisterState(this, CircleAway, true);

        Approach.GameObject = GameObject;
        Approach.TargetSelectionState = TargetSelectionState;
        Machine.RegisterState(this, Approach, false);

        DoDive.GameObject = GameObject;
        DoDive.TargetSelectionState = TargetSelectionState;
        Machine.RegisterState(this, DoDive, false);

        Recover.GameObject = GameObject;
        Machine.RegisterState(this, Recover, false);
        #endregion

        #region Регистрация переходов
        // The main cycle runs from CircleAway to Approach to DoDive to Recover and back to
        // CircleAway. The Approach-to-CircleAway transition lets an approach that gets too close
        // to the target circle out again.
        Machine.RegisterTransition(CircleAway, Approach, ShouldApproach);
        Machine.RegisterTransition(Approach, DoDive, ShouldDive);
        Machine.RegisterTransition(DoDive, Recover, ShouldRecover);
        Machine.RegisterTransition(Recover, CircleAway, ShouldCircleAway);

        Machine.RegisterTransition(DoDive, CircleAway, ShouldCircleAway);
        Machine.RegisterTransition(Approach, CircleAway, ShouldCircleAway);
        #endregion
    }
}
