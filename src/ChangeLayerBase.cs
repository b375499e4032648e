using UnityEngine;

/// <summary>
/// Moves the object and its children to LayerName, once (e.g. debris that units no longer hit).
/// </summary>
public abstract class ChangeLayerBase : MonoBehaviour
{
    public string LayerName = "EnvironmentLight";
    private bool LayerChanged = false;

    protected void DoChangeLayer()
    {
        if (LayerChanged)
            return;
        LayerChanged = true;
        int layer = LayerMask.NameToLayer(LayerName);
        foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
            t.gameObject.layer = layer;
    }
}
