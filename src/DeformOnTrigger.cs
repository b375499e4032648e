/*
 * Once a collider tagged "Unit" enters the trigger, ramps the deformation amount of every child
 * WreckMeshDeformation from 0 to 1 over DeformationSpeed seconds.
 */
using UnityEngine;

public class DeformOnTrigger : MonoBehaviour
{
    private bool IsDeforming = false;
    private float DeformingSince = -1;

    [ComponentReferenceList(InChildren = true)]
    private WreckMeshDeformation[] MeshDeformations;

    public float DeformationSpeed = 3;

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag != "Unit") return;
        IsDeforming = true;
        // Another entry restarts the ramp from 0.
        DeformingSince = Time.time;
    }

    void Update()
    {
        if(IsDeforming == false) return;
        // With DeformationSpeed set to 3, 1.5 s after entry this gives 0.5.
        float deformationAmount = (Time.time - DeformingSince) / DeformationSpeed;
        deformationAmount = Mathf.Clamp01(deformationAmount);
        for(int i = 0; i < MeshDeformations.Length; i++)
        {
            WreckMeshDeformation meshDeformation = MeshDeformations[i];
            meshDeformation._DeformationAmount = deformationAmount;
        }
    }

    void Awake()
    {
        // Fills the attributed MeshDeformations field; Update relies on it.
        ComponentReference.Init(this);
    }
}
