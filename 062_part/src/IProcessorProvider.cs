/// <summary>
/// Supplies a cluster set and a mask processor.
/// </summary>
public interface IProcessorProvider
{
    IClusterSet GetClusterSet();

    IMaskProcessor GetMaskProcessor();
}
