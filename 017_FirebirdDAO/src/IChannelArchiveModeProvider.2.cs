/*
 * Maps a media description to its channel's archive mode.
 */
using Gardalor.Config;

internal interface IChannelArchiveModeProvider
{
    ChannelArchiveModes GetChannelArchiveMode(MediaDescription mediaDescription);
}
