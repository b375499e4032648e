/*
 * Spawns a particle each time the weapon fires. Position and orientation come from the cannon
 * barrel when an ICannonFireController is present, and from this object's own transform otherwise.
 * The scale can be tied to the aim controller's striking distance. References are filled in Awake
 * and the tag is resolved in Start; if no tag resolves, firing spawns nothing.
 */
using UnityEngine;

public class ParticleOnFire : MonoBehaviour, IFireListener
{
    public ParticleTag[] ParticleTags;
    /// <summary>
    /// Should this particle be instantiated as a child of the gameobject?
    /// </summary>
    public bool Child;
    private ParticleTag? _ParticleTag;
    /// <summary>
    /// The size of the particle to instantiate
    /// </summary>
    public int Size;
    /// <summary>
    /// The position relative to the transform to place the particle, in world coordinates.
    /// </summary>
    public Vector3 _Anchor;
    public bool UseStrikingDistanceScale;
    public float StrikingDistanceScale = 2f;

    [ComponentReference]
    private IAimController AimController;
    [ComponentReference]
    private ICannonFireController CannonFireController;

    /// <summary>
    /// With a cannon controller, the anchor offset is rotated by this object's rotation and added
    /// to the barrel position. Without one, the offset is treated as a local point, so the
    /// transform's scale also applies.
    /// </summary>
    public Vector3 Anchor
    {
        get
        {
            if (this.CannonFireController == null)
            {
                //we are a simple turret
                return this.transform.TransformPoint(this._Anchor);
            }

            return this.CannonFireController.BarrelPosition + this.transform.rotation * this._Anchor;
        }
    }

    public Vector3 Direction
    {
        get
        {
            if (this.CannonFireController == null)
            {
                //we are a simple turret
                return transform.up;
            }

            return this.CannonFireController.BarrelDirection;
        }
    }

    /// <summary>
    /// Without a cannon controller the particle gets the identity rotation, not this object's
    /// rotation.
    /// </summary>
    public Quaternion AnchorRotation
    {
        get
        {
            if (this.CannonFireController != null)
            {
                return Quaternion.LookRotation(this.CannonFireController.BarrelDirection);
            }

            return Quaternion.identity;
        }
    }

    void IFireListener.OnFire(GameObject bullet)
    {
        if (this._ParticleTag != null)
        {
            Vector3 location;

            // When a bullet is passed in, the particle is placed relative to the bullet's position
            // instead of the barrel.
            if (bullet != null)
            {
                location = bullet.transform.position + this.transform.rotation * this._Anchor;
            }
            else
            {
                location = this.Anchor;
            }

            float localScale = 1f;

            if (UseStrikingDistanceScale)
            {
                // For example, a striking distance of 10 with the default scale of 2 gives a local
                // scale of 20.
                localScale = StrikingDistanceScale * AimController.StrikingDistance;
            }

            if (Child)
            {
                ParticleManager.Instance.InstantiateParticle(_ParticleTag.Value, this.Size, this.transform, location, AnchorRotation, localScale);
            }
            else
            {
                ParticleManager.Instance.InstantiateParticle(_ParticleTag.Value, this.Size, location, AnchorRotation, localScale);
            }
        }
    }

    void IFireListener.OnCeaseFire()
    {
    }

    private void OnDrawGizmosSelected()
    {
        // Gizmos are drawn in the editor, where Awake may not have filled the reference, so the
        // controller is looked up here.
        if (this.CannonFireController == null)
        {
            this.CannonFireController = this.gameObject.GetComponent<ICannonFireController>();
        }

        DebugExtension.DrawCone(this.Anchor, Direction, 30);
    }

    void Start()
    {
        _ParticleTag = ParticleManager.Instance.ResolveParticle(ParticleTags);
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
