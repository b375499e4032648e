/*
 * Runs a landing pad: at a throttled interval it overlap-boxes LandingBounds to record the first
 * foreign object on it, and when a new occupant whose unit type is in RepairRefuelUnitSet arrives
 * it starts a coroutine that refuels and repairs it in two timed phases. It also keeps one
 * expiring reservation per team, blocks spawning while occupied, and services objects that
 * complete a takeover while landed. DoUpdate runs from Update or FixedUpdate depending on the
 * global SuperSpeed flag, one or the other in each mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UnitLandingBase : MonoBehaviour, ILandingBase, ISpawnBlocker, ITakeOverListener
{
    public UnitSet RepairRefuelUnitSet;

    public bool RepairLanding = true;
    public bool RefuelLanding = true;
    public float ReservationDuration = 25.0F;

	[ComponentReference]
	private IDeathController DeathController;
	
	public Vector3 _LandPosition;
    public Vector3 _LandDirection = -Vector3.forward;
    public Vector3 _TakeOffPosition;
    public Vector3 _TakeOffDirection = Vector3.forward;

    public bool _Occupied = false;

    public Bounds LandingBounds;
    public LayerMask LayerMask;
    [ComponentReference]
    private ITeamAssignment TeamAssignment;

    public GameObject _OccupyingTarget;

    private FastUnitSet FastRepairRefuelUnitSet;

    public float LastOccupiedCheck = -1;
    public float OccupiedCheckInterval = 1.5F;

    public float RepairRefuelDelay = 4F;

    private Dictionary<GameTeam, Reservation> Reservations;

    /// <summary>
    /// When true, Update skips and FixedUpdate does the work, so occupancy and reservation checks
    /// follow the physics step instead of the frame.
    /// </summary>
    private bool UseFixedUpdate
    {
        get { return GameSpeedManager.Instance.SuperSpeed; }
    }

    /// <summary>
    /// Stored positions and directions are local to this transform and converted to world space on
    /// every read.
    /// </summary>
    public Vector3 LandPosition
    {
        get { return gameObject.transform.TransformPoint(_LandPosition); }
    }

    public Vector3 LandDirection
    {
        get { return gameObject.transform.TransformDirection(_LandDirection); }
    }

    public Vector3 TakeOffPosition
    {
        get { return gameObject.transform.TransformPoint(_TakeOffPosition); }
    }

    public Vector3 TakeOffDirection
    {
        get { return gameObject.transform.TransformDirection(_TakeOffDirection); }
    }

    public bool Occupied
    {
        get { return _Occupied; }
        private set { _Occupied = value; }
    }

    public GameObject OccupyingTarget
    {
        get { return _OccupyingTarget; }
        private set { _OccupyingTarget = value; }
    }

    public bool BaseAlive
    {
        get { return !DeathController.IsDead; }
    }

    void OnDrawGizmosSelected()
    {
        DebugExtension.DrawBounds(LandingBounds, transform, Color.blue);

        DebugExtension.DrawPoint(LandPosition, Color.cyan, 1F);
        DebugExtension.DrawArrow(LandPosition, LandDirection * 4F, Color.cyan);
    }

    /// <summary>
    /// Gives up before waiting if the base is dead or g is not an ally, and after 1.5 seconds
    /// unless g is still the occupant recorded by UpdateOccupied; phase one starts refuelling below
    /// 90% fuel and repairing where allowed, phase two after RepairRefuelDelay finishes both,
    /// checking only that g still exists.
    /// </summary>
    private IEnumerator RepairRefuelAfterDelay(GameObject g)
    {
        if (DeathController.IsDead)
            yield break;

        if (!TeamAssignment.IsAlly(g))
            yield break;

        yield return new WaitForSeconds(1.5F);

        if (OccupyingTarget != g)
            yield break;

        var rep = g.GetComponent<IRepairable>();
        var fuel = g.GetComponent<IFuelController>();

        if (RefuelLanding)
            if (fuel != null)
                if (fuel.CanRefuel && fuel.FuelLevel < 0.9F)
                    fuel.Refueling();


        if (RepairLanding)
            if (rep != null)
                if (rep.CanRepair)
                    rep.Repairing();

        yield return new WaitForSeconds(RepairRefuelDelay);

        if (g == null)
            yield break;

        if (RefuelLanding)
            if (fuel != null)
                fuel.Refuel();

        if (RepairLanding)
            if (rep != null)
                rep.Repair();
    }

    private void UpdateOccupied()
    {
        // Awake's random offset staggers bases: with the default interval, an offset of 0.9 puts
        // the first check 0.6 seconds in, then one every 1.5 seconds.
        if (Time.time - LastOccupiedCheck > OccupiedCheckInterval)
        {
            var hit = Physics.OverlapBox(transform.TransformPoint(LandingBounds.center), LandingBounds.extents, transform.rotation, LayerMask);

            bool occupied = false;
            GameObject target = null;

            foreach (var h in hit)
            {
                // Takes the first collider whose root object is not this GameObject; OverlapBox
                // gives no order, so with several units on the pad any one may be chosen.
                if (h.gameObject.transform.root.gameObject != gameObject)
                {
                    occupied = true;
                    target = h.gameObject.transform.root.gameObject;

                    break;
                }
            }

            if (target != null)
            {
                // Service starts only when the occupant changes, so a unit that stays on the pad
                // is handled once, while leaving and returning starts it again.
                if (target != OccupyingTarget)
                {
                    var unitClass = target.GetComponent<IUnitClass>();
                    var vehicle = target.GetComponent<IVehicleController>();

                    if (unitClass != null && FastRepairRefuelUnitSet.Contains(unitClass.UnitType, unitClass.MobilityType))
                    {
                        StartCoroutine(RepairRefuelAfterDelay(target));
                    }
                }
            }

            Occupied = occupied;
            OccupyingTarget = target;

            LastOccupiedCheck = Time.time;
        }
    }

    /// <summary>
    /// Landed means tilted no more than 45 degrees from the base's up and having the Rigidbody's
    /// centre of mass inside LandingBounds in base-local space; g must have a Rigidbody.
    /// </summary>
    public bool IsLanded(GameObject g)
    {
        float angle = Vector3.Angle(g.transform.up, transform.up);

        if (angle > 45.0F)
            return false;

        var rigid = g.GetComponent<Rigidbody>();

        var local = transform.InverseTransformPoint(rigid.worldCenterOfMass);

        return LandingBounds.Contains(local);
    }

    void Awake()
    {
		ComponentReference.Init(this);	

        LastOccupiedCheck = Time.time - (Random.Range(0.0F, OccupiedCheckInterval));
        FastRepairRefuelUnitSet = new FastUnitSet(RepairRefuelUnitSet);

        Reservations = new Dictionary<GameTeam, Reservation>();
    }

    /// <summary>
    /// Reflects the last throttled check, so spawning can be refused for up to
    /// OccupiedCheckInterval after the pad clears.
    /// </summary>
    bool ISpawnBlocker.CanSpawn()
    {
        return !Occupied;
    }

    public void Reserve(GameObject g, GameTeam team)
    {
        // The first reservation for a team stands; a second call, even from the same object,
        // neither replaces it nor extends its expiry.
        if (Reservations.ContainsKey(team))
            return;

        Reservations[team] = new Reservation(g, Time.time + ReservationDuration);
    }

    public void FreeUp(GameObject g, GameTeam team)
    {
        if (!Reservations.ContainsKey(team))
            return;

        if (Reservations[team].Target == g)
            Reservations.Remove(team);
    }

    /// <summary>
    /// The current holder re-checking gets true, while any other object is refused until the entry
    /// is freed or expires.
    /// </summary>
    public bool CanReserve(GameObject g, GameTeam team)
    {
        if (Reservations.ContainsKey(team))
            if (Reservations[team].Target != g)
                return false;

        return true;
    }

    public GameObject GetReservation(GameTeam team)
    {
        Reservation res;

        Reservations.TryGetValue(team, out res);

        if (Time.time >= res.Until)
        {
            Reservations.Remove(team);
            return null;
        }

        return res.Target;
    }

    private void UpdateReservation()
    {
        foreach (var r in Reservations)
        {
            if (Time.time >= r.Value.Until)
            {
                // The dictionary is rebuilt with only live entries, dropping every expired one at
                // once, so the loop stops after the first it finds.
                Reservations = Reservations.Where(p => Time.time < p.Value.Until)
                                           .ToDictionary(p => p.Key, p => p.Value);

                break;
            }
        }
    }

    void DoUpdate()
    {
        UpdateOccupied();

        UpdateReservation();
    }

    void Update()
    {
        if (UseFixedUpdate)
            return;

        DoUpdate();
    }

    void FixedUpdate()
    {
        if (!UseFixedUpdate)
            return;

        DoUpdate();
    }

    void ITakeOverListener.OnTakeOver(GameObject other, ITeamAssignment team, TakeOverStatus status)
    {
        // Only a completed takeover of an object already landed here starts servicing; the
        // coroutine still applies its ally and occupant checks.
        if (status != TakeOverStatus.Completed)
            return;

        if (!IsLanded(other))
            return;

        StartCoroutine(RepairRefuelAfterDelay(other));
    }
}
