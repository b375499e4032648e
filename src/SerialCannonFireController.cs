/*
 * Fires a SerialWidth × SerialHeight grid of barrels as one timed volley. Fire checks readiness
 * and ammo, resets Reload to zero and queues one shot per barrel, sorted by fire time. Each tick,
 * in Update or in FixedUpdate while SuperSpeed is on, UpdateReload refills Reload only while the
 * queue is empty. UpdateFireQueue then launches every shot that is due through DoFire. DoFire
 * spawns the bullet, applies impulse, spin and recoil, and notifies the fire listeners. The
 * nullable properties report weapon stats and return null when the optional component behind them
 * is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class SerialCannonFireController : MonoBehaviour, ICannonFireController, IWeaponInfo, ITurretFireController, IFireController
{
    public GameObject Cannon;
    public GameObject BulletPrefab;

    /// <summary>
    /// Fraction of reload done, from 0 to 1; the cannon counts as loaded at 0.99 or above.
    /// </summary>
    public float Reload = 0;

    [ComponentReference]
    IDeathController DeathController;

    [ComponentReferenceList]
    IFireListener[] FireListeners;

    [ComponentReferenceList]
    IFireBurstController[] BurstControllers;



    [ComponentReference(Optional = true)]
    IAmmoController AmmoController;

    [ComponentReference]
    IAimController AimController;

    [ComponentReference(Optional = true)]
    IBurstInfo BurstInfo;

    [ComponentReference(Optional = true)]
    ICannonTurnController CannonTurnController;

    [ComponentReference(Optional = true)]
    ICannonVerticalTurnController CannonVerticalTurnController;

    [ComponentReference]
    Rigidbody Rigidbody;

    Queue<SerialFireShot> FireQueue;



    public float ReloadTime = 3;
    public float _MuzzleSpeed = 150; // Preserved for post-war Unity versions compat
    public float _MuzzleSlowDown = 1; // Preserved for post-war Unity versions compat
    public Vector3 _BarrelPosition = new Vector3(0, 0, 0); // Preserved for post-war Unity versions compat
    public Vector3 _BarrelRotation = new Vector3(0, 0, 0); // Preserved for post-war Unity versions compat
    public float BarrelWidth = 0.5f;
    public float BarrelHeight = 0.5f;
    public int SerialWidth = 7;
    public int SerialHeight = 2;
    public float _Inaccuracy = 3; // Preserved fo post-war Unity versions compat
    public float BarrelCaliber = 0.07f;
    public float RiflingTwist = 20;
    public float RecoilForce = 100;
    public float FireDelay = 0.75f;
    public float FireRandomDelay = 1.5f;
    public float SerialShotDelay = 1;



    public bool HideInfo { get { return false; } }



    bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }
    float TimeDelta { get { return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; } }



    public float MuzzleSpeed { get { return _MuzzleSpeed; } }



    public float MuzzleSlowDown { 
        get { return _MuzzleSlowDown; } 
        set { _MuzzleSlowDown = value; }  
    }



    bool IsDead { get { return DeathController.IsDead; } }



    void OnDrawGizmosSelected()
    {
        var direction = BarrelDirection;
        for (var w = 0; w < SerialWidth; w++)
        {
            for (var h = 0; h < SerialHeight; h++)
            {
                var position = GetBarrelPosition(w, h);
                var tp = position + direction * 3;
                Gizmos.DrawLine(position, tp);
                // The two lines draw an arrowhead at the end of each barrel's 3-unit direction
                // line.
                Gizmos.DrawLine(tp, tp + BarrelRotation * Quaternion.Euler(new Vector3(0, 150, 0)) * Vector3.forward * Mathf.Min(1.2f, BarrelWidth * 0.8f));
                Gizmos.DrawLine(tp, tp + BarrelRotation * Quaternion.Euler(new Vector3(0, -150, 0)) * Vector3.forward * Mathf.Min(1.2f, BarrelWidth * 0.8f));
            }
        }
    }



    void UpdateReload()
    {
        if (!IsFiring)
        {
            // Within 0.99 of full, the value snaps to exactly 1. With ReloadTime 3 and a step of
            // 0.02 s, each tick adds about 0.0067, so reloading takes about 2.97 s.
            if (Reload < 0.99f)
            {
                var oldReady = IsReady;
                // Max keeps Reload from going down even if the step is negative.
                Reload = Mathf.Max(Reload, Reload + TimeDelta / ReloadTime);
            }
            else
            {
                Reload = 1;
            }
        }
    }



    public bool IsReady
    {
        get
        {
            var result = Reload >= 0.99f;
            if (!result)
            {
                return result;
            }

            // Every burst controller must allow firing; an empty list leaves the result true.
            foreach (var burstController in BurstControllers)
            {
                result = result && burstController.CanFire();
            }
            return result;
        }
    }



    /// <summary>
    /// Reload is paused while any shot from the last volley is still queued.
    /// </summary>
    public bool IsFiring { get { return !IsDead && FireQueue.Count > 0; } }



    public Vector3 BarrelPosition { get { return Cannon.transform.TransformPoint(_BarrelPosition); } }

    public Vector3 GetBarrelPosition(int w, int h)
    {
        // Barrels are centred on _BarrelPosition in cannon-local space. With SerialWidth 7 and
        // BarrelWidth 0.5, w=0 sits at x=-1.5 and w=6 at x=+1.5. With SerialHeight 2 and
        // BarrelHeight 0.5, h=0 sits at y=-0.25 and h=1 at y=+0.25.
        return Cannon.transform.TransformPoint(_BarrelPosition + new Vector3((w - (SerialWidth - 1) / 2f) * BarrelWidth, (h - (SerialHeight - 1) / 2f) * BarrelHeight, 0));
    }

    /// <summary>
    /// The Euler offset is on the left, so it is applied after the cannon's rotation, about world
    /// axes.
    /// </summary>
    Quaternion BarrelRotation { get { return Quaternion.Euler(_BarrelRotation) * Cannon.transform.rotation; } }

    public Vector3 BarrelDirection { get { return BarrelRotation * Vector3.forward; } }



    public float Inaccuracy
    {
        get { return _Inaccuracy; }
        private set { _Inaccuracy = value; }
    }

    public void SetInaccuracy(float inaccuracy)
    {
        if (IsDead)
        {
            return;
        }

        this.Inaccuracy = inaccuracy;
    }



    float GetBulletForce(GameObject bullet)
    {
        var rigidbody = bullet.GetComponent<Rigidbody>();
        // The impulse is scaled by mass, so the bullet's velocity change equals MuzzleSpeed ×
        // MuzzleSlowDown; the defaults give 150.
        return MuzzleSpeed * MuzzleSlowDown * rigidbody.mass;
    }

    float GetBulletTorque(GameObject bullet)
    {
        var rigidbody = bullet.GetComponent<Rigidbody>();
        // With the defaults this is 150 / (20 × 0.07) ≈ 107.
        var rps = MuzzleSpeed * MuzzleSlowDown / (RiflingTwist * BarrelCaliber);
        var barrelRadius = bullet.GetComponent<CapsuleCollider>().radius;
        // Spin impulse grows with muzzle speed and shrinks with longer rifling twist or wider
        // caliber.
        return (rps * Mathf.PI) * rigidbody.mass * barrelRadius * barrelRadius;
    }



    public float? StrikingRange { get { return AimController.StrikingDistance; } }

    IBulletInfo BulletInfo { get { return BulletPrefab.GetComponent<IBulletInfo>(); } }

    public float DamageAmount { get { return BulletInfo.DamageAmount; } }
    public float? DamageRange { get { return BulletInfo.DamageRange; } }
    /// <summary>
    /// Counts one volley per ReloadTime: a 3 s reload gives 20. The reload is floored at one
    /// physics step so the division stays finite.
    /// </summary>
    public float? FireRPM { get { return 60f / Mathf.Max(ReloadTime, Time.fixedDeltaTime); } }
    public float? BurstInterval { get { return BurstInfo != null ? BurstInfo.BurstInterval : (float?)null; } }
    public int? BurstLength { get { return BurstInfo != null ? BurstInfo.BurstLength : (int?)null; } }
    public int? AmmoCapacity { get { return AmmoController != null ? AmmoController.AmmoCapacity : (int?)null; } }
    public bool AmmoResupply { get { return AmmoController != null ? AmmoController.CanSupply : false; } }
    public float? HorizontalTurnSpeed { get { var controller = CannonTurnController; return controller != null ? controller.TurnSpeed : (float?)null; } }
    public float? VerticalTurnSpeed { get { var controller = CannonVerticalTurnController; return controller != null ? controller.TurnSpeed : (float?)null; } }
    public ArmourPiercingIdent? ArmourPiercing_ { get { return BulletInfo.ArmourPiercing_; } }



    void DoFire(int w, int h)
    {
        if (this.gameObject == null || this.IsDead)
        {
            return;
        }

        var sourcePosition = GetBarrelPosition(w, h);
        var bulletGo = (GameObject)Instantiate(BulletPrefab, sourcePosition, BarrelRotation * BulletPrefab.transform.rotation);
        var bulletRigidbody = bulletGo.GetComponent<Rigidbody>();

        var fireDirection = BarrelDirection;
        // The error is picked at random per shot, within ±Inaccuracy/2 degrees of pitch and yaw.
        // An Inaccuracy of 3 allows up to ±1.5°.
        var inaccuracyRotation = Quaternion.Euler(
            UnityEngine.Random.Range(-Inaccuracy / 2, Inaccuracy / 2),
            UnityEngine.Random.Range(-Inaccuracy / 2, Inaccuracy / 2),
            0);
        // The error rotation sits on the right, so it tilts the shot relative to the barrel's own
        // axes.
        fireDirection = (BarrelRotation * inaccuracyRotation * Vector3.forward).normalized;

        var bulletForce = GetBulletForce(bulletGo);
        var bulletTorque = GetBulletTorque(bulletGo);
        // The spin computed above far exceeds the Rigidbody's default angular-speed cap. The cap
        // is raised to 20π×200 ≈ 12566 rad/s so the spin is not cut short.
        bulletRigidbody.maxAngularVelocity = 20 * Mathf.PI * 200;
        bulletRigidbody.AddForce(fireDirection * bulletForce, ForceMode.Impulse);
        // The torque lies along the flight direction, so the bullet spins about its direction of
        // travel.
        bulletRigidbody.AddTorque(fireDirection * bulletTorque, ForceMode.Impulse);

        var bulletOrigin = bulletGo.GetComponent<BulletOrigin>();
        if (bulletOrigin == null)
        {
            bulletOrigin = bulletGo.AddComponent<BulletOrigin>();
        }
        // Records which unit fired the bullet, on the bullet's existing or newly added
        // BulletOrigin.
        bulletOrigin.Origin = this.gameObject;

        // Recoil is applied once per bullet, so a full 7×2 volley pushes the firing body 14 times.
        Rigidbody.AddForce(fireDirection * -RecoilForce, ForceMode.Impulse);

        foreach (var listener in FireListeners)
        {
            listener.OnFire(bulletGo);
        }
    }



    public void Fire()
    {
        if (IsReady && !IsDead)
        {
            var ammoController = AmmoController;
            // A missing ammo controller means unlimited ammo. Otherwise one round is spent per
            // whole volley, not per barrel.
            if (ammoController == null || ammoController.UseAmmo())
            {
                Reload = 0;

                // Shot index = w × SerialHeight + h. Its time is FireDelay + SerialShotDelay ×
                // index, plus a random 0 to FireRandomDelay. With the defaults, index 13 fires
                // 13.75 s to 15.25 s after Fire.
                var shots = new SerialFireShot[SerialWidth*SerialHeight];
                for (int w = 0; w < SerialWidth; w++)
                {
                    for (int h = 0; h < SerialHeight; h++)
                    {
                        shots[w * SerialHeight + h] = new SerialFireShot
                        {
                            Time = Time.time + FireDelay + SerialShotDelay * (w * SerialHeight + h) + UnityEngine.Random.Range(0, FireRandomDelay),
                            W = w,
                            H = h,
                        };
                    }
                }
                // The random jitter can swap neighbouring shots, so the array is sorted.
                // UpdateFireQueue relies on ascending order because it stops at the first shot
                // that is not yet due.
                Array.Sort(shots, (a, b) => a.Time.CompareTo(b.Time));

                // Drops entries from the front of the queue while their time is not earlier than
                // the new volley's first shot.
                while (FireQueue.Count > 0 && FireQueue.Peek().Time >= shots[0].Time)
                {
                    FireQueue.Dequeue();
                }

                for (int i = 0; i < shots.Length; i++)
                {
                    FireQueue.Enqueue(shots[i]);
                }
            }
        }
    }



    struct SerialFireShot
    {
        public float Time;
        public int W;
        public int H;
    }

    void UpdateFireQueue()
    {
        // Launches every shot that is due in the same tick, so several barrels can fire in one
        // frame.
        while (FireQueue.Count > 0 && FireQueue.Peek().Time <= Time.time)
        {
            var fire = FireQueue.Dequeue();
            DoFire(fire.W, fire.H);
        }
    }



    void DoUpdate()
    {
        // A dead cannon neither reloads nor fires; its queued shots stay in the queue.
        if (IsDead)
        {
            return;
        }

        UpdateReload();
        UpdateFireQueue();
    }



    void FixedUpdate()
    {
        if (UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    void Update()
    {
        if (!UseFixedUpdate)
        {
            DoUpdate();
        }
    }



    void Start()
    {
        // Starting at a random reload level staggers the first volleys of cannons spawned
        // together.
        Reload = UnityEngine.Random.Range(0f, 1f);
    }

    void Awake()
    {
        ComponentReference.Init(this);

        // The queue is created here, so IsFiring and Fire must not be used before Awake.
        FireQueue = new Queue<SerialFireShot>();
    }

    public void CeaseFire()
    {
    }
}
