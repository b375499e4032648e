/*
 * Contract for exploding in place or at a given position and reporting whether it has.
 */
using UnityEngine;

public interface IExplosive
{
    bool IsExploded { get; }

    void Explode();

    void Explode(Vector3 position);
}
