using Gardalor.Config;

/// <summary>
/// Looks up the archive recording mode for one channel's media.
/// </summary>
internal interface IChannelModeProvider
    { // Метод
        ChannelArchiveModes GetChannelArchiveMode(MediaDescription mediaDescription); // Метод получения режима записи канала в архив
    }
