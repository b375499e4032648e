// Stand-in for UnityEngine.Rendering: src/SerialCannonFireController.cs imports the namespace and uses none of
// its types; ShadowCastingMode (the renderers' shadow setting) is the one it is given here.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
