/*
 * During Awake, registers each entry's PrefabRef with the ParticleManager under every tag and
 * every size in the entry's range.
 */
using UnityEngine;

public class RegisterParticle : MonoBehaviour {

    [ComponentReference]
    ParticleManager ParticleManager;

    public Entry[] Entries;

    void StartRegister() {
        foreach (var entry in Entries) {
            foreach (var tag in entry.Tags) {
                // Inclusive: MinSize 1 and MaxSize 3 register sizes 1, 2 and 3; MinSize above
                // MaxSize registers nothing.
                for (int i = entry.MinSize; i <= entry.MaxSize; i++) {
                    ParticleManager.RegisterParticle(tag, i, entry.PrefabRef);
                }
            }
        }
    }

    void Awake() {
        ComponentReference.Init(this);
        StartRegister();
    }


    [System.Serializable]
    public class Entry {
        public ParticleTag[] Tags;
        public int MinSize;
        public int MaxSize;
        public PrefabRef PrefabRef;
    }
}
