/// <summary>
/// Factory contract that creates an object list and a motion analyzer.
/// </summary>
public interface IAnalysisFactory
	{
		IObjectList CreateObjectList();

		IMotionAnalyzer CreateMotionAnalyzer();
	}
