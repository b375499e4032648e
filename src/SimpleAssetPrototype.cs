/*
 * Copies shared mesh and materials from a source object onto this object's MeshFilter,
 * SkinnedMeshRenderer and MeshRenderer, skipping each step where either side lacks the component.
 */
using UnityEngine;

public class SimpleAssetPrototype : MonoBehaviour, IAssetPrototype {



    #region IAssetPrototype implementation

    public void InitPrototype(GameObject source) {
        var sourceMeshFilter = source.GetComponent<MeshFilter>();
        var targetFilter = gameObject.GetComponent<MeshFilter>();
        if (targetFilter != null && sourceMeshFilter != null) {
            // Assigns sharedMesh and sharedMaterials, so the source's assets are referenced rather
            // than instanced.
            targetFilter.sharedMesh = sourceMeshFilter.sharedMesh;
        }
        var targetSkinnedMeshRenderer = gameObject.GetComponent<SkinnedMeshRenderer>();
        if (targetSkinnedMeshRenderer != null) {
            var sourceRenderer = source.GetComponent<Renderer>();
            if (sourceRenderer != null) {
                targetSkinnedMeshRenderer.sharedMaterials = sourceRenderer.sharedMaterials;
            }
            if (sourceMeshFilter != null) {
                // A skinned renderer takes its mesh from the source's MeshFilter, not from any
                // renderer on the source.
                targetSkinnedMeshRenderer.sharedMesh = sourceMeshFilter.sharedMesh;
            }
        }
        var targetMeshRenderer = gameObject.GetComponent<MeshRenderer>();
        if (targetMeshRenderer != null) {
            var sourceRenderer = source.GetComponent<Renderer>();
            if (sourceRenderer != null) {
                targetMeshRenderer.sharedMaterials = sourceRenderer.sharedMaterials;
            }
        }

    }

    #endregion
}
