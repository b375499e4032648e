/*
 * Contract for initialising a prototype from a source GameObject.
 */
using UnityEngine;

public interface IAssetPrototype
{
    void InitPrototype(GameObject source);
}
