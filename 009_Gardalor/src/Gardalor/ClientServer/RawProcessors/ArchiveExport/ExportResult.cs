/*
 * Outcome codes for an archive export; Undefined is the zero default.
 */
namespace Gardalor.ClientServer.RawProcessors.ArchiveExport
{
    internal enum ExportResult
    {
        Undefined,
        SuccessfullyCompleted,
        ConversionError,
        FileCreationError,
        NotEnoughSpace
    }
}
