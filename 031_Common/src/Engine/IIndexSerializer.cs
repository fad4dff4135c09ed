/// <summary>
/// Reads two stored face indexes back into the engine and tells how alike the faces are.
/// </summary>
public interface IIndexSerializer
{
    /// <summary>Likeness from 0 (other faces) to 1 (the same picture).</summary>
    double Compare(byte[] first, byte[] second);
}
