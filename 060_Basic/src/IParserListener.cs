/// <summary>
/// Receives a playback controller to handle.
/// </summary>
public interface IParserListener
{
	void Handle(IPlaybackController controller);
}
