/*
 * Changes the layer through the base class on any explosion, ignoring its position.
 */
using UnityEngine;

public class ChangeLayerOnExplosion : ChangeLayerBase, IExplosionListener {
    void IExplosionListener.OnExplosion(Vector3 position) {
        this.DoChangeLayer();
    }
}
