/// <summary>
/// Hashes each UTF-16 char with the 32-bit FNV-1a xor-then-multiply step; null text gives 0.
/// </summary>
sealed class Fnv1aHasher
{
	internal static uint ComputeHash(string text)
	{
		uint hash = 0;

		if (null != text)
		{
			hash = 2166136261;
			for (int i = 0; i < text.Length; ++i)
				hash = (text[i] ^ hash) * 16777619;
		}

		return hash;
	}
}
