/*
 * Replaces its own GameObject with a clone of ReplaceWith at Start. It asks AssetManager to
 * instantiate itself; because it is an IAssetSource, the manager calls back into AssetInstantiate.
 * That call clones ReplaceWith, gives the clone this object's name, and lets its IAssetPrototype
 * copy settings from this object.
 */
using UnityEngine;

/// <summary>
/// This class allows you to replace this GameObject with the prototype GameObject, 
/// copying the prototype parameters into this GameObject.
/// </summary>
public class AssetReplaceWithPrototype : MonoBehaviour, IAssetSource
{
    public GameObject ReplaceWith;

    /// <summary>
    /// Runs before AssetManager's own post-processing, so the clone's Imposter is removed only
    /// afterwards.
    /// </summary>
    private void Postprocess(GameObject g)
    {
        //Copy name
        g.name = this.gameObject.name;

        //Copy parameters
        IAssetPrototype proto = g.GetComponent<IAssetPrototype>();

        if (proto != null)
            proto.InitPrototype(this.gameObject);
    }

    public GameObject AssetInstantiate(Vector3 position, Quaternion rotation, Transform parent)
    {
        GameObject result = (GameObject)Instantiate(ReplaceWith, position, rotation, parent);
        this.Postprocess(result);
        return result;
    }

    public GameObject AssetInstantiate(Vector3 position, Quaternion rotation)
    {
        GameObject result = (GameObject)Instantiate(ReplaceWith, position, rotation);
        this.Postprocess(result);
        return result;
    }

    void Start()
    {
        GameObject asset = AssetManager.Instance.InstantiateAsset(
            this.gameObject, 
            this.transform.position, 
            this.transform.rotation);  
        // Destroyed only after the clone is built, since InitPrototype reads from this object.
        Destroy(this.gameObject);
    }
}
