/*
 * Models a tank transmission with a forward and reverse gear table and, per gear, a table of turn
 * gears that split drive between the left and right tracks. Gear and turn indices are signed:
 * negative gears reuse the forward ratios with a negative sign, and turn index 0 is the middle
 * entry of the current turn table. Each tick DoUpdate ramps the clutch back up after a gear
 * change. It also turns the continuous Turn request into a discrete turn index, alternating
 * between neighbouring indices so their average tracks the request. SwitchGear and SwitchTurn are
 * ignored while the unit is dead or immobilized.
 */
using System;
using System.Linq;

using UnityEngine;

[Serializable]
public struct TurnGear
{
    public float LeftTransmission;
    public float RightTransmission;
    public float LeftBrake;
    public float RightBrake;
    public bool IsExtreme;

    public TurnGear(float leftTransmission, float rightTransmission, float leftBrake, float rightBrake, bool isExtreme)
    {
        LeftTransmission = leftTransmission;
        RightTransmission = rightTransmission;
        LeftBrake = leftBrake;
        RightBrake = rightBrake;
        IsExtreme = isExtreme;
    }

    public float TurnRatio
    {
        // Positive when the left track gets more drive: (0.65, 0.35) gives 0.3, and the pivot
        // entry (-0.5, 0.5) gives -1.
        get { return LeftTransmission - RightTransmission; }
    }
}

[Serializable]
public struct TurnGearbox
{
    public TurnGear[] Gears;

    public TurnGearbox(TurnGear[] gears)
    {
        Gears = gears;
    }
}

public class TankGearboxController : MonoBehaviour, IGearboxController, IDeathListener, IImmobilizeListener, ITurnController, IReverseController
{
    public int _CurrentGearIndex = 0;
    public int _CurrentTurnIndex = 0;

    /// <summary>
    /// Index 0 is neutral with ratio 0, and indices 1 to 8 run from the lowest forward gear to the
    /// highest. GetGearForIndex serves a negative index from the same entry negated, so -2 yields
    /// -10.2.
    /// </summary>
    public float[] Gearbox = new float[]
    {
        0, 15.4f, 10.2f, 7.15f, 4.86f, 3.16f, 2.11f, 1.61f, 0.98f
    };
    public float TransmissionRatio = 12;

    /// <summary>
    /// Turn tables are looked up by absolute gear index, and the last table is reused for all
    /// higher gears. Neutral gets three entries with the tracks opposed, while every moving gear
    /// gets five. Each table is read with turn 0 at its middle entry.
    /// </summary>
    public TurnGearbox[] TurnGearbox = new TurnGearbox[]
    {
        new TurnGearbox(new TurnGear[]
                     {
                           new TurnGear(-0.5f, 0.5f, 0, 0, false),
                           new TurnGear(0.5f, 0.5f, 0, 0, false),
                           new TurnGear(0.5f, -0.5f, 0, 0, false)
                     }),
        new TurnGearbox(new TurnGear[]
                     {
                           new TurnGear(0.35f, 0.65f, 0, 0, false),
                           new TurnGear(0.48f, 0.52f, 0, 0, false),
                           new TurnGear(0.50f, 0.50f, 0, 0, false),
                           new TurnGear(0.52f, 0.48f, 0, 0, false),
                           new TurnGear(0.65f, 0.35f, 0, 0, false)
                     })
    };

    [ComponentReference]
    private IDeathController DeathController;

    [ComponentReference]
    private IImmobilizable Immobilizable;

    public float _Clutch = 1;
    public float ClutchSpeed = 1;

    public TankGearboxController()
    {
    }

    private bool UseFixedUpdate
    {
        get { return GameSpeedManager.Instance.SuperSpeed; }
    }

    private float TimeDelta
    {
        get { return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; }
    }

    #region IGearboxController implementation

    public int CurrentGearIndex
    {
        get
        {
            return _CurrentGearIndex;
        }
        set
        {
            _CurrentGearIndex = value;

            // Re-clamps the turn index to the new gear's table, since tables differ in size. Turn
            // 2, valid in gear 1, becomes 1 on switching to neutral, whose three-entry table spans
            // -1..1.
            _CurrentTurnIndex = Math.Min(_CurrentTurnIndex, CurrentTurnGearbox.Gears.Length / 2);
            _CurrentTurnIndex = Math.Max(_CurrentTurnIndex, -(CurrentTurnGearbox.Gears.Length - 1) / 2);
        }
    }

    public int MinGearIndex
    {
        get { return 0; }
    }

    public int MaxGearIndex
    {
        get { return Gearbox.Length - 1; }
    }

    #endregion

    public int CurrentTurnIndex
    {
        get
        {
            return _CurrentTurnIndex;
        }
        set
        {
            // For a table of n entries the valid range is -(n-1)/2 to n/2 with integer division:
            // five entries give -2..2, four would give -1..2. Out-of-range values throw instead of
            // being clamped.
            if (value > CurrentTurnGearbox.Gears.Length / 2 ||
                value < -(CurrentTurnGearbox.Gears.Length - 1) / 2)
            {
                throw new ArgumentException();
            }
            else _CurrentTurnIndex = value;
        }
    }

    public int GetMinTurnIndex(int gearIndex)
    {
        return -(GetTurnGearbox(gearIndex).Gears.Length - 1) / 2;
    }

    public int GetMaxTurnIndex(int gearIndex)
    {
        return GetTurnGearbox(gearIndex).Gears.Length / 2;
    }

    public float GetTurnForIndex(int gearIndex, int turnIndex)
    {
        return GetTurnGearForIndex(gearIndex, turnIndex).TurnRatio;
    }

    #region IGearboxController implementation

    public float GetGearForIndex(int gearIndex)
    {
        // Gear 3 gives 7.15 and gear -3 gives -7.15. An index whose magnitude is past the table
        // end throws an index error.
        return Gearbox[Mathf.Abs(gearIndex)] * (gearIndex >= 0 ? 1 : -1);
    }

    public float CurrentGear
    {
        get { return GetGearForIndex(CurrentGearIndex); }
    }
    #endregion

    public TurnGearbox GetTurnGearbox(int gearIndex)
    {
        // Clamps by absolute value, so reverse gears share the forward turn tables and gears past
        // the last table reuse it.
        gearIndex = Mathf.Min(TurnGearbox.Length - 1, Mathf.Abs(gearIndex));
        var turnGearbox = TurnGearbox[gearIndex];
        return turnGearbox;
    }

    public TurnGearbox CurrentTurnGearbox
    {
        get
        {
            return GetTurnGearbox(CurrentGearIndex);
        }
    }

    public TurnGear GetTurnGearForIndex(int gearIndex, int turnIndex)
    {
        var turnGearbox = GetTurnGearbox(gearIndex);
        // Shifts the signed turn index to an array index: in a five-entry table, turn -2 maps to 0
        // and turn 2 to 4.
        var transformedTurnIndex = turnIndex + (turnGearbox.Gears.Length - 1) / 2;
        return turnGearbox.Gears[transformedTurnIndex];
    }

    public TurnGear CurrentTurnGear
    {
        get
        {
            return GetTurnGearForIndex(CurrentGearIndex, CurrentTurnIndex);
        }
    }

    public float GetTransmissionForIndex(int gearIndex)
    {
        return TransmissionRatio * GetGearForIndex(gearIndex);
    }

    #region IGearboxController implementation

    public float GetLeftTransmissionForIndex(int gearIndex, int turnIndex)
    {
        // Left drive is TransmissionRatio × signed gear ratio × left split. Gear 1 with turn -2
        // gives 12 × 15.4 × 0.35 ≈ 64.7.
        return TransmissionRatio * GetGearForIndex(gearIndex) * GetTurnGearForIndex(gearIndex, turnIndex).LeftTransmission;
    }

    public float GetRightTransmissionForIndex(int gearIndex, int turnIndex)
    {
        return TransmissionRatio * GetGearForIndex(gearIndex) * GetTurnGearForIndex(gearIndex, turnIndex).RightTransmission;
    }
    #endregion

    public float Clutch
    {
        get { return _Clutch; }
        private set { _Clutch = value; }
    }

    public bool IsClutchUp
    {
        get
        {
            // True from SwitchGear until UpdateClutch brings the clutch to at least 0.99.
            return Clutch + 0.01f < 1;
        }
    }

    public bool IsReverse
    {
        get
        { return _IsReverse; }
        private set { _IsReverse = value; }
    }

    public bool IsInPlace
    {
        get
        { return _IsInPlace; }
        private set { _IsInPlace = value; }
    }

    private float TurnAcc;
    public bool _IsReverse = false;
    public bool _IsInPlace = false;

    private bool IsDead
    {
        get
        {
            return DeathController.IsDead;

        }
    }

    private bool IsImmobilized
    {
        get
        {
            // A missing immobilizable component counts as never immobilized.
            return Immobilizable != null && Immobilizable.IsImmobilized;
        }
    }
    #region IReverseController implementation

    public void SwitchReverse(bool isReverse)
    {
        IsReverse = isReverse;
    }

    public void SwitchInPlace(bool inPlace)
    {
        IsInPlace = inPlace;
    }

    #endregion

    #region IGearboxController implementation

    public void SwitchGear(int gearIndex)
    {
        if (IsDead || IsImmobilized)
            return;
        CurrentGearIndex = gearIndex;
        // Dropping the clutch to 0 starts the ramp in UpdateClutch, which takes one second at the
        // default ClutchSpeed of 1.
        Clutch = 0;
    }

    public void SwitchTurn(int turnIndex)
    {
        if (IsDead || IsImmobilized)
            return;
        CurrentTurnIndex = turnIndex;
    }
    #endregion


    #region IDeathListener implementation

    public void OnDeath()
    {
        // Sets the property directly, bypassing the guard in SwitchTurn. Turn 0 is within range
        // for any table with at least one entry.
        CurrentTurnIndex = 0;
    }
    #endregion

    #region IImmobilizeListener implementation

    public void OnImmobilized(bool value)
    {
        if (value)
        {
            CurrentTurnIndex = 0;
        }
    }
    #endregion

    private void UpdateClutch()
    {
        // TimeDelta matches whichever loop runs DoUpdate, so ClutchSpeed is per second in both
        // modes.
        Clutch = Mathf.Min(1, Clutch + ClutchSpeed * TimeDelta);
    }

    private float _Turn = 0;

    public float Turn 
    {
        get { return _Turn; }
        private set { _Turn = Mathf.Max(-1, Mathf.Min(1, value)); } 
    }

    #region ITurnController implementation

    public void SetTurn(float turn)
    {
        if (IsDead)
            return;

        Turn = turn;
    }
    #endregion

    private void UpdateConstantTurn()
    {
        int turnIndex;
        // TurnAcc is the accumulated error between the requested Turn and what the chosen index
        // delivers, added before rounding. Example with max 2 and Turn 0.3: 0.6 rounds to index 1,
        // which delivers 0.5, so TurnAcc falls by 0.2 per second. Once the sum drops below 0.25 it
        // rounds to 0, after which TurnAcc climbs again, so over time the average approaches 0.3.
        float actualTurn = Mathf.Max(-1, Mathf.Min(1, Turn + TurnAcc));
        if (actualTurn >= 0)
        {
            var max = GetMaxTurnIndex(CurrentGearIndex);
            turnIndex = Mathf.RoundToInt(max * actualTurn);
            // Skips the error update for a single-entry table, where max is 0 and the division
            // would be by zero.
            if (max != 0)
                TurnAcc += (Turn - turnIndex / (float)max) * TimeDelta;
        }
        else
        {
            var min = GetMinTurnIndex(CurrentGearIndex);
            // Min is negative, so min × -actualTurn is negative, and dividing by -min keeps the
            // fraction negative: min -2 with turnIndex -1 gives -0.5.
            turnIndex = Mathf.RoundToInt(min * -actualTurn);
            if (min != 0)
                TurnAcc += (Turn - turnIndex / (float)-min) * TimeDelta;
        }
        // Goes through SwitchTurn, so while dead or immobilized the index stays put even though
        // TurnAcc keeps changing.
        SwitchTurn(turnIndex);
    }

    private void DoUpdate()
    {
        UpdateClutch();
        UpdateConstantTurn();
    }

    private void FixedUpdate()
    {
        if (UseFixedUpdate)
            DoUpdate();
    }

    private void Update()
    {
        if (!UseFixedUpdate)
            DoUpdate();
    }

    private void Awake()
    {
        // Runs before any update reads DeathController or Immobilizable.
        ComponentReference.Init(this);
    }
}
