/*
 * Applies a fixed damage amount and piercing type when its bullet hits something, calling
 * AddDamage on every IDamageable component of the hit object. Each hit root object is damaged at
 * most once per bullet. The shooter can be skipped through the BulletOrigin on the same bullet. It
 * also reports its damage and piercing for bullet info display, with no damage range.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;

/// <summary>
/// On collision, add damage to those objects that we hit, assuming their Damageable component allows it.
/// </summary>
public class AddDamageOnBulletCollision : MonoBehaviour, IBulletCollisionListener, IAddDamageController, IBulletInfo
{
    [FormerlySerializedAs("DamageAmount")]
    public float _DamageAmount = 500;                               // How much damage to do
    public ArmourPiercingIdent Piercing = ArmourPiercingIdent.STANDARD;      // Add damage piercing

    public bool SkipBulletOrigin = false;                           // Skip collisions with bullet origin

    private BulletOrigin BulletOrigin;                              // Bullet origin
    private HashSet<GameObject> AlreadyDamaged;                     // Already damaged game objects. We only want to damage once

    // Bullet range for bullet info display
    public bool HasRange { get { return false; } }
    public float DamageRange { get { throw new System.ArgumentException(); } }
    public float DamageAmount { get { return _DamageAmount; } private set { _DamageAmount = value; } }

    // For bullet info display
    float IBulletInfo.DamageAmount { get { return DamageAmount; } }
    float? IBulletInfo.DamageRange { get { return (float?)null; } }
    public ArmourPiercingIdent? ArmourPiercing_ { get { return Piercing; } }

    // Let other add damage on bullet collision controllers reset the damage amount of this bullet
    public void SetDamageAmount(float amount)
    {
        // The new amount applies to later hits only; targets already in AlreadyDamaged are not hit
        // again.
        DamageAmount = amount;
    }

    // Apply damage on collision
    void IBulletCollisionListener.OnBulletCollision(Collision collision)
    {
        BulletOrigin bo = BulletOrigin;
        GameObject ho = collision.gameObject;
        // The roots are compared, so a hit on any child collider of the shooter is skipped.
        if (SkipBulletOrigin && bo != null && bo.Origin == ho.transform.root.gameObject)
            return;

        // Keyed by root object, so a second collider of the same unit is not damaged again by this
        // bullet.
        GameObject target = ho.transform.root.gameObject;
        if (AlreadyDamaged.Contains(target))
            return;

        // Mark this target as already damaged
        AlreadyDamaged.Add(target);

        // Loop through this object's IDamageables and add damage
        IDamageable[] ds = ho.GetComponents <IDamageable>();
        // Damage goes to the IDamageable components on the hit object itself, not on its root.
        foreach (var d in ds)
            d.AddDamage(DamageAmount, Piercing);
    }

    #region Component lifetime
    void Awake()
    {
        BulletOrigin = gameObject.GetComponent<BulletOrigin>();
        AlreadyDamaged = new HashSet<GameObject>();
    }
    #endregion
}
