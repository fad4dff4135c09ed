/// <summary>
/// Connection, streaming, waiting and closing operations that FrameGrabberBase drives on a frame
/// source.
/// </summary>
public interface IFrameSource
{
    bool IsEndOfStream { get; }
    bool IsConnected();
    void Disconnect();
    void StartStreaming();
    void WaitMs(int milliseconds);
    void SendFinAck();
    void Connect();
    void Close();
}
