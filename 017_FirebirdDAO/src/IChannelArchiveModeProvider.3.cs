/// <summary>
/// Gives the channel archive mode to use for a media description.
/// </summary>
internal interface IChannelArchiveModeProvider
{
	Gardalor.Config.ChannelArchiveModes GetChannelArchiveMode(MediaDescription mediaDescription);
}
