/*
 * Inspector attribute carrying a name string and a mutable dirty flag for whatever code reads it.
 */
namespace UnityEngine.PostProcessing {
    public sealed class GetSetAttribute : PropertyAttribute
    {
        public readonly string name;
        public bool dirty;

        public GetSetAttribute(string name)
        {
            this.name = name;
        }
    }
}
