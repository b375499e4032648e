/// <summary>
/// The burnt, bent shape of a tree or stump.
/// </summary>
public class BurntTreeMeshDeformation : MeshDeformationBase
{
}
