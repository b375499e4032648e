/*
 * Makes the tree fall when an explosion is reported to this object.
 */
using UnityEngine;

public class TreeFallOnExplosion : MonoBehaviour, IExplosionListener
{
    [ComponentReference]
    private ITreeFallController TreeFallController;

    void IExplosionListener.OnExplosion(Vector3 position)
    {
        TreeFallController.TreeFall();
    }

    private void Awake()
    {
        ComponentReference.Init(this);
    }
}
