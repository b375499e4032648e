/// <summary>
/// Takes a turn command from -1 (left) to 1 (right).
/// </summary>
public interface ITurnController
{
    float Turn { get; }

    void SetTurn(float turn);
}
