// The archive's file model as the interfaces of this part name it. The classes of the model were not
// part of the repository; nothing here reads or writes their members yet, so each stands with none.

internal interface IStatusPrinter
{
}

internal interface IArchiveFragment
{
}

internal delegate void DeletionCallback();

internal class ArchiveBlock
{
}

internal class ArchiveCursor
{
}

internal class ArchiveDataFile
{
}

internal class ArchiveEntry
{
}

internal class ArchiveEntryLocation
{
}

internal class ArchiveEntryRef
{
}

internal class ArchiveEvent
{
}

internal class ArchiveFile
{
}

internal class ArchiveFileEntry
{
}

internal class ArchiveFileHandle
{
}

internal class ArchiveFileInfo
{
}

internal class ArchiveFragment
{
}

internal class ArchiveFrame
{
}

internal class ArchiveFrameReader
{
}

internal class ArchiveHandleSet
{
}

internal class ArchiveIndex
{
}

internal class ArchiveIndexData
{
}

internal class ArchiveInfo
{
}

internal class ArchiveKey
{
}

internal class ArchiveLink
{
}

internal class ArchiveListener
{
}

internal class ArchiveLocation
{
}

internal class ArchiveMark
{
}

internal class ArchiveOpenState
{
}

internal class ArchivePart
{
}

internal class ArchivePartition
{
}

internal class ArchiveRange
{
}

internal class ArchiveReadFile
{
}

internal class ArchiveReadResult
{
}

internal class ArchiveReaderSession
{
}

internal class ArchiveRecord
{
}

internal class ArchiveRecordKey
{
}

internal class ArchiveRequest2
{
}

internal class ArchiveResponse
{
}

internal class ArchiveSegment
{
}

internal class ArchiveSequence
{
}

internal class ArchiveSession
{
}

internal class ArchiveSizeSource
{
}

internal class ArchiveSlot
{
}

internal class ArchiveState
{
}

internal class ArchiveStatus
{
}

internal class ArchiveVolumeKey
{
}

internal class BlockReadResult
{
}

internal class BlockRequest
{
}

internal class ChannelKey
{
}

internal class ChannelRecord
{
}

internal class ChannelSnapshot
{
}

internal class ChannelState
{
}

internal class CompactionOptions
{
}

internal class CompactionSession
{
}

internal class ConvertedItem
{
}

internal class DescriptionRequest
{
}

internal class DriveArchiveKey
{
}

internal class DriveEntry
{
}

internal class DriveInfoEntry
{
}

internal class DriveRecord
{
}

internal class DriveReference
{
}

internal class EntryInfo
{
}

internal class FileEntryQuery
{
}

internal class FileLink
{
}

internal class FileLinks
{
}

internal class FileVisitContext
{
}

internal class FrameBatch
{
}

internal class FrameData
{
}

internal class FrameQuery
{
}

internal class FrameRequest
{
}

internal class FrameResult
{
}

internal class HeaderEntry
{
}

internal class IndexEntry
{
}

internal class LocationKey
{
}

internal class MediaDescription
{
}

internal class MediaDrive
{
}

internal class MediaInfo
{
}

internal class MediaItem
{
}

internal class MediaLink
{
}

internal class MediaLocation
{
}

internal class MediaReaderHandle
{
}

internal class MediaRecord
{
}

internal class MediaRecordSet
{
}

internal class MediaSlot
{
}

internal class MediaTrack
{
}

internal class OffsetInfo
{
}

internal class PartCollection
{
}

internal class PositionInfo
{
}

internal class RecordBatch
{
}

internal class RecordFilter
{
}

internal class ResolvedDescription
{
}

internal class RetentionSetting
{
}

internal class SeekPosition
{
}

internal class SegmentCache
{
}

internal class SegmentInfo
{
}

internal class SessionItem
{
}

internal class SourceItem
{
}

internal class StorageSegment
{
}

internal class StorageUnit
{
}

internal class StoreState
{
}

internal class ArchiveIdKey
{
}

internal class ArchiveLocator
{
}

internal class ArchiveStreamKey
{
}

internal class FileMeta
{
}

internal class MediaBlock
{
}
