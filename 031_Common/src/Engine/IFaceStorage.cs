using FaceRecognition.Common;

/// <summary>
/// The persons of the face database with the indexes of their photos, searched for a face.
/// </summary>
public interface IFaceStorage
{
    /// <summary>
    /// The person whose photo is likest to the face, if the likeness reaches the threshold; else null.
    /// </summary>
    FaceRecord Identify(byte[] faceIndex, double threshold, out double likeness);
}
