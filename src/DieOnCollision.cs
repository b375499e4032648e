/*
 * Kills a plane on hard impacts, except when it is close to the ground and upright. It also kills
 * it on contact with objects whose root tag is in Tags. On the first collision with a
 * terrain-tagged root, it swaps terrain trees near the contact for real ones.
 */
using System;
using UnityEngine;

public class DieOnCollision : MonoBehaviour
{
    public string[] Tags;
    public float MinVelocity = 50;
    public float MinMass = 100;
    public bool ReplacedTrees = false;

    [ComponentReference]
    private IDeathController DeathController;

    [ComponentReference]
    private IPlaneController PlaneController;

    void Awake()
    {
        ComponentReference.Init(this);
    }

    void OnCollisionEnter(Collision collision)
    {
        GameObject gameObject = collision.gameObject;
        Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
        // Objects without a rigidbody skip the mass check and can always count as a hard impact.
        if (rigidbody != null)
        {
            if (rigidbody.mass < MinMass)
            {
                // small rigidbodys should not make the plane explode
                return;
            }
        }
        // Multiplying by 3.6 converts metres per second to kilometres per hour, so a MinVelocity
        // of 50 means about 13.9 m/s.
        if (collision.relativeVelocity.magnitude * 3.6f > MinVelocity)
        {
            // A fast impact is survived only when altitude is at most 5 and the up vector is
            // within about 37 degrees of vertical (dot product of 0.8 or more).
            if(PlaneController.Altitude > 5 || Vector3.Dot(transform.up, Vector3.up) < 0.8f)
            {
                DeathController.Die();
            }
        }
        // Tags are compared on the root of the hit object's hierarchy, not on the collider itself.
        GameObject terrainObject = gameObject.transform.root.gameObject;

        // Swaps terrain trees for real ones near the impact point on the first terrain contact
        // only.
        if (!ReplacedTrees && terrainObject.tag == "Terrain")
        {
            ReplacedTrees = true;
            TerrainTreeController treeController = Terrain.activeTerrain.GetComponent<TerrainTreeController>();
            if (treeController != null)
            {
                treeController.ReplaceWithRealTrees(collision.contacts[0].point, 8f);
            }
        }

        // A tagged root kills the plane whatever the speed, so Die can run twice in one collision.
        if (Array.IndexOf(Tags, terrainObject.tag) != -1)
        {
            DeathController.Die();
        }
    }
}
