/*
 * Fires a one-time fall notice: the first TreeFall call sets the flag and tells every
 * ITreeFallListener found on this GameObject in Awake, and later calls return at once.
 */
using UnityEngine;

public class TreeFallController : MonoBehaviour, ITreeFallController
{
    public bool _AlreadyFallen = false;
    private ITreeFallListener[] TreeFallListeners;

    public bool AlreadyFallen
    {
        get
        {
            return _AlreadyFallen;
        }
        private set
        {
            _AlreadyFallen = value;
        }
    }

    public void TreeFall()
    {
        if (AlreadyFallen)
            return;
        AlreadyFallen = true;
        foreach (ITreeFallListener listener in TreeFallListeners)
            listener.OnTreeFall();
    }

    private void Awake()
    {
        TreeFallListeners = gameObject.GetComponents<ITreeFallListener>();
    }
}
