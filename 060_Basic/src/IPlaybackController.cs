/// <summary>
/// Controls a playback session: connect, play, pause, seek, stop, reset and disconnect.
/// </summary>
public interface IPlaybackController
{
	bool IsRunning
	{
		get;
	}
	bool TryConnect();
	void Disconnect();
	void Reset();
	void Seek(int position);
	void Play();
	void Pause();
	void Stop();
}
