/*
 * Decrypts an AES stream with a key and IV derived from embedded strings through SHA-256. Each
 * pair of strings is hashed, reduced byte by byte, summed and hashed again. The key takes 16 bytes
 * of the result from index 7, and the IV 16 bytes from index 5. The whole plaintext is buffered in
 * memory and returned.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Расшифровка потока алгоритмом AES
/// </summary>
internal static class StreamDecryptor
{
    public static byte[] Decrypt(Stream stream)
    {
        SHA256 sha = SHA256.Create();
        byte[] keySha256 = DeriveKeyHash(sha);
        // The same SHA256 instance serves both derivations one after another.
        byte[] ivSha256 = DeriveIvHash(sha);

        byte[] key = new byte[KeyLength];
        for (int i = 0; i < KeyLength; i++)
        {
            key[i] = keySha256[i + 7];
        }

        byte[] iv = new byte[KeyLength];
        for (int i = 0; i < KeyLength; i++)
        {
            iv[i] = ivSha256[i + 5];
        }

        // AesCryptoServiceProvider defaults to CBC with PKCS7 padding; a 16-byte key selects
        // AES-128.
        Aes aes = new AesCryptoServiceProvider()
        {
            Key = key,
            IV = iv,
        };

        var dataStream = new MemoryStream();
        // Disposing the CryptoStream also closes the input stream.
        using (var cs = new CryptoStream(stream, aes.CreateDecryptor(), CryptoStreamMode.Read))
        {
            cs.CopyTo(dataStream);
        }

        return dataStream.ToArray();
    }

    private static byte[] DeriveKeyHash(HashAlgorithm hashAlgorithm)
    {
        string message1 = "<KEY_MATERIAL_1>";
        string message2 = "<KEY_MATERIAL_2>";
        return CombineHashes(message1, message2, hashAlgorithm, KeyOffsetA);
    }

    private static byte[] DeriveIvHash(HashAlgorithm hashAlgorithm)
    {
        string message1 = "<IV_MATERIAL_1>";
        string message2 = "<IV_MATERIAL_2>";
        return CombineHashes(message1, message2, hashAlgorithm, KeyOffsetB);
    }

    private static byte[] CombineHashes(string message1, string message2, HashAlgorithm hashAlgorithm, int type)
    {
        byte[] array = HashToKeyBytes(Encoding.ASCII.GetBytes(message1), hashAlgorithm, type);
        byte[] array2 = HashToKeyBytes(Encoding.ASCII.GetBytes(message2), hashAlgorithm, type);
        array2 = AddBytes(array2, array);
        // The summed bytes are hashed once more and reduced again, so the final bytes also fall in
        // 48..124.
        return HashToKeyBytes(array2, hashAlgorithm, type);
    }

    private static byte[] HashToKeyBytes(byte[] data, HashAlgorithm hashAlgorithm, int type)
    {
        MemoryStream stream = new MemoryStream(data);
        byte[] array = hashAlgorithm.ComputeHash(stream);
        for (int i = 0; i < array.Length; i++)
        {
            // Each byte becomes 0..124 and values below 48 are lifted by the offset. With offset
            // 49, 130 becomes 5 and then 54, while 200 becomes 75 and stays.
            array[i] = (byte)(array[i] % 125);
            if (array[i] < 48)
            {
                array[i] += (byte)type;
            }
        }

        return array;
    }

    private static byte[] AddBytes(byte[] b1, byte[] b2)
    {
        for (int i = 0; i < b1.Length; i++)
        {
            // The addition wraps modulo 256 and overwrites b1 in place.
            b1[i] = (byte)(b1[i] + b2[i]);
        }

        return b1;
    }

    internal static int KeyOffsetA = 49;

    internal static int KeyOffsetB = 51;

    /// <summary>
    /// Used as both the key and IV length: 16 bytes is the AES block size, and index 7 + 15 stays
    /// within the 32-byte hash.
    /// </summary>
    internal static int KeyLength = 16;
}
