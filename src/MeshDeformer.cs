using UnityEngine;

/// <summary>
/// Shows an object's deformable mesh once it is hit or falls. It starts disabled; the first hit enables it
/// and calls SwitchRenderer, which hides the static MeshRenderer and shows the SkinnedMeshRenderer whose
/// blend shape the deformations (WreckMeshDeformation, BurntTreeMeshDeformation) drive.
/// </summary>
public class MeshDeformer : MonoBehaviour
{
    public MeshRenderer StaticRenderer;
    public SkinnedMeshRenderer DeformableRenderer;

    public void SwitchRenderer()
    {
        if (StaticRenderer != null)
            StaticRenderer.enabled = false;
        if (DeformableRenderer != null)
            DeformableRenderer.enabled = true;
    }

    void Awake()
    {
        enabled = false;
        if (StaticRenderer == null)
            StaticRenderer = GetComponent<MeshRenderer>();
        if (DeformableRenderer == null)
            DeformableRenderer = GetComponent<SkinnedMeshRenderer>();
    }
}
