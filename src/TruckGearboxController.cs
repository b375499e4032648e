/*
 * Holds a truck's gear state: a table of gear ratios, the selected gear index, a reverse flag and
 * a clutch value that eases from 0 back to 1 after each gear change. Other components read ratios
 * through GetGearForIndex and the transmission getters, which multiply by TransmissionRatio.
 * Death, immobilization and the turn switch drop to gear 0, and gear changes are refused while
 * dead or immobilized. The clutch advances in FixedUpdate or Update depending on the game speed
 * manager's SuperSpeed flag.
 */
using System;
using System.Linq;
using UnityEngine;

public class TruckGearboxController : MonoBehaviour, IGearboxController, IDeathListener, IImmobilizeListener, IReverseController
{
    /// <summary>
    /// Index 0 is neutral with ratio 0; higher indexes are higher gears with smaller ratios.
    /// </summary>
    public float[] Gearbox = new float[] {
        0,
        15.4f,
        10.2f,
        7.15f,
        4.86f,
        3.16f,
        2.11f,
        1.61f,
        .98f
    };
    
    public float TransmissionRatio = 12;

    public int _CurrentGearIndex = 0;
    
    public float _Clutch = 1;
    
    public float ClutchSpeed = 1;
    
    [ComponentReference]
    IDeathController DeathController;
    
    [ComponentReference]
    IImmobilizable Immobilizable;
    
    [ComponentReference]
    IRepairable Repairable;

    public bool _IsReverse = false;
    
    bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }

    float TimeDelta { get { return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; } }
    
    public int CurrentGearIndex { get { return _CurrentGearIndex; } set { _CurrentGearIndex = value; } }

    /// <summary>
    /// Every gear has the single turn index 0, and the ratio getters ignore the turn index.
    /// </summary>
    public int GetMinTurnIndex(int gearIndex)
    {
        return 0;
    }

    public int GetMaxTurnIndex(int gearIndex)
    {
        return 0;
    }

    public float GetTurnForIndex(int gearIndex, int turnIndex)
    {
        return GetGearForIndex(gearIndex);
    }

    public int MinGearIndex
    {
        get { return 0; }
    }

    public int MaxGearIndex
    {
        get { return Gearbox.Length - 1; }
    }

    bool IsDead
    {
        get { return DeathController.IsDead; }
    }

    bool IsImmobilized
    {
        get
        {
            var Immobilizable = this.Immobilizable;
            return Immobilizable != null && Immobilizable.IsImmobilized;
        }
    }

    bool IsRepaired
    {
        get
        {
            var Repairable = this.Repairable;
            return Repairable != null && Repairable.IsRepaired;
        }
    }

    /// <summary>
    /// A negative index reads the same table entry negated, e.g. -2 gives -10.2; indexes past
    /// MaxGearIndex in either direction fall outside the array and throw.
    /// </summary>
    public float GetGearForIndex(int gearIndex)
    {
        return Gearbox[Math.Abs(gearIndex)] * (gearIndex >= 0 ? 1 : -1);
    }

    public float CurrentGear
    {
        get
        {
            return GetGearForIndex(CurrentGearIndex);
        }
    }

    public float GetTransmissionForIndex(int gearIndex)
    {
        // E.g. gear 1 gives 12 × 15.4 = 184.8 with the default TransmissionRatio.
        return TransmissionRatio * GetGearForIndex(gearIndex);
    }
    
    public float GetLeftTransmissionForIndex(int gearIndex, int turnIndex)
    {
        return TransmissionRatio * GetGearForIndex(gearIndex);
    }
    
    public float GetRightTransmissionForIndex(int gearIndex, int turnIndex)
    {
        return TransmissionRatio * GetGearForIndex(gearIndex);
    }
    
    public float Clutch { get { return _Clutch; } private set { _Clutch = value; } }

    /// <summary>
    /// True while the clutch is below 0.99, that is, while it is still recovering from a gear
    /// change.
    /// </summary>
    public bool IsClutchUp { get { return Clutch + 0.01f < 1; } }

    public bool IsReverse { get { return _IsReverse; } private set { _IsReverse = value; } }
    public bool IsInPlace { get { return false; } }

    public void SwitchReverse(bool isReverse)
    {
        this.IsReverse = isReverse;
    }

    public void SwitchInPlace(bool inPlace)
    {
        return;
    }

    public int CurrentTurnIndex
    {
        get { return 0; }
    }

    public void SwitchGear(int gearIndex)
    {
        if(IsDead || IsImmobilized)
        {
            return;
        }
        this.CurrentGearIndex = gearIndex;
        // Resets the clutch to 0; at ClutchSpeed 1 it reaches 1 after about one second, and
        // IsClutchUp turns false after about 0.99 seconds.
        this.Clutch = 0;
    }

    public void SwitchTurn(int turnIndex)
    {
        if(IsDead || IsImmobilized)
        {
            return;
        }
        // Any turn request puts the gearbox in neutral; the turn index itself is not stored.
        this.CurrentGearIndex = 0;
    }
    
    public void OnDeath()
    {
        this.CurrentGearIndex = 0;
    }

    public void OnImmobilized(bool value)
    {
        if (value)
        {
            this.CurrentGearIndex = 0;
        }
    }
    
    void UpdateClutch()
    {
        // Clamped so the clutch never exceeds 1; TimeDelta matches whichever loop calls this.
        Clutch = Mathf.Min(1, Clutch + ClutchSpeed*TimeDelta);
    }

    /// <summary>
    /// Exactly one of FixedUpdate and Update advances the clutch on each tick, chosen by
    /// SuperSpeed.
    /// </summary>
    void FixedUpdate()
    {
        if (UseFixedUpdate)
        {
            UpdateClutch();
        }
    }
    
    void Update()
    {
        if (!UseFixedUpdate)
        {
            UpdateClutch();
        }
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
