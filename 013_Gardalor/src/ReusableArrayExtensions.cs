/*
 * Byte buffer helpers: passing a raw array along as frame data, and copying the live region of a
 * ReusableArray<byte> into a new array that belongs to no pool.
 */
using System;

namespace Gardalor
{
    public static class ReusableArrayExtensions
    {
         /// <summary>
         /// Returns the same array unchanged, so a frame's Data is the caller's own array.
         /// </summary>
         public static Byte[] AsReusableArray(this byte[] bytes)
         {
             return bytes;
         }

         public static byte[] GetBytesCopy(this ReusableArray<byte> reusableArray)
         {
             // Copies Length bytes starting at Offset; e.g. Offset 4 with Length 10 yields
             // elements 4 through 13 of Data.
             var result = new byte[reusableArray.Length];

             Buffer.BlockCopy(reusableArray.Data,
                              reusableArray.Offset,
                              result,
                              0,
                              result.Length);

             return result;
         }

         /// <summary>
         /// Создать копию буфера данных.
         /// </summary>
         /// <param name="newCapacity"> размер копируемой части буфера. </param>
         /// <returns></returns>
         public static ReusableArray<byte> GetCopyOptimizedForBytes(this ReusableArray<byte> reusableArray, int newCapacity)
         {
             var tmp = new byte[newCapacity];

             // Copies min(newCapacity, Length) bytes. With newCapacity 100 and Length 60, the
             // result is a 100-byte array holding 60 bytes with Length 60, while newCapacity 40
             // truncates to 40 bytes.
             var dataLen = newCapacity;
             if (dataLen > reusableArray.Length)
                 dataLen = reusableArray.Length;


             Buffer.BlockCopy(reusableArray.Data,
                              reusableArray.Offset,
                              tmp,
                              0,
                              dataLen);

             // The copy has no storage attached, so releasing its consumers never returns its
             // array to a pool.
             return new ReusableArray<byte>(tmp, 0, dataLen);
         }
    }
}
