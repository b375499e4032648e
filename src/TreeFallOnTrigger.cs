/*
 * Makes a tree fall when a trigger or collision comes from a layer in Layers. The fall controller
 * is looked up on each hit, on the root object when UseRoot is set, or else on this object.
 */
using UnityEngine;

public class TreeFallOnTrigger : MonoBehaviour
{
    public bool UseRoot = true;
    public LayerMask Layers;

    private ITreeFallController TreeFallController {
        get {
            GameObject g = gameObject;
            if (UseRoot)
                g = g.transform.root.gameObject;
            return g.GetComponent<ITreeFallController>();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if ((1 << other.gameObject.layer & Layers) != 0)
            TreeFallController.TreeFall();
    }

    void OnCollisionEnter(Collision collision)
    {
        if ((1 << collision.collider.gameObject.layer & Layers) != 0)
            TreeFallController.TreeFall();
    }
}
