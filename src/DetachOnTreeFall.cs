/*
 * On a tree-fall notification, makes the Rigidbody non-kinematic so physics moves it; Awake runs
 * ComponentReference.Init beforehand.
 */
using UnityEngine;

public class DetachOnTreeFall : MonoBehaviour, ITreeFallListener
{
    [ComponentReference]
    Rigidbody Rigidbody;

    #region ITreeFallListener implementation

    void ITreeFallListener.OnTreeFall ()
    {
        Rigidbody.isKinematic = false;
    }

    #endregion

    #region Initialization

    void Awake()
    {
        ComponentReference.Init(this);
    }

    #endregion
}
