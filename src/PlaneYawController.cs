/*
 * Each physics step turns the plane about its own up axis. The torque is built from YawAmount,
 * MaxYawTorque, the squared ratio of Speed to BaseSpeed, and how well velocity lines up with the
 * aero forward direction. The death and immobilize listeners reset YawAmount to zero.
 */
using UnityEngine;

public class PlaneYawController : MonoBehaviour, IPlaneYawController, IDeathListener, IImmobilizeListener {


    public float MaxYawTorque = 5000.0f;
    public float MaxSpeed = 150.0f;
    /// <summary>
    /// Public so Unity serializes it; outside the class the YawAmount property exposes it
    /// read-only.
    /// </summary>
    public float _YawAmount;

    public float YawAmount {
        get { return _YawAmount; }
        private set { _YawAmount = value; }
    }

    void UpdateYaw() {

        var aeroController = AeroController;
        var planeController = PlaneController;
        var speedAmount = planeController.Speed / planeController.BaseSpeed;
        // At Speed 75 and BaseSpeed 150 the speed factor is 0.25; the dot product weakens the
        // torque when the plane slips sideways and reverses it when velocity opposes
        // ForwardDirection.
        var moveAmount = YawAmount * speedAmount * speedAmount * MaxYawTorque * Vector3.Dot(planeController.Velocity.normalized, aeroController.ForwardDirection);
        var move = moveAmount * transform.up;
        Rigidbody.AddTorque(move);
    }

    void FixedUpdate() {
        UpdateYaw();
    }

    public void SetYaw(float amount) {
        if (DeathController.IsDead || Immobilizable.IsImmobilized) return;
        YawAmount = amount;
    }

    #region IDeathListener implementation

    void IDeathListener.OnDeath() {
        YawAmount = 0.0f;
    }

    #endregion

    #region IImmobilizeListener implementation

    void IImmobilizeListener.OnImmobilized(bool value) {
        if (value)
            YawAmount = 0.0f;
    }

    #endregion



    [ComponentReference]
    private IDeathController DeathController;
    [ComponentReference]
    private IImmobilizable Immobilizable;
    [ComponentReference]
    private IAeroController AeroController;
    [ComponentReference]
    private IPlaneController PlaneController;
    [ComponentReference]
    private Rigidbody Rigidbody;




    #region MonoBehaviour implementation

    void Awake() {
        ComponentReference.Init(this);
    }




    #endregion







}
