// Stand-in for UnityEngine (animation): Animator keeps its parameters and records triggers; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        // A trigger is a bool that stays set (no state machine consumes it here).
        public void SetTrigger(string name) { m_Bools[name] = true; }
        // Rebinding returns the animated values to their defaults; parameters are kept, as in the engine.
        public void Rebind() { }
    }
}
