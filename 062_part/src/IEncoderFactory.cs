/// <summary>
/// Contract that creates a named image encoder at a given quality.
/// </summary>
public interface IEncoderFactory
{
	IImageEncoder CreateEncoder(string name, int quality);
}
