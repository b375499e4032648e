/*
 * Central spawn point: InstantiateAsset lets a prefab carrying an IAssetSource build its own
 * instance, or otherwise clones the prefab with Unity's Instantiate. Either way the result goes
 * through PostprocessAsset, which strips any Imposter component. The manager itself is found
 * lazily by looking up a scene object named AssetManager.
 */
using UnityEngine;

/// <summary>
/// A class for instantiating assets that post-processes them.
/// </summary>
public class AssetManager : MonoBehaviour 
{        
    public static AssetManager _Instance;
    public static GameObject _InstanceObject;
    public static AssetManager Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed object as null, so the lookup
            // repeats if the cached object is gone.
            if (_InstanceObject == null)
            {
                _InstanceObject = GameObject.Find("AssetManager");
                _Instance = _InstanceObject.GetComponent<AssetManager>();
            }

            return _Instance;
        }        
    }

    //A function evaluated after each asset creation
    public void PostprocessAsset(GameObject asset)
    {
        // Destroy on a component takes effect at the end of the frame, so the Imposter is still
        // attached when the caller receives the result.
        Imposter imposter = asset.GetComponent<Imposter>();

        //Destroy imposter
        if (imposter != null)
            Destroy(imposter);
    }

    //Provide Instantiate, but with the provided hook function
    public GameObject InstantiateAsset(GameObject prefab, 
        Vector3 position, Quaternion rotation)
    {
        IAssetSource assetSource = prefab.GetComponent<IAssetSource>();
        GameObject result;

        if (assetSource != null)
            result = assetSource.AssetInstantiate(position, rotation);
        else
            result = (GameObject)Instantiate(prefab, position, rotation);

        PostprocessAsset(result);
        return result;
    }

    //Provide Instantiate, but with the provided hook function
    public GameObject InstantiateAsset(GameObject prefab, 
        Vector3 position, Quaternion rotation, Transform parent)
    {
        IAssetSource assetSource = prefab.GetComponent<IAssetSource>();
        GameObject result;

        // Same path as the overload above, with parent passed to both the asset source and
        // Instantiate.
        if (assetSource != null)
            result = assetSource.AssetInstantiate(position, rotation, parent);
        else
            result = (GameObject)Instantiate(prefab, position, rotation, parent);

        PostprocessAsset(result);
        return result;
    }
}
