/*
 * Maps a MediaDescription to a ChannelArchiveModes value.
 */
using Gardalor.Config;

internal interface IChannelModeProvider
{
    ChannelArchiveModes GetChannelArchiveMode( MediaDescription mediaDescription );
}
