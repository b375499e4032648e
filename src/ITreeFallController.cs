/// <summary>
/// Fells a tree; a tree falls only once.
/// </summary>
public interface ITreeFallController
{
    void TreeFall();
}
