/*
 * Holds the settings for one archive playback request: the channel id, the optional earliest start
 * time and the user are fixed in the constructor, while speed, direction, sound and search type
 * stay writable afterwards. ArchiveFramesProvider reads them once, when it starts playback.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.Config;
using Gardalor.NewArchive;

public class ArchiveFramesParams : IFramesProviderParams
{
    readonly private Guid _channelId;

    public Guid ChannelId
    {
        get { return _channelId; }
    }
    public DateTime? EarliestAvailableArchiveStartTime { get; private set; }
    public User CurrentUser { get; private set; }
    double _archiveSpeed;
    public double ArchiveSpeed
    {
        get { return _archiveSpeed; }
        set { _archiveSpeed = value; }
    }
    bool _isForward;
    public bool IsForward
    {
        get { return _isForward; }
        set { _isForward = value; }
    }
    bool _isSoundOn;
    public bool IsSoundOn
    {
        get { return _isSoundOn; }
        set { _isSoundOn = value; }
    }

    SearchTypes _searchType;
    public SearchTypes SearchType
    {
        get { return _searchType; }
        set { _searchType = value; }
    }

    /// <summary>
    /// Defaults give forward playback at speed 1, with sound off and SearchTypes.FULL, so callers
    /// only need to pass the channel, the start time and the user.
    /// </summary>
    public ArchiveFramesParams(Guid channelId,
       DateTime? earliestAvailableArchiveStartTime,
       User currentUser,
       double archiveSpeed = 1,
       bool isForward = true,
       bool isSoundOn = false,
       SearchTypes searchType = SearchTypes.FULL)
    {
        _channelId = channelId;
        EarliestAvailableArchiveStartTime = earliestAvailableArchiveStartTime;
        CurrentUser = currentUser;

        ArchiveSpeed = archiveSpeed;
        IsForward = isForward;
        IsSoundOn = isSoundOn;
        SearchType = searchType;
    }

}
