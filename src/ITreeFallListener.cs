/// <summary>
/// Told once when the tree it sits on falls.
/// </summary>
public interface ITreeFallListener
{
    void OnTreeFall();
}
