/*
 * While the unit is within RepairDistance of its respawn position and Repairable.CanRepair holds,
 * starts a coroutine that calls Repairing, waits Delay seconds and calls Repair. The check runs in
 * FixedUpdate when SuperSpeed is on and in Update otherwise, so it happens once per tick either
 * way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RepairInBase : MonoBehaviour {

    public float RepairDistance = 40.0f;
    public float Delay = 2.0f;


    [ComponentReference]
    IRespawnBase RespawnBase;
    [ComponentReference]
    IRepairable Repairable;

    bool UseFixedUpdate {
        get { return GameSpeedManager.Instance.SuperSpeed; }
    }

    IEnumerator RepairAfterDelay() {
        Repairable.Repairing();
        yield return new WaitForSeconds(Delay);
        Repairable.Repair();
    }

    void DoUpdate() {
        if (RespawnBase != null) {
            var dist = Vector3.Distance(transform.position, RespawnBase.RespawnPosition);
            if (dist < RepairDistance && Repairable.CanRepair) {
                StartCoroutine(RepairAfterDelay());
            }
        }
    }

    void FixedUpdate() {
        if (UseFixedUpdate)
            DoUpdate();
    }

    void Update() {
        if (!UseFixedUpdate)
            DoUpdate();
    }

    void Awake() {
        ComponentReference.Init(this);
    }

}
