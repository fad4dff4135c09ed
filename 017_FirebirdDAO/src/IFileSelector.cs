/// <summary>
/// Tries to pick one archive link from a list for a time within a tolerance.
/// </summary>
interface IFileSelector
{
    bool TrySelectLink (

        System.Collections.Generic.List<ArchiveLink> links,

        System.DateTime time, double tolerance, out ArchiveLink link);
}
