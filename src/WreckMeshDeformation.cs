/// <summary>
/// The wreck shape of a house, fence or destructible object part.
/// </summary>
public class WreckMeshDeformation : MeshDeformationBase
{
}
