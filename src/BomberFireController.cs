/*
 * Drops bombs from a point fixed relative to the unit. A shot is gated by reload progress, death
 * state and optional ammo. Fire spawns the bomb prefab at that point, gives it the unit's current
 * velocity and passes the new bomb to every fire listener. The weapon statistics are read from the
 * bomb prefab and the aim controller.
 */
using UnityEngine;

public class BomberFireController : MonoBehaviour, IBomberFireController, IWeaponInfo, IFireController
{
    public GameObject BombPrefab;

    public Vector3 _BombAnchor;

    public Vector3 BombAnchor
    {
        get
        {
            // _BombAnchor is local; TransformPoint moves it with the unit's position, rotation and
            // scale.
            return transform.TransformPoint(_BombAnchor);
        }
    }

    public float ReloadTime = 3;
    public float Reload = 0;

    private bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }

    float TimeDelta
    {
        get
        {
            // With SuperSpeed on, reload advances by the fixed step instead of the frame delta.
            return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime;
        }
    }

    [ComponentReference]
    IDeathController DeathController;

    [ComponentReference]
    Rigidbody Rigidbody;

    [ComponentReference]
    IAmmoController AmmoController;

    [ComponentReferenceList]
    IFireListener[] FireListeners;

    public void Fire()
    {
        if (!IsReady)
            return;

        if (DeathController.IsDead)
            return;

        // No ammo controller means unlimited bombs. UseAmmo is called only after the ready and
        // death checks pass, so a rejected shot spends no ammo.
        var ammoController = AmmoController;
        if (ammoController != null && !ammoController.UseAmmo())
            return;

        Reload = 0;
        var bomb = GameObject.Instantiate(BombPrefab, BombAnchor, transform.rotation) as GameObject;
        var bombRigidBody = bomb.GetComponent<Rigidbody>();

        // VelocityChange ignores the bomb's mass, so the bomb is launched at the carrier's
        // velocity.
        bombRigidBody.AddForce(Rigidbody.velocity, ForceMode.VelocityChange);

        foreach (var fireListener in FireListeners)
            fireListener.OnFire(bomb);
    }

    void OnDrawGizmosSelected()
    {
        DebugExtension.DrawPoint(BombAnchor, 1);
    }

    private bool CanReload
    {
        get
        {
            var ammoController = AmmoController;
            return ammoController == null || ammoController.HasAmmo;
        }
    }

    void UpdateReload()
    {
        if (!CanReload)
            return;

        // With ReloadTime 3 and a 0.02 step, each call adds about 0.0067, so 0.99 is reached after
        // about 149 calls (near 3 seconds) and the value is then snapped to exactly 1.
        if (Reload < 0.99f)
        {
            Reload = Mathf.Max(Reload, Reload + TimeDelta / ReloadTime);
        }
        else
        {
            Reload = 1;
        }
    }

    void FixedUpdate()
    {
        if (UseFixedUpdate)
            UpdateReload();
    }

    void Update()
    {
        if (!UseFixedUpdate)
            UpdateReload();
    }

    /// <summary>
    /// The 0.99 threshold matches the point at which UpdateReload snaps the value to 1.
    /// </summary>
    public bool IsReady { get { return Reload >= 0.99f; } }

    public bool HideInfo { get { return false; } }

    public float? StrikingRange { get { return AimController.StrikingDistance; } }

    IBulletInfo BulletInfo { get { return BombPrefab.GetComponent<IBulletInfo>(); } }

    public float DamageAmount { get { return BulletInfo.DamageAmount; } }

    public float? DamageRange { get { return BulletInfo.DamageRange; } }

    /// <summary>
    /// Rate, burst and turn values are null because this weapon reports no continuous fire or
    /// turret.
    /// </summary>
    public float? FireRPM { get { return null; } }
    public float? BurstInterval { get { return null; } }
    public int? BurstLength { get { return null; } }

    public int? AmmoCapacity { get { return AmmoController?.AmmoCapacity; } }

    /// <summary>
    /// With no ammo controller, resupply is reported as available.
    /// </summary>
    public bool AmmoResupply { get { return AmmoController?.CanSupply ?? true; } }

    public float? HorizontalTurnSpeed { get { return null; } }
    public float? VerticalTurnSpeed { get { return null; } }

    public bool IsFiring { get { return false; } }

    public void CeaseFire()
    {
    }

    [ComponentReference]
    IAimController AimController;

    public ArmourPiercingIdent? ArmourPiercing_ { get { return BulletInfo.ArmourPiercing_; } }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
