/*
 * Holds a unit's life-cycle flags (dead, immobilized, repairing, repaired, crashed) and sends each
 * change to the listener components on the same GameObject. Die marks the unit dead, notifies
 * death listeners and passes the death on to death controllers found in children. Immobilize,
 * Repairing and Repair follow a one-way path: once repaired, the unit can be neither immobilized
 * nor repaired again. Crash and CrashRam only queue a crash. Update then checks each frame whether
 * the body is slow enough, and if so marks it crashed, kills it and notifies crash listeners.
 */
using System;
using UnityEngine;

// -------------------------------------------------------------------
// Behavior what Die when.
// -------------------------------------------------------------------

public class UnitDeathController : MonoBehaviour, IDeathController, IImmobilizable, IRepairable, ICrashable, IGameTarget
{
    // ---------------------------------------------------------------
	public Boolean _IsDead;
    public Boolean _IsImmobilized;
	
	public Boolean CanImmobilize = true;	// True와 CanImmobilize 체크되는 경우만 Immovable 가능
	
    public Boolean _CanRepair = true;
    public Boolean _IsRepairing;
    public Boolean _IsRepaired;
    public Boolean _CanRam;
    public Boolean _IsCrashed;
    
    public Rigidbody _Rigidbody;
    
    public float MaxCrashSpeed = 3.0f;
    public float MaxCrashTurn = 20.0f;

    public bool PendingCrashed;
    public GameObject PendingRamSource;

    // interface components
    [ComponentReference] private IDamageController DamageController;
    [ComponentReferenceList] private IDeathListener[] DeathListeners;
    [ComponentReferenceList(InChildren=true)] private IDeathController[] DeathControllers;
    [ComponentReferenceList] private IRepairListener[] RepairListeners;
    [ComponentReferenceList] private IImmobilizeListener[] ImmobilizeListeners;
    [ComponentReferenceList] private ICrashListener[] CrashListeners;

    // ===============================================================
    // IDeathController
    // ===============================================================

    public Boolean IsDead
    {
        get { return this._IsDead; }
        private set { this._IsDead = value; }
    }

    public Boolean IsImmobilized
    {
        get { return this._IsImmobilized; }
        private set { this._IsImmobilized = value; }
    }
    
    public Boolean IsUnitImmobilizable { get { return CanImmobilize; } }

    public Boolean CanRepair
    {
        get {
            // Needs the flag, no earlier repair and a damaged IDamageController, so a unit at full
            // health can't start a repair.
            return this._CanRepair && !this.IsRepaired && this.DamageController.IsDamaged;
        }
    }
    public Boolean IsRepairing
    {
        get { return this._IsRepairing; }
        private set { this._IsRepairing = value; }
    }
    public Boolean IsRepaired
    {
        get { return this._IsRepaired; }
        private set { this._IsRepaired = value; }
    }

    public Boolean CanRam
    {
        get { return this._CanRam; }
        private set { this._CanRam = value; }
    }
    public Boolean IsCrashed
    {
        get { return this._IsCrashed; }
        private set { this._IsCrashed = value; }
    }

    public GameObject GameObject
    {
        get { return this.gameObject; }
    }
    
    public Rigidbody Rigidbody
    {
        get { return this._Rigidbody; }
    }

    
    // ===============================================================
    // IDeathController (unit)
    // ===============================================================

    public void Die()
    {
        // already dead?
        if (IsDead)
            return;
        
        // IsDead is set before anyone is notified. A listener or child that calls Die back on this
        // unit therefore returns at the guard above.
        IsDead = true;
        foreach(IDeathListener listener in this.DeathListeners)
        {
            listener.OnDeath();
        }

        foreach(IDeathController deathController in this.DeathControllers)
        {
            // The InChildren lookup also returns this component, so it is skipped here to avoid
            // calling itself.
            if (deathController == this)
                continue;
            
            deathController.Die();
        }
    }
    
    // ===============================================================
    // IRepairable
    // ===============================================================

    public void Repairing()
    {
        if (! CanRepair)
            return;

        // dead/repairing/repaired
        if (IsDead || IsRepairing || IsRepaired)
            return;

        this.IsRepairing = true;

        foreach(IRepairListener listener in RepairListeners)
        {
            // Listeners get true here. SimpleDamageController ignores that value and restores only
            // on the false sent by Repair.
            listener.OnRepair(this.IsRepairing);
        }
    }


    public void Repair()
    {
        if (! CanRepair)
            return;

        // already dead?
        if (IsDead || IsRepaired)
            return;

        // Immobilized is cleared along with the repair flags. IsRepaired stays true for the rest
        // of the unit's life, which blocks later Immobilize and Repair calls.
        IsRepairing = false;
        IsRepaired = true;
        IsImmobilized = false;
        
        // repair
        foreach(IRepairListener listener in RepairListeners)
        {
            // Repair listeners run before immobilize listeners, so a damage controller with
            // RestoreOnRepair refills its totals before the immobilize false goes out.
            listener.OnRepair(IsRepairing);
        }
        
        // notify immobilized change
        foreach(IImmobilizeListener listener in ImmobilizeListeners)
        {
            listener.OnImmobilized(IsImmobilized);
        }
    }


    // ===============================================================
    // IImmobilizable
    // ===============================================================


    public void Immobilize()
    {
        // Needs CanImmobilize and a unit that is alive, not already immobilized and never
        // repaired. Listeners then hear true once.
        if (! CanImmobilize)
            return ;
        
        // already dead?
        if(IsDead || IsImmobilized || IsRepaired)
            return;

        IsImmobilized = true;
        
        // notify immobilized change
        foreach(IImmobilizeListener listener in ImmobilizeListeners)
        {
            listener.OnImmobilized(IsImmobilized);
        }
    }

    // ===============================================================
    // ICrashable
    // ===============================================================
    public void Crash()
    {
        // already crashed?
        if (IsCrashed || PendingCrashed)
            return;

        // A plain crash is queued with no ram source. The crash itself happens later, in
        // UpdatePending.
        this.PendingCrashed = true;
        this.PendingRamSource = null;
    }

    public bool IsRammed { get { return _IsRammed; } private set { _IsRammed = value; } }

    public void CrashRam(GameObject ramSource)
    {
        // already crashed?
        if (IsCrashed || PendingCrashed || CanRam == false)
            return;

        // Ramming only counts when CanRam is set. IsRammed becomes true at once, even though the
        // crash may still wait on the speed checks.
        IsRammed = true;
        this.PendingCrashed = true;
        this.PendingRamSource = ramSource;
    }

    public void UpdatePending()
    {
        // check crash speed
        Rigidbody rigidBody = this.gameObject.GetComponent<Rigidbody>();

        // While a crash is pending, each Update checks the body again. Velocity in m/s times 3.6
        // gives km/h, so 0.5 m/s is 1.8 km/h, under the 3.0 default. With no Rigidbody both checks
        // pass at once.
        if (this.PendingCrashed)
        {
            // check speed/rotate of pending crash
            if (rigidBody == null ||
                LimitCrashSpeed == false ||
                (rigidBody.velocity.magnitude * 3.6f) < MaxCrashSpeed)
            {
                // Angular velocity in rad/s is turned into degrees per second: 0.3 rad/s is about
                // 17.2, under the default of 20. The check is skipped when LimitCrashTurn is off.
                if (rigidBody == null ||
                    LimitCrashTurn == false ||
                    (rigidBody.angularVelocity.magnitude/(Mathf.PI)*180.0f) < MaxCrashTurn)
                {
                    // crashed
                    this.IsCrashed = true;
                    this.PendingCrashed = false;
                    // Die runs before the crash listeners, so death listeners have already fired
                    // when OnCrash arrives with the ram source.
                    this.Die();

                    foreach (ICrashListener listener in CrashListeners)
                    {
                        listener.OnCrash(PendingRamSource);
                    }
                }
            }
        }
    }

    public bool LimitCrashSpeed;
    public bool LimitCrashTurn;
    public bool _IsRammed;

    public void Update()
    {
        UpdatePending();
    }
    

	void Awake()
	{
        ComponentReference.Init(this);

        // A Rigidbody set in the inspector is kept. Otherwise the one on this GameObject is used,
        // if there is one.
        if (this._Rigidbody == null)
        {
            this._Rigidbody = this.gameObject.GetComponent<Rigidbody>();
        }
	}
}
