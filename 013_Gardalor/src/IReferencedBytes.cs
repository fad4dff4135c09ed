/*
 * A byte array slice given by Buffer, Offset and Length, with copying, sub-slicing and an indexer.
 */
namespace Gardalor
{
    public interface IReferencedBytes : IReferencedData
    {
        int Offset { get; }
        int Length { get; }
        byte[] Buffer { get; }

        IReferencedBytes CreateReferencedBytesCopy();
        IReferencedBytes CreateSubReferencedBytes(int startIndex, int length);

        byte this[int relativeIndex] { get; set; }
    }
}
