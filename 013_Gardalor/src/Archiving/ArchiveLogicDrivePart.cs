namespace Gardalor.Archiving
{
    /// <summary>
    /// A part of an archive logic drive, as the archive managers list them; nothing reads its
    /// members yet, so it has none.
    /// </summary>
    public class ArchiveLogicDrivePart
    {
    }
}
