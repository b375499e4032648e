/*
 * Keeps a unit's armour and hit points, applies hits to them and turns the result into death or
 * immobilization. Each hit goes through MechanicsManager, which updates the two remaining totals
 * by reference and returns a value kept as the last damage amount. Damage listeners are then told,
 * and the remaining totals decide the next state. Fire is tracked per source in a dictionary:
 * Ignite records or refreshes a source, and FixedUpdate, at most once per BurningInterval, feeds
 * each source's timed burn back into AddDamage until its duration runs out. Start fills both
 * totals, and the end of a repair can fill them again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

// -------------------------------------------------------------------
// Behavior what has HitPoints, Armour in game.
// -------------------------------------------------------------------

public class SimpleDamageController : MonoBehaviour, IDamageController, IFlammable, IRepairListener, IDefenseInfo, ICrashListener, IDamageable
{
    // ---------------------------------------------------------------
	[UnityEngine.Serialization.FormerlySerializedAs("__NewHitPoints")]
    public float _HitPoints;     // total hitpoint
	[UnityEngine.Serialization.FormerlySerializedAs("__NewArmour")]
    public float _Armour;        // total armour
	public float TotalHealth = 100;     // for UI, showing number
    public float ArmourPercentage = 0.5f;               // ratio of armour percentage
    // Currently left def information
    public float _HitPointsLeft;
    public float _ArmourLeft;
    /// <summary>
    /// Null until the first hit, and a ram crash sets it to zero.
    /// </summary>
    public float? _LastDamageAmount;

    public ArmourIdent ArmourIdent;
    public bool RestoreOnRepair;    // restore when repair is true

    public bool IsFlammable = true;                     // whether burning able or not
    public float BurningDuration = 3.5f;                // 총 Burning시간, 이후 Burning에서 탈출
    private float LastBurningTime = -1;                 // 마지막 BurningUpdate 시간
    public float BurningInterval = 0.25f;               // 0.25초마다 불타는 양을 계산
    /// <summary>
    /// Keyed by the igniting GameObject, so each source burns on its own clock. The unit counts as
    /// burning while any entry exists.
    /// </summary>
    private System.Collections.Generic.Dictionary<GameObject, UnitIgnition> Ignitions;

    // Ignition information for specific ignition source
    private class UnitIgnition
    {
        public float StartTime;
        public float LastTime;
        public ArmourPiercingIdent Piercing;
        public float Amount;
    }

    // interface components
    [ComponentReference] private IDeathController DeathController;
    [ComponentReference] private IImmobilizable Immobilizable;
    [ComponentReferenceList] private IDamageListener[] DamageListeners;
    [ComponentReferenceList] private IFlammableListener[] FlammableListeners;
    [ComponentReferenceAttribute] private Rigidbody Rigidbody;
    // ---------------------------------------------------------------
    // HitPoints
    public float HitPoints { get { return this._HitPoints; } }

    // Damaga left
    public float HitPointsLeft {
        get { return this._HitPointsLeft; }
        private set { this._HitPointsLeft = value; }
    }

    // Armour
    public float Armour { get { return this._Armour; } }
    float? IDefenseInfo.Armour { get { return this.Armour; } }

    public float ArmourLeft {
        get { return this._ArmourLeft; }
        private set { this._ArmourLeft = value; }
    }

    public IDamageable ParentDamageable { get { return null; } }

    //
    public float DamageLevel { get { return (ArmourLeft + HitPointsLeft) / (Armour+HitPoints); } }
    /// <summary>
    /// Armour gets 0.001 of slack, but hit points are compared exactly.
    /// </summary>
    public bool IsDamaged { get { return (ArmourLeft < Armour - 0.001f) || (HitPointsLeft < HitPoints); } }

    public GameObject RootObject { get { return this.gameObject; } }
    public IDamageable Damageable { get { return this; } }
    /// <summary>
    /// Uses the Rigidbody's world centre of mass when there is one, and otherwise the transform
    /// position.
    /// </summary>
    public Vector3 Position {
        get {
            Vector3 position = this.transform.position;
            if(Rigidbody != null)
            {
                position = Rigidbody.worldCenterOfMass;
            }
            return position;
        }
    }

    public float? LastDamageAmount
    {
        get { return this._LastDamageAmount; }
        private set { this._LastDamageAmount = value; }
    }

    public Boolean IsBurning { get { return Ignitions.Count > 0; } }


    ArmourIdent? IDefenseInfo.ArmourIdent_ { get { return this.ArmourIdent; } }


    /// <summary>
    /// When both totals are below 0.0001 the unit counts as already destroyed. Later hits,
    /// including burn ticks, then change nothing and notify no one.
    /// </summary>
    public void AddDamage(float amount, ArmourPiercingIdent piercing)
    {
        // If completely dead, can't be hit any more
        if(ArmourLeft < 0.0001f && HitPointsLeft < 0.0001f)
        {
            return;
        }
        
        // properties can't be passed by ref
        float armourLeft = ArmourLeft;
        float hitPointsLeft = HitPointsLeft;
        // MechanicsManager lowers the two local copies according to ArmourIdent and the piercing,
        // and its return value is kept as LastDamageAmount. The copies are then written back.
        LastDamageAmount = MechanicsManager.Instance.AddDamage(amount, ref armourLeft, ref hitPointsLeft, ArmourIdent, piercing);
        ArmourLeft = armourLeft;
        HitPointsLeft = hitPointsLeft;

		// inform
		foreach(IDamageListener listener in this.DamageListeners)
		{
			// Listeners hear the raw incoming amount, not what MechanicsManager dealt, and they
			// hear it before the state change below.
			listener.OnDamage(amount, piercing);
		}

        // Chagne state
		if(ArmourLeft < 0.001f && HitPointsLeft < 0.0001f)
        {
            // If armour and hit points are both gone, the unit dies. If armour is gone but hit
            // points remain, it is immobilized, when an IImmobilizable exists. Anything else
            // leaves the state unchanged.
            DeathController.Die();
		}
        else if(ArmourLeft < 0.001f && HitPointsLeft > 0.0001f)
        {
            // Immobilize when no armour left but still hp
            IImmobilizable isImmobilizable = this.Immobilizable;
            if (isImmobilizable != null)
    			Immobilizable.Immobilize();
        }
    }


    // ===============================================================
    // IRepairListener
    // ===============================================================

    // repair listener
    void IRepairListener.OnRepair(Boolean isRepairing)
    {
        // restore when repair end
        if (RestoreOnRepair && isRepairing == false && IsDamaged)
        {
            // restore
            ArmourLeft = Armour;
            // Reached only when a repair finishes (isRepairing false), RestoreOnRepair is set and
            // something is missing. Both totals then go back to full.
            HitPointsLeft = HitPoints;
        }
    }

    // ===============================================================
    // ICrashListener
    // ===============================================================
    void ICrashListener.OnCrash(GameObject ramSource)
    {
        // rammed: record zero damage
        if (ramSource != null)
        {
            // A ram crash records zero as the last damage. A plain crash with no source leaves the
            // value as it was.
            LastDamageAmount = 0.0f;
        }
    }

    // ===============================================================
    // IFlammable
    // ===============================================================

    // ignite
    public void Ignite(GameObject source, float amount, ArmourPiercingIdent piercing)
    {
        if (! IsFlammable)
            return;
            
        // is penetratable?
        Boolean penetratable = MechanicsManager.Instance.HasDamage(amount, ArmourIdent, piercing);
        // A source must pass MechanicsManager.HasDamage against this armour to set the unit
        // alight; otherwise the call is dropped.
        if (! penetratable)
            return;
    
        // first ignition by source?
        UnitIgnition ignition;
        // A source already in the dictionary keeps the Amount and Piercing from its first
        // ignition. A repeat ignition only moves its StartTime.
        Boolean firstHit = !Ignitions.TryGetValue(source, out ignition);
        
        if(firstHit)
        {
            ignition = new UnitIgnition();
            ignition.Amount = amount;
            ignition.Piercing = piercing;
            // LastTime starts at the current time, so the first tick burns from this moment.
            ignition.LastTime = Time.time;
            
            // insert ignition
            Ignitions[source] = ignition;
        }
        
        // Resetting StartTime extends the burn window. Example: a source ignites at 1.0 s and
        // again at 2.0 s, so its burn now runs until 2.0 + 3.5 = 5.5 s.
        ignition.StartTime = Time.time;

        // start burning?
        if (firstHit && Ignitions.Count == 1) {
           
           MechanicsManager.Instance.HasDamage(amount, ArmourIdent, piercing);
		   
			// notify ignition start
			foreach(IFlammableListener listener in this.FlammableListeners)
			{
				// Listeners hear OnIgnition only when the first source enters an empty dictionary,
				// not for each new source.
				listener.OnIgnition();
			}
        }
    }


    // burning on timer
    private void UpdateBurn()
    {
        // nothing burning -> no need update
        if (Ignitions.Count == 0)
            return;
    
        HashSet<GameObject> endTargets = new HashSet<GameObject>();
            
        foreach(KeyValuePair<GameObject, UnitIgnition> pair in Ignitions) {
        
            UnitIgnition ignition = pair.Value;
            
            // which part to burn?
            if (ignition.LastTime - ignition.StartTime > BurningDuration - 0.001f)
            {
                // end burning
                endTargets.Add(pair.Key);
                // An ignition whose accounted time has reached BurningDuration is dropped here, on
                // the tick after its last burn.
                continue;
            }
            
            // calcurate burning time
            float endTime = Mathf.Min(Time.time, ignition.StartTime + BurningDuration);
            float burningTime = endTime - ignition.LastTime;
            float burningAmount = ignition.Amount * burningTime;

            // Moving LastTime forward keeps later ticks from charging the same span twice.
            ignition.LastTime = endTime;

            AddDamage(burningAmount, ignition.Piercing);
        }

        // end burning targets
        foreach(GameObject source in endTargets)
        {
            // Removed after the loop, because the dictionary can't be changed while it is being
            // enumerated.
            Ignitions.Remove(source);
        }
        
        // end burning
        if (Ignitions.Count == 0)
        {
   			foreach(IFlammableListener listener in this.FlammableListeners)
			{
				// Fires on any tick that ends with no sources left.
				listener.OnExtinghished();
			}
        }
    }


    /// <summary>
    /// LastBurningTime starts at -1, so the first FixedUpdate runs a burn tick. After that, ticks
    /// are spaced by more than BurningInterval of game time. Non-flammable units never tick.
    /// </summary>
    void FixedUpdate() {
        // burning update
        if (IsFlammable && Time.time - LastBurningTime > BurningInterval) {
            LastBurningTime = Time.time;
            this.UpdateBurn();
        }
    }
    
    
    /// <summary>
    /// Both remaining totals start full here, after Awake has resolved the components.
    /// </summary>
    void Start()
    {
        ArmourLeft = Armour;
        HitPointsLeft = HitPoints;
    }


    /// <summary>
    /// Ignitions must exist before any Ignite or FixedUpdate call reaches this component.
    /// </summary>
    void Awake()
    {
        ComponentReference.Init(this);
        
        // burning
        Ignitions = new Dictionary<GameObject, UnitIgnition>();
    }
}
