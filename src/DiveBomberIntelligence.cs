/*
 * Top-level control for the dive bomber. StartMachine first registers enemy detection and target
 * selection, each on its own layer, and links target selection to the detection state. It then
 * builds a steering layer with take-off, landing, dive bombing and random wander, and gives the
 * dive-bomb state the shared target selection. The plane takes off, then bombs while it has a
 * target or wanders while it has none. It lands when out of ammo at a live allied base that can
 * reserve it a place, and takes off again once it is nearly stopped on the ground.
 */
using UnityEngine;

public class DiveBomberIntelligence : StateMachineIntelligenceBase, IUnitIntelligence
{
    #region Состояния интеллекта
    public DiveBomberEnemyDetectionState EnemyDetection;

    public TargetSelectionState TargetSelection;
    public TakeOffState TakeOff;
    public LandingState Landing;
    public DiveBombState DiveBomb;
    public PlaneRandomWanderState RandomWander;
    #endregion

    private bool ShouldTakeOff()
    {
        // Below 3 altitude and 3 speed the plane counts as stopped on the ground, which moves a
        // landed plane on to take-off.
        return PlaneController.Altitude < 3 && VehicleController.Speed < 3;
    }

    [ComponentReference]
    IAmmoController AmmoController;

    [ComponentReference]
    IRespawnBase RespawnBase;

    [ComponentReference]
    IPlaneController PlaneController;

    [ComponentReference]
    IVehicleController VehicleController;

    ITeamAssignment TeamAssignment
    {
        get
        {
            return gameObject.GetComponent<ITeamAssignment>();
        }
    }

    ILandingBase LandingBase
    {
        get
        {
            return RespawnBase.BaseUnit.GetComponent<ILandingBase>();
        }
    }

    private bool ShouldLand()
    {
        IRespawnBase respawnBase = RespawnBase;
        GameObject baseUnit = respawnBase.BaseUnit;
        ITeamAssignment teamAssignment = TeamAssignment;

        // Landing needs all of these: no ammo, an allied respawn base unit that is alive, and a
        // landing base that can reserve a place for this plane and team.
        if (AmmoController.HasAmmo)
        {
            return false;
        }

        if (!teamAssignment.IsAlly(baseUnit))
        {
            return false;
        }
         
        if (!respawnBase.BaseAlive)
        {
            return false;
        }

        if (!LandingBase.CanReserve(gameObject, teamAssignment.Team))
        {
            return false;
        }

        return true;
    }

    private bool ShouldCancelLanding()
    {
        ITeamAssignment teamAssignment = TeamAssignment;
        IPlaneController planeController = PlaneController;

        GameObject baseUnit = RespawnBase.BaseUnit;

        // Landing goes on while the base is allied and alive. Otherwise it is abandoned for
        // bombing only above 10 altitude, so a plane that is nearly down keeps landing.
        if (teamAssignment.IsAlly(baseUnit) && LandingBase.BaseAlive)
        {
            return false;
        }

        if (planeController.Altitude <= 10)
        {
            return false;
        }
        return true;
    }

    private bool ShouldBomb()
    {
        IPlaneController planeController = PlaneController;
        IVehicleController vehicleController = VehicleController;
        TargetSelectionState targetSelection = TargetSelection;

        GameObject curTarget = targetSelection.GetCurrentTarget();

        // Example: with a cruise altitude of 100 and a cruise speed of 50, bombing needs an
        // altitude over 80, a speed over 30 and a current target.
        return planeController.Altitude > (planeController.CruiseAltitude * 0.8f)
            && vehicleController.Speed > (planeController.CruiseSpeed * 0.6f)
            && curTarget != null;
    }

    private bool ShouldWander()
    {
        IPlaneController planeController = PlaneController;
        IVehicleController vehicleController = VehicleController;
        TargetSelectionState targetSelection = TargetSelection;

        GameObject curTarget = targetSelection.GetCurrentTarget();

        // Wandering needs the same altitude, but a speed over 80% of cruise and no target. With no
        // target and a speed between 60% and 80%, neither predicate holds.
        return planeController.Altitude > (planeController.CruiseAltitude * 0.8f)
            && vehicleController.Speed > (planeController.CruiseSpeed * 0.8f)
            && curTarget == null;
    }

    protected override void StartMachine(IIntelligenceStateMachine machine)
    {
        EnemyDetection.GameObject = gameObject;
        machine.RegisterState(machine.RegisterLayer("EnemyDetection"), EnemyDetection);

        TargetSelection.GameObject = gameObject;
        // The dive sub-states later reach this same detection state through target selection, to
        // check that a target is still valid.
        TargetSelection.EnemyDetectionState = EnemyDetection;
        machine.RegisterState(machine.RegisterLayer("TargetSelection"), TargetSelection);

        IntelligenceStateLayer steeringLayer = machine.RegisterLayer("Steering");

        TakeOff.GameObject = gameObject;
        machine.RegisterState(steeringLayer, TakeOff, true);

        Landing.GameObject = gameObject;
        machine.RegisterState(steeringLayer, Landing);

        DiveBomb.GameObject = gameObject;
        DiveBomb.TargetSelectionState = TargetSelection;
        machine.RegisterState(steeringLayer, DiveBomb);

        RandomWander.GameObject = gameObject;
        machine.RegisterState(steeringLayer, RandomWander);

        #region Регистрация переходов

        //Из взлета в режим бомбометания
        machine.RegisterTransition(TakeOff, DiveBomb, ShouldBomb);
        //Из взлета в режим болтания
        machine.RegisterTransition(TakeOff, RandomWander, ShouldWander);

        //Из состояния "бомбить" в "срочная посадка"
        machine.RegisterTransition(DiveBomb, Landing, ShouldLand);
        //Из состояния "бомбить" в "болтать"
        machine.RegisterTransition(DiveBomb, RandomWander, ShouldWander);

        //Из состояния "срочная посадка" в "бомбить"
        machine.RegisterTransition(Landing, DiveBomb, ShouldCancelLanding);
        //Из состояния "срочная посадка" в "взлет"
        machine.RegisterTransition(Landing, TakeOff, ShouldTakeOff);
        machine.RegisterTransition(RandomWander, Landing, ShouldLand);
        machine.RegisterTransition(RandomWander, DiveBomb, ShouldBomb);
        #endregion
    }
}
