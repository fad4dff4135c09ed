// Types that the detector library's contracts and records name (IObjectMatcher, ObjectRecord, TrackRecord,
// IIndexBuilder, IIndexManager, ObjectClusterer) and whose members nothing in the repository uses: each stands
// here in its plainest form, without members.

/// <summary>
/// State of a match of an object to a track, carried between IObjectMatcher calls.
/// </summary>
public struct MatchState
{
}

/// <summary>
/// Where a track's observations come from.
/// </summary>
public class TrackSource
{
}

/// <summary>
/// How a track began.
/// </summary>
public class TrackOrigin
{
}

/// <summary>
/// The region of a detected object.
/// </summary>
public struct ObjectRegion
{
}

/// <summary>
/// An object's index that an index builder files.
/// </summary>
public abstract class AbstractIndex
{
}

/// <summary>
/// Searches the filed indexes.
/// </summary>
public interface IIndexSearcher
{
}

/// <summary>
/// An object built by an ObjectClusterer.
/// </summary>
public class ClusterObject
{
}

/// <summary>
/// How an ObjectClusterer groups a motion map.
/// </summary>
public class ClusterTopology
{
}
