/*
 * Refills ammo while the unit sits within ResupplyDistance of a live respawn base. It runs once
 * per frame, or once per physics step while SuperSpeed is on.
 */
using UnityEngine;

public class ResupplyAmmoInBase : MonoBehaviour
{
    [ComponentReference]
    IRespawnBase RespawnBase;

    [ComponentReference]
    IAmmoController AmmoController;



    bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }



    public bool Resupplying;

    bool ResupplyOnlyEmpty = true;
    public float ResupplyDistance = 3;



    void DoUpdate()
    {
        var ammoController = AmmoController;
        var respawnBase = RespawnBase;
        var basePosition = respawnBase.RespawnPosition;
        if (Vector3.Distance(basePosition, transform.position) < ResupplyDistance && respawnBase.BaseAlive)
        {
            // ResupplyOnlyEmpty is private and starts true, so a refill is only requested once the
            // ammo has run out.
            if (!ammoController.HasAmmo || !ResupplyOnlyEmpty)
            {
                if (ammoController.CanSupply)
                {
                    // This check runs every tick while in range. Whether a new refill actually
                    // starts depends on the ammo controller's CanSupply.
                    ammoController.SupplyAmmo(ammoController.AmmoCapacity);
                }
            }
        }
    }



    void Update()
    {
        if (!UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    void FixedUpdate()
    {
        if (UseFixedUpdate)
        {
            DoUpdate();
        }
    }



    void Awake()
    {
        ComponentReference.Init(this);
    }
}
