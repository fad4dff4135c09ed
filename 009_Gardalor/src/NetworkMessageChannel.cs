/*
 * A message channel over a single byte pool: it rents a block to read one UTF-8 message and passes
 * encoded text back to the pool to send.
 */
using Gardalor;

internal class NetworkMessageChannel : MessageChannelBase
{
    private readonly IBytesPool _netClient;

    public NetworkMessageChannel(IBytesPool netClient, IBytesMemoryManager memoryManager)
        : base(memoryManager)
    {
        _netClient = netClient;
    }

    public override bool IsDataAvailable()
    {
        return _netClient.GetAvailableCount() > 0;
    }

    public override string ReceiveMessage()
    {
        // Disposal is checked both before and after renting, so a channel disposed in between
        // throws instead of decoding.
        ThrowIfDisposed();
        using (var data = _netClient.Rent(bytesMemoryManager))
        {
            ThrowIfDisposed();
            return System.Text.Encoding.UTF8.GetString(data.Buffer, data.Offset, data.Length);
        }
    }

    public override void SendMessage(string text)
    {
        if (string.IsNullOrEmpty (text)) {
            throw new System.ArgumentNullException ("text");
        }
        // Four bytes per char covers UTF-8's worst case, and null or empty text throws before any
        // buffer is made.
        using (var sendingStorage = bytesMemoryManager.CreateReferencedBytes (text.Length*4)) {
            var used = System.Text.Encoding.UTF8.GetBytes (text, 0, text.Length, sendingStorage.Buffer, sendingStorage.Offset);
            if (used <= 0) {
                throw new System.ArgumentOutOfRangeException ("text");
            }
            ThrowIfDisposed ();
            using (var toSend = sendingStorage.CreateSubReferencedBytes (0, used)) {
                _netClient.Return(toSend);
            }
        }
    }
}
