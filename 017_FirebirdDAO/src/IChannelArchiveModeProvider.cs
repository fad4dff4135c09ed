/// <summary>
/// Returns the channel archive mode for a given media description.
/// </summary>
interface IChannelArchiveModeProvider{
    Gardalor.Config.ChannelArchiveModes GetChannelArchiveMode (MediaDescription mediaDescription);
}
