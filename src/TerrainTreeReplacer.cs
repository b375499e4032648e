/*
 * Rewrites the terrain's painted trees on Awake so that each tree whose prototype prefab matches a
 * replacement's Source uses the prototype whose prefab is its Dest. The first matching replacement
 * wins for each tree. Changed and unchanged trees are collected into a new list and assigned in
 * one step at the end. If any Dest has no matching prototype, the method logs a warning and
 * returns before assigning, so the terrain keeps its original trees.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TerrainTreeReplacer : MonoBehaviour
{
    public bool Enabled = true;
    public TreeReplacement[] Replacements;

    [ComponentReference]
    private Terrain Terrain;

    private void StartReplacement()
    {
        Terrain terrain = Terrain;
        int sameCount = 0;
        List<TreeInstance> treeInstances = new List<TreeInstance>();
        for(int i = 0; i < terrain.terrainData.treeInstanceCount; i++)
        {
            TreeInstance instance = terrain.terrainData.GetTreeInstance(i);
            TreePrototype proto = terrain.terrainData.treePrototypes[instance.prototypeIndex];
            GameObject go = proto.prefab;
            // Both stay -1 when no replacement matches; a Source match with no Dest prototype
            // leaves destIndex at -1.
            int sourceIndex = -1;
            int destIndex = -1;
            foreach (TreeReplacement replacement in Replacements)
            {
                if(replacement.Source == go)
                {
                    sourceIndex = instance.prototypeIndex;
                    for(int x = 0; x < terrain.terrainData.treePrototypes.Length; x++)
                    {
                        if(terrain.terrainData.treePrototypes[x].prefab == replacement.Dest)
                        {
                            destIndex = x;
                            break;
                        }
                    }
                    break;
                }
            }
            if(sourceIndex >= 0)
            {
                if(destIndex < 0)
                {
                    Debug.LogWarning("Did not find the appropriate tree prototype for some tree replacements. Quitting");
                    return;
                }
                sameCount++;
                instance.prototypeIndex = destIndex;
                treeInstances.Add(instance);
            }
            else
            {
                treeInstances.Add(instance);
            }
        }
        Debug.Log("Trees replaced: " + sameCount);
        // Assigning the whole array replaces all tree instances at once; the count is unchanged
        // and only prototype indices differ.
        terrain.terrainData.treeInstances = treeInstances.ToArray();
    }

    public void Awake()
    {
        ComponentReference.Init(this);
        if (Enabled)
        {
            StartReplacement();
        }
    }
}
