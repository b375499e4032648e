/*
 * Each frame sets the emission colour of child renderers to LoadedColor scaled by the squared
 * reload progress of the ForceFieldFireController, skipping renderers whose own GameObject is
 * listed in ExcludeObjects.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeColorOnReload : MonoBehaviour {
    [ComponentReferenceList(InChildren=true)]
    Renderer[] Renderers;
    [ComponentReference]
    ForceFieldFireController ForceFieldFireController;
    public Color LoadedColor;
    public GameObject[] ExcludeObjects;
    HashSet<GameObject> ExcludeObjectSet;
        
    void Update() {
        Color c = LoadedColor;
        float t = Mathf.Clamp01(this.ForceFieldFireController.ReloadProgress);
        // Squaring makes the glow rise late: progress 0.5 gives 25% brightness.
        t = t * t;
        c.r *= t;
        c.g *= t;
        c.b *= t;
        c.a = 0f;
        for (int i = 0; i < this.Renderers.Length; i++) {
            var r = this.Renderers[i];
            // Only exact GameObject matches are skipped, not their children.
            if (this.ExcludeObjectSet.Contains(r.gameObject)) {
                continue;
            }
            r.material.SetColor("_EmissionColor", c);
        }
    }

    void Awake() {
        ComponentReference.Init(this);
        // The set is built here so it exists before the first Update.
        this.ExcludeObjectSet = new HashSet<GameObject>(this.ExcludeObjects);
    }
}
