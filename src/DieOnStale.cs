/*
 * Kills a unit that has been both low and slow for longer than Delay seconds, checking once per
 * physics step.
 */
using UnityEngine;


public class DieOnStale : MonoBehaviour
{
    public float Delay = 20;
    public float MinAltitude = 2;
    public float MinSpeed = 10;

    [ComponentReference]
    private IDeathController DeathController;

    [ComponentReference]
    private IPlaneController PlaneController;

    [ComponentReference]
    private IVehicleController VehicleController;

    public float LastAirborneTime = -1;


    private void DoUpdate()
    {
        // Being above MinAltitude or faster than MinSpeed is enough to reset the timer.
        if(PlaneController.Altitude > MinAltitude || VehicleController.Speed > MinSpeed)
        {
            LastAirborneTime = Time.time;
        }
        // With a Delay of 20, a unit stuck from t=100 dies at the first physics step after t=120.
        if(Time.time - LastAirborneTime > Delay)
        {
            DeathController.Die();
        }
    }

    void FixedUpdate()
    {
        DoUpdate();
    }

    void Start()
    {
        // Resetting at Start makes the countdown begin at spawn time.
        LastAirborneTime = Time.time;
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
