/// <summary>
/// Writes the data of one frame as a record on each call.
/// </summary>
interface IRecordWriter{
    void WriteRecord (FrameData frame);
}
