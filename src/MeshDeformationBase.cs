using UnityEngine;

/// <summary>
/// Blends a mesh toward its deformed shape by _DeformationAmount (0 to 1, tweened by the callers): the
/// amount drives the first blend shape of the SkinnedMeshRenderer on the same object while enabled.
/// </summary>
public abstract class MeshDeformationBase : MonoBehaviour
{
    public float _DeformationAmount = 0f;
    private bool DeformationEnabled = true;
    private SkinnedMeshRenderer Renderer;

    public float DeformationAmount
    {
        get { return _DeformationAmount; }
    }

    /// <summary>
    /// Off freezes the shape (a part flying off keeps the shape it had).
    /// </summary>
    public void SetDeformationEnabled(bool on)
    {
        DeformationEnabled = on;
    }

    protected virtual float CurrentAmount()
    {
        return _DeformationAmount;
    }

    void LateUpdate()
    {
        if (!DeformationEnabled || Renderer == null)
            return;
        Renderer.SetBlendShapeWeight(0, CurrentAmount() * 100f);
    }

    void Awake()
    {
        Renderer = GetComponent<SkinnedMeshRenderer>();
    }
}
