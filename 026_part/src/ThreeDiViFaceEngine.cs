using FaceRecognition.Settings;

/// <summary>
/// The 3DiVi engine as the face analyst drives it, over FaceRecognitionService.
/// </summary>
internal class ThreeDiViFaceEngine : IFaceEngine
{
	private readonly FaceRecognitionService _service = new FaceRecognitionService();
	private IFaceMatcher _matcher;

	public bool IsReady { get; private set; }

	/// <summary>Starts the engine's shared service; throws when the engine refuses (licence, install).</summary>
	public void Initialize(string sdkPath, FaceSettings settings)
	{
		_service.ApplySettings(sdkPath, settings);
		_matcher = _service.CreateMatcher();
		IsReady = true;
	}

	public IIndexSerializer GetIndexSerializer()
	{
		return _matcher;
	}

	public void Configure(int frameWidth, int frameHeight)
	{
		_service.SetFrameSize(frameWidth, frameHeight);
	}

	public IFaceRecognizer GetRecognizer()
	{
		return IsReady && _service.IsAvailable()
			? new ThreeDiViFaceRecognizer(_service.CreateDetector(), _service.CreateIndex(), _matcher)
			: null;
	}

	public void Dispose()
	{
		// Only a started engine holds the shared service.
		if (IsReady)
		{
			IsReady = false;
			_service.Dispose();
		}
	}
}
