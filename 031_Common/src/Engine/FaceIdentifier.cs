using System.Linq;
using FaceRecognition.Common;

/// <summary>
/// Finds the person of the database whose photo index is likest to a face's index.
/// </summary>
internal class FaceIdentifier : IFaceStorage
{
    private readonly IIndexSerializer _serializer;
    private readonly ChannelTracker _tracker;

    public FaceIdentifier(IIndexSerializer serializer, ChannelTracker tracker)
    {
        _serializer = serializer;
        _tracker = tracker;
    }

    public FaceRecord Identify(byte[] faceIndex, double threshold, out double likeness)
    {
        likeness = 0;
        var data = _tracker.Data;
        if (data == null || faceIndex == null)
        {
            return null;
        }

        FaceRecordBinaryData best = null;
        foreach (var binary in data.BinaryData.Where(b => b.FaceCompressedIndex.Bytes?.Length > 0))
        {
            double current = _serializer.Compare(faceIndex, binary.FaceCompressedIndex.Bytes);
            if (current > likeness)
            {
                likeness = current;
                best = binary;
            }
        }

        return best != null && likeness >= threshold ? data.Records.FirstOrDefault(r => r.Id == best.RecordId) : null;
    }
}
