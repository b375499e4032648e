using UnityEngine;
using System;

/// <summary>
/// Used to give all particle systems random seeds, so that when multiple identical particle effects are instantiated it doesn't go out of sync.
/// </summary>
public class ParticleRandomSeed : MonoBehaviour
{
    /// <summary>
    /// Shared static generator, so objects seeded in the same frame still get different seeds.
    /// </summary>
    private static System.Random Rnd = new System.Random();

    private void Recur(GameObject g)
    {
        ParticleSystem particleSystem = g.GetComponent<ParticleSystem>();

        if (particleSystem != null)
        {
            // Next() is non-negative, so the cast to UInt32 never wraps.
            particleSystem.randomSeed = (UInt32)Rnd.Next();
        }
        // Recursion covers nested particle systems at any depth.
        foreach (Transform child in g.transform)
        {
            this.Recur(child.gameObject);
        }
    }

    void Awake()
    {
        Recur(this.gameObject);
    }
}
