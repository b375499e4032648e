/*
 * Repairs a unit some time after it becomes immobilized. A coroutine waits RepairDelay, calls
 * Repairing on the IRepairable, waits RepairTime and then calls Repair. With the defaults the unit
 * is repaired 15 seconds after the event.
 */
using UnityEngine;
using System.Collections;

// -------------------------------------------------------------------
// <summary> Repair after immobilized. </summary>
public class RepairOnImmobilize : MonoBehaviour, IImmobilizeListener
{
    // ---------------------------------------------------------------
    public float RepairDelay = 5.0f;
    public float RepairTime = 10.0f;
    private bool IsRepairing;

    // interface components
    [ComponentReference] private IRepairable Repairable;

    // ---------------------------------------------------------------

    // do repair delay
    private System.Collections.IEnumerator DoRepairDelay()
    {
        // The flag stays set across both waits, so further immobilize signals during that time
        // don't start a second timer.
        IsRepairing = true;
        yield return new WaitForSeconds(RepairDelay);
        Repairable.Repairing();
        
        yield return new WaitForSeconds(RepairTime);
        Repairable.Repair();
        IsRepairing = false;
    }

    
    // ===============================================================

    void IImmobilizeListener.OnImmobilized(bool value)
    {
        // Only the true signal starts a repair. The false signal that Repair itself sends out is
        // ignored.
        if(value)
        {
            if (IsRepairing)
                return ;
            StartCoroutine(this.DoRepairDelay());
        }
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
