/*
 * Counts a unit's rounds against a capacity. UseAmmo spends one round at a time. SupplyAmmo starts
 * a coroutine that adds one round per SupplyDelay until the requested count is reached or the
 * magazine is full, telling listeners when it starts and when it ends. CanSupply refuses a new
 * refill while one is running or while the optional fire controller is firing. Death empties the
 * magazine, and Start fills it when SupplyOnStart is set.
 */
using System;
using System.Collections;
using UnityEngine;

public class UnitAmmoController : MonoBehaviour, IAmmoController, IDeathListener
{
    [ComponentReference]
    IDeathController DeathController;

    [ComponentReferenceList]
    IAmmoListener[] AmmoListeners;

    [ComponentReference(Optional = true)]
    IFireController FireController;



    public bool SupplyOnStart = true;

    public bool _IsResupplying; // Preserved for post-war Unity versions compat
    public bool IsResupplying
    {
        get { return _IsResupplying; }
        private set { _IsResupplying = value; }
    }

    public int _AmmoCapacity = 10; // Preserved for post-war Unity versions compat
    public int AmmoCapacity { get { return _AmmoCapacity; } }

    public float SupplyDelay = 4;

    public int _AmmoLeft; // Preserved for post-war Unity versions compat
    public int AmmoLeft
    {
        get { return _AmmoLeft; }
        // With capacity 10, setting 12 stores 10 and setting -1 stores 10, the full capacity. With
        // a negative capacity, any value is stored unchanged.
        private set
        {
            if (AmmoCapacity >= 0)
            {
                if (value >= 0)
                {
                    _AmmoLeft = Math.Min(value, AmmoCapacity);
                }
                else
                {
                    _AmmoLeft = AmmoCapacity;
                }
            }
            else
            {
                _AmmoLeft = value;
            }
        }
    }



    public bool HasAmmo
    {
        get
        {
            // Uses != 0, so a negative count, which is only stored when capacity is negative, also
            // counts as having ammo.
            return AmmoLeft != 0;
        }
    }



    void IDeathListener.OnDeath()
    {
        AmmoLeft = 0;
    }



    IEnumerator SupplyAmmoDelay(int count)
    {
        // Set before the first yield, so CanSupply is already false by the time StartCoroutine
        // returns.
        IsResupplying = true;
        foreach (var listener in AmmoListeners)
        {
            listener.OnAmmoSupply(IsResupplying);
        }

        for (var i = 0; i < count; i++)
        {
            // Capacity 10, 7 left, count 10: three rounds arrive at 4 s intervals, and the fourth
            // pass stops before waiting again.
            if (AmmoLeft >= AmmoCapacity)
            {
                break;
            }

            // Each round arrives only after a full delay, so even the first one comes SupplyDelay
            // seconds after the request.
            yield return new WaitForSeconds(SupplyDelay);

            // Checked again after the wait because the count can change while the coroutine is
            // suspended.
            if (AmmoLeft < AmmoCapacity)
            {
                AmmoLeft++;
            }
        }

        IsResupplying = false;
        foreach (var listener in AmmoListeners)
        {
            listener.OnAmmoSupply(IsResupplying);
        }
    }



    public bool CanSupply
    {
        get
        {
            var fireController = FireController;

            // A null fire controller never blocks supply.
            return !IsResupplying && (fireController == null || !fireController.IsFiring);
        }
    }

    public void SupplyAmmo(int count)
    {
        if (DeathController.IsDead || !CanSupply)
        {
            return;
        }

        StartCoroutine(SupplyAmmoDelay(count));
    }



    public bool UseAmmo()
    {
        if (DeathController.IsDead || !HasAmmo)
        {
            return false;
        }

        AmmoLeft--;
        return true;
    }



    void Start()
    {
        if (SupplyOnStart)
        {
            // Fills the magazine through the setter, so capacity-based clamping still applies.
            AmmoLeft = AmmoCapacity;
        }
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
