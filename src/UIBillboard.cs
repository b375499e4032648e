using UnityEngine;

/// <summary>
/// Keeps its UI element at the screen position of target's position plus AnchorOffset, seen by the
/// main camera; the element goes when its target does.
/// </summary>
public class UIBillboard : MonoBehaviour
{
    public Vector3 AnchorOffset;
    public GameObject target;

    public void Init()
    {
        UpdatePosition();
    }

    void LateUpdate()
    {
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        Camera camera = Camera.main;
        if (camera == null || target == null)
            return;
        transform.position = camera.WorldToScreenPoint(target.transform.position + AnchorOffset);
    }
}
