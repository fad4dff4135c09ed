/// <summary>
/// Computes a 32-bit FNV-1a hash over each UTF-16 character; null input returns 0.
/// </summary>
internal sealed class HashUtil
{
	internal static uint ComputeHash(string text)
	{
		uint hash = 0;
		if (text != null)
		{
			hash = 2166136261u;
			for (int i = 0; i < text.Length; i++)
			{
				hash = (text[i] ^ hash) * 16777619u;
			}
		}
		return hash;
	}
}
