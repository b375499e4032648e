using UnityEngine;

/// <summary>
/// The component that draws a distant object as an imposter; it owns the object's ImposterTexture.
/// </summary>
public class ImposterProxy : MonoBehaviour
{
}
