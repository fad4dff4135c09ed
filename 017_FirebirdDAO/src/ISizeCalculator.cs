/// <summary>
/// Calculates a size as a long from archive info and an index.
/// </summary>
interface ISizeCalculator
{
    long CalculateSize (ArchiveInfo context, IArchiveIndex driveInfo);
}
