/// <summary>
/// Computes a 32-bit FNV-1a hash of a string. It starts from the offset basis, XORs in each char,
/// then multiplies by the FNV prime. A null string hashes to 0.
/// </summary>
internal sealed class FnvHash
{
    internal static uint ComputeHash(string text)
    {
        uint hash = 0U;
        if (text != null)
        {
            hash = 2166136261U;
            for (int i = 0; i < text.Length; i++)
            {
                hash = (uint)(((int)text[i] ^ (int)hash) * 16777619);
            }
        }
        return hash;
    }
}
