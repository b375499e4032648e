/*
 * Clears trees and rocks from the ground a newly map-spawned unit occupies. Over the entry's
 * footprint, in cells scaled by the separations, it asks the terrain's TerrainTreeController to
 * replace nearby terrain trees with real trees. It then destroys the whole hierarchy of each
 * Environment-layer object tagged Tree or Rock whose collider overlaps the footprint box.
 */
using System;
using UnityEngine;

public class SpawnEraseTrees : MonoBehaviour, IMapSpawnExtension
{
    public GameObject TerrainObject;
    public float WidthSeparation = 5.0f;
    public float DepthSeparation = 5.0f;

    TerrainTreeController TerrainTreeController
    {
        get { return TerrainObject.GetComponent<TerrainTreeController>(); }
    }

    void IMapSpawnExtension.OnNewSpawn(GameObject spawn, SpawnMap.Entry entry)
    {
        float width = entry.Width;
        float depth = entry.Height;

        // Fighter planes and dive bombers clear one extra cell on every side.
        if (entry.UnitIdent.UnitType == UnitType.FighterPlane ||
            entry.UnitIdent.UnitType == UnitType.DiveBomber)
        {
            width += 2;
            depth += 2;
        }

        // Cells are one apart around the spawn: width 2 visits -1, 0, 1 and width 3 visits -1.5,
        // -0.5, 0.5, 1.5.
        for (float x = -width / 2; x < width / 2 + 0.5f; x++)
            for (float z = -depth / 2; z < depth / 2 + 0.5f; z++)
                this.TerrainTreeController.ReplaceWithRealTrees(
                    spawn.transform.position  + new Vector3(x * WidthSeparation, 0, z * DepthSeparation),
                    Mathf.Max(WidthSeparation, DepthSeparation) * 1.5f
                );

        // The box measures width*WidthSeparation by depth*DepthSeparation and is 40 units tall,
        // turned with the spawn and including triggers.
        Collider[] allColliders = Physics.OverlapBox(
            spawn.transform.position,
            new Vector3(width * WidthSeparation / 2, 20, depth * DepthSeparation / 2),
            spawn.transform.rotation,
            1 << LayerMask.NameToLayer("Environment"),
            QueryTriggerInteraction.Collide
            );

        foreach (Collider collider in allColliders)
        {
            GameObject root = collider.gameObject.transform.root.gameObject;
            if (root.tag == "Tree" || root.tag == "Rock")
                Destroy(root);
        }
    }
}
