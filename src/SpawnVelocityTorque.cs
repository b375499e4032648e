/*
 * After Delay, pushes each new spawn's Rigidbody every physics step for Duration seconds, applying
 * Velocity divided by 3.6 and Torque as accelerations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnVelocityTorque : MonoBehaviour, ISpawnExtension
{
    public Vector3 Velocity;
    public Vector3 Torque;
    public float Delay;
    public float Duration;

    IEnumerator AddVelocityTorqueAfterDelay(GameObject spawn)
    {
        yield return new WaitForSeconds(Delay);

        var rigidbody = spawn.GetComponent<Rigidbody>();

        var start = Time.time;

        while (Time.time < start + Duration)
        {
            rigidbody.AddForce(Velocity / 3.6f, ForceMode.Acceleration);

            rigidbody.AddTorque(Torque, ForceMode.Acceleration);

            yield return new WaitForFixedUpdate();
        }
    }

    private class CoroutineRunner : MonoBehaviour { }

    public void OnNewSpawn(GameObject spawn)
    {
        // The coroutine runs on a helper component added to the spawn, so it stops with the spawn
        // rather than with this object. Each spawn gets its own helper.
        spawn.AddComponent<CoroutineRunner>().StartCoroutine(AddVelocityTorqueAfterDelay(spawn));
    }
}
