/*
 * Destroys its GameObject Delay seconds after Start, one second by default.
 */
using UnityEngine;

public class TimedObjectDestroy : MonoBehaviour 
{
    public float Delay = 1;
    
    void Start () 
    {
        Destroy(gameObject, Delay);
    }
    
}
