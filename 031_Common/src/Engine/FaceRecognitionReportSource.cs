using System.Collections.Generic;
using FaceRecognition.Common;

/// <summary>
/// Gives the face reports the persons of the face database.
/// </summary>
internal abstract class FaceRecognitionReportSource
{
    public abstract List<FaceRecord> GetRecords();
}
