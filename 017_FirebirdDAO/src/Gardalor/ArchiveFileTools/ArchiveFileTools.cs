// Types of the archive's file tools that the interfaces of this part name; the library itself was not
// part of the repository, and nothing here reads or writes their members yet.
namespace Gardalor.ArchiveFileTools
{
    internal class ShrinkableFile
    {
    }
}

namespace Gardalor.ArchiveFileTools.Interface
{
    internal class FileOpenRequest
    {
    }

    internal class RecordData
    {
    }
}
