/// <summary>
/// A part whose wreck shape follows the WreckMeshDeformation of the object it belongs to.
/// </summary>
public class DependantWreckMeshDeformation : MeshDeformationBase
{
    private WreckMeshDeformation Master;

    protected override float CurrentAmount()
    {
        if (Master == null)
            Master = GetComponentInParent<WreckMeshDeformation>();
        if (Master != null)
            _DeformationAmount = Master._DeformationAmount;
        return _DeformationAmount;
    }
}
