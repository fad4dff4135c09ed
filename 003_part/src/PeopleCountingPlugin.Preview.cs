using System;
using Gardalor.Analysis;

/// <summary>
/// The analyst as the settings dialog runs it for its preview: started on the channel without a host, its tracker
/// and counts handed to the dialog, stopped when the dialog closes.
/// </summary>
public partial class PeopleCountingPlugin
{
	private bool _recognitionCountOff;
	private ObjectCountHandler _stateCount;

	/// <summary>Starts the tracker and the counting engine on the channel with the settings given by SetSettings.</summary>
	public void OnClientSettingsStart(Guid channelId)
	{
		SetChannelId(channelId);
		InitializeTracker(true);
	}

	/// <summary>The count of the tracker's recognised objects stops (true) or goes on reaching the state-count handlers.</summary>
	public void OffRecognitionPeopleCount(bool off)
	{
		_recognitionCountOff = off;
	}

	public MotionDetector GetMotionDetector() => Tracker;

	public void AddTrackResultCompleteHandler(RecognitionResultHandler handler) => RecognitionComplete += handler;

	public void RemoveTrackResultCompleteHandler(RecognitionResultHandler handler) => RecognitionComplete -= handler;

	public void AddStateCountHandler(ObjectCountHandler handler)
	{
		if (_stateCount == null)
			base.CountChanged += OnStateCount;
		_stateCount += handler;
	}

	public void RemoveStateCountHandler(ObjectCountHandler handler)
	{
		_stateCount -= handler;
		if (_stateCount == null)
			base.CountChanged -= OnStateCount;
	}

	private void OnStateCount(int channel, int count)
	{
		if (!_recognitionCountOff)
			_stateCount?.Invoke(channel, count);
	}

	/// <summary>Stops the tracker and the engine.</summary>
	public void Deactivate() => StopTracker();
}
