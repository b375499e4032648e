/*
 * Receives physics collisions for a bullet and turns each first contact with a new object into a
 * bullet hit. A hit records the first root object struck. It then calls the
 * IBulletCollisionListener components of the hit object, followed by those on the bullet itself,
 * which are cached in Awake. With MultiHit false only the first collision counts; with it true,
 * every new object is reported once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// For controlling the bullet collision and informing any bullet collision listeners about the collision
/// </summary>
public class BulletCollisionController : MonoBehaviour, IBulletController
{
    public bool AlreadyHit { get; private set; }                //Hit something with this bullet before 
    public bool MultiHit = true;                                // Whether multi-hits are allowed (penetration through objects, the first one being something that the bullet can pass through)
    public GameObject FirstHitTarget { get; set; }              // Get and set the first object that was hit

    private HashSet<GameObject> HitObjects;                     // All objects that have ever been hit
    private IBulletCollisionListener[] CollisionListeners;      // Cache me some collision listeners to inform

    // Inform the listeners that something was hit
    private void Hit(Collision collision)
    {
        // Remember what was hit, in case someone cares
        if (!AlreadyHit)
            FirstHitTarget = collision.collider.gameObject.transform.root.gameObject;

        // FirstHitTarget is set only before this flag is raised, so it keeps the root of the first
        // object hit.
        AlreadyHit = true;

        // Inform the hit game object's listeners
        IBulletCollisionListener[] bcls = collision.gameObject.GetComponents<IBulletCollisionListener>();

        // Each collided object is recorded, so later contacts with it are ignored in
        // OnCollisionEnter.
        HitObjects.Add(collision.gameObject);

        // Inform all listeners
        foreach (var l in bcls)
        {
            l.OnBulletCollision(collision);
        }

        // Inform my listeners
        foreach (var l in CollisionListeners)
        {
            l.OnBulletCollision(collision);
        }

    }

    #region Unity components
    void OnCollisionEnter(Collision collision)
    {
        // Check whether we haven't hit this before
        if (HitObjects.Contains(collision.gameObject))
            return;

        // Check that we haven't hit yet or that we have permission to mulithit
        if (!AlreadyHit || MultiHit)
            Hit(collision);
    }
    #endregion

    #region Component lifetime
    void Awake()
    {
        HitObjects = new HashSet<GameObject>();

        // Cached once, so listeners added to the bullet after Awake are not informed.
        CollisionListeners = gameObject.GetComponents<IBulletCollisionListener>();
    }

    #endregion
}
