using UnityEngine;

/// <summary>
/// The explosive of a unit, shell, bomb or mine: explodes once and hands the explosion to the
/// IExplosionListeners on the same object.
/// </summary>
public class ExplosiveController : MonoBehaviour, IExplosive
{
    public bool _IsExploded;

    [ComponentReferenceList]
    private IExplosionListener[] ExplosionListeners;

    public bool IsExploded
    {
        get { return this._IsExploded; }
        private set { this._IsExploded = value; }
    }

    /// <summary>
    /// Explodes at the object's own position.
    /// </summary>
    public void Explode()
    {
        Explode(transform.position);
    }

    public void Explode(Vector3 position)
    {
        if (IsExploded)
            return;

        IsExploded = true;
        foreach (IExplosionListener listener in this.ExplosionListeners)
        {
            listener.OnExplosion(position);
        }
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
