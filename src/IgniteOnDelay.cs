/*
 * After Delay seconds, ignites the flammable component on this object with Amount and Piercing,
 * and then does so again every Delay seconds while Repeat is true.
 */
using UnityEngine;
using System.Collections;

public class IgniteOnDelay : MonoBehaviour
{
    public float Amount = 30;
    public ArmourPiercingIdent Piercing;
    [ComponentReference]
    private IFlammable Flammable;
    public float Delay = 2.0f;
    public bool Repeat = true;

    IEnumerator DoIgnite()
    {
        // isFirst ensures at least one ignition even when Repeat is false. Repeat is checked again
        // after each ignition, so clearing it stops the loop after the next one.
        bool isFirst = true;
        while(isFirst || Repeat)
        {
            isFirst = false;

            yield return new WaitForSeconds(Delay);

            Flammable.Ignite(gameObject, Amount, Piercing);
        }
    }

    void Start()
    {
        StartCoroutine(DoIgnite());
    }

    void Awake()
    {
        // Called in Awake, so the reference is set up before the coroutine started in Start uses
        // it.
        ComponentReference.Init(this);
    }
}
