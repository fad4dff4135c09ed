/// <summary>
/// Contract that hands out an object store overlay and a motion analyzer.
/// </summary>
public interface IAnalysisProvider
{
	IObjectStore GetOverlay();
	IMotionAnalyzer GetAnalyzer();
}
