/// <summary>
/// Reads and switches the reverse and in-place modes of a drive.
/// </summary>
public interface IReverseController
{
    bool IsReverse { get; }

    bool IsInPlace { get; }

    void SwitchReverse(bool isReverse);

    void SwitchInPlace(bool inPlace);
}
