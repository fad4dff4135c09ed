namespace Gardalor.NewArchive
{
    /// <summary>
    /// A value of the archive paired with a time (the archive writers' batches carry their files in
    /// it); nothing reads its members yet, so it has none.
    /// </summary>
    public class ValueWithTime<T>
    {
    }
}
