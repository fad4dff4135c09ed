/*
 * A split channel: incoming messages are rented from the byte pool and decoded as UTF-8, while
 * outgoing ones go to a separate channel.
 */
using Gardalor;

internal class ReceiverMessageChannel : MessageChannelBase
{
    private readonly IBytesPool _netClient;
    private readonly IMessageChannel _messageSender;
    private readonly string _name;

    public ReceiverMessageChannel(IBytesPool netClient, IBytesMemoryManager memoryManager, IMessageChannel messageSender, string name)
        : base(memoryManager)
    {
        if (netClient == null) {
            throw new System.ArgumentNullException("netClient");
        }
        _netClient = netClient;
        _messageSender = messageSender;
        _name = name;
    }

    public override bool IsDataAvailable()
    {
        return _netClient.GetAvailableCount() > 0;
    }

    public override string ReceiveMessage()
    {
        ThrowIfDisposed();
        // The rented block is disposed only after GetString has copied it into a new string.
        using (var data = _netClient.Rent(bytesMemoryManager))
        {
            ThrowIfDisposed();
            return System.Text.Encoding.UTF8.GetString(data.Buffer, data.Offset, data.Length);
        }
    }

    public override void SendMessage(string text)
    {
        // Null or empty text is not checked here, so the sender's own rules apply.
        _messageSender.SendMessage(text);
    }
}
