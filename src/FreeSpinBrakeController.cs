/*
 * Holds one brake value, settable until death and set to 1 on death, and copies it to every listed
 * free-spin wheel each physics step.
 */
using UnityEngine;

public class FreeSpinBrakeController : MonoBehaviour, IGroundBrakeController, IDeathListener, IBrakeController {
    public float _Brake;
    public FreeSpinWheelCollider[] Wheels;

    [ComponentReference]
    private IDeathController DeathController;

    public float Brake { get { return _Brake; } private set { _Brake = value; } }


    private void UpdateBrake() {
        foreach (FreeSpinWheelCollider freeSpinWheelCollider in Wheels) {
            freeSpinWheelCollider.Brake = Brake;
        }
    }

    private void FixedUpdate() {
        UpdateBrake();
    }

    public void SetBrake(float brake) {
        if (DeathController.IsDead) return;
        Brake = brake;
    }

    void IDeathListener.OnDeath () {
        Brake = 1f;
    }

    private void Awake () { ComponentReference.Init(this); }
}
