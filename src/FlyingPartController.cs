/*
 * Launches a detachable part off a vehicle. Start caches the part's Rigidbody, Collider and
 * deformation components and resolves a particle effect, so FlyPart must not run before Start.
 * FlyPart turns the part's mesh deformation off, makes the part physical, spawns the effect and
 * starts FinishFlyPart. That coroutine waits for the part to become active, throws it with a
 * randomized velocity and spin, and once the part is at rest freezes it again by making it
 * kinematic and turning off its collider.
 */
using UnityEngine;
using System.Collections;

public class FlyingPartController : MonoBehaviour {
    public GameObject PartObject;

    public ParticleTag[] ParticleTags;
    /// <summary>
    /// Null when ResolveParticle yields no tag, in which case FlyPart spawns no effect.
    /// </summary>
    private ParticleTag? _ParticleTag;

    public int Size;
    
    public Vector3 Anchor;

    private Rigidbody Rigidbody;
    private Collider Collider;
    private WreckMeshDeformation[] WreckMeshDeformations;
    private DependantWreckMeshDeformation[] DependantWreckMeshDeformations;

    public float RandomAngle = 20f;
    public float Speed_ = 20f;
    public float RandomSpeed = 5f;
    public Vector3 FlyDirection = new Vector3(0, 1, -0.5f);
    public float TorqueSpeed = 10f;
    public float RandomTorqueSpeed = 3f;

    /// <summary>
    /// The first wait moves the launch past a physics step. The loop then polls up to five times at
    /// 0.1 s, giving the part about half a second to become active in the hierarchy; the launch
    /// happens whether or not it did.
    /// </summary>
    private IEnumerator FinishFlyPart() {
        yield return new WaitForFixedUpdate();

        for (int i = 0; i < 5; i++) {
            yield return new WaitForSeconds(0.1f);

            if (PartObject.activeInHierarchy) break;
        }

        // With the defaults, speed falls between 15 and 25, and the local direction (0, 1, -0.5)
        // is tilted up to 20 degrees about X and Z. VelocityChange ignores mass, so the part gets
        // that velocity directly.
        float speed = Speed_ + Random.Range(-RandomSpeed, RandomSpeed);
        Vector3 direction = transform.TransformDirection(FlyDirection);
        direction = Quaternion.Euler(Random.Range(-RandomAngle,RandomAngle),0,Random.Range(-RandomAngle,RandomAngle))*direction;
        Vector3 force = speed * direction;
        Rigidbody.AddForce(force, ForceMode.VelocityChange);

        Vector3 torque = new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f), Random.Range(-1f,1f)).normalized;
        // With the defaults the spin magnitude falls between 10 and 13, about a random unit axis.
        torque *= TorqueSpeed + Random.Range(0, RandomTorqueSpeed);
        Rigidbody.AddTorque(torque, ForceMode.VelocityChange);

        // After three seconds the part is checked once a second, and it is frozen only when the
        // physics engine reports it asleep.
        yield return new WaitForSeconds(3f);

        while (true) {
            yield return new WaitForSeconds(1f);

            if (Rigidbody.IsSleeping()) {
                Rigidbody.isKinematic = true;
                Collider.enabled = false;
                break;
            }
        }
    }

    /// <summary>
    /// Deformation on the part and its children is switched off first, then the collider and the
    /// physics are turned on.
    /// </summary>
    public void FlyPart() {
        for (int i = 0; i < WreckMeshDeformations.Length; i++) {
            WreckMeshDeformation wreckMeshDeformation = WreckMeshDeformations[i];

            wreckMeshDeformation.SetDeformationEnabled(false);
        }
        for (int i = 0; i < DependantWreckMeshDeformations.Length; i++) {
            DependantWreckMeshDeformation dependantWreckMeshDeformation = DependantWreckMeshDeformations[i];

            dependantWreckMeshDeformation.SetDeformationEnabled(false);
        }

        Collider.enabled = true;
        Rigidbody.isKinematic = false;

        if (_ParticleTag != null) {
            // Anchor is in this object's local space. The effect is parented to the rigidbody's
            // object, so it follows the part in flight.
            Vector3 position = transform.TransformPoint(Anchor);
            ParticleManager.Instance.InstantiateParticle((ParticleTag)_ParticleTag, Size, Rigidbody.gameObject.transform, position, transform.rotation);
        }

        StartCoroutine(FinishFlyPart());
    }

    private void Start() {
        Rigidbody = PartObject.GetComponent<Rigidbody>();
        Collider = PartObject.GetComponent<Collider>();
        WreckMeshDeformations = PartObject.GetComponentsInChildren<WreckMeshDeformation>();
        DependantWreckMeshDeformations = PartObject.GetComponentsInChildren<DependantWreckMeshDeformation>();

        _ParticleTag = ParticleManager.Instance.ResolveParticle(ParticleTags);
    }
}
