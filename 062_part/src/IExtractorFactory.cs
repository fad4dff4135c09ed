/// <summary>
/// Returns an ICropper selected by a name and an integer index.
/// </summary>
public interface IExtractorFactory
{
	ICropper GetExtractor(string name, int index);
}
