using FaceRecognition.Settings;

/// <summary>
/// A face recognition service of one engine: started from the engine's folder, set to the frame
/// size, it makes the detector, the per-size index (face finder) and the index matcher.
/// </summary>
internal interface IFaceRecognitionService
{
	bool IsAvailable();

	IFaceDetector CreateDetector();

	IFaceMatcher CreateMatcher();

	IFaceIndex CreateIndex();

	void ApplySettings(string libraryDirectory, FaceSettings settings);

	void SetFrameSize(int width, int height);
}
