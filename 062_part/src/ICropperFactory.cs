/// <summary>
/// Factory contract creating a cropper from one string and one integer argument.
/// </summary>
public interface ICropperFactory
	{
		ICropper CreateCropper(string p0, int p1);
	}
