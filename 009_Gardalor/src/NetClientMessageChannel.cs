/*
 * A message channel that reads through another channel and writes UTF-8 bytes to a byte pool; data
 * availability reflects only whether that other channel is open.
 */
using Gardalor;

internal class NetClientMessageChannel : MessageChannelBase
{
    private readonly IBytesPool _netClient;
    private readonly IMessageChannel _externalMessageReceiver;
    private readonly string _name;

    /// <summary>
    /// Both the pool and the receiving channel are required, but name may be null.
    /// </summary>
    public NetClientMessageChannel(IBytesPool netClient, IBytesMemoryManager memoryManager, IMessageChannel externalMessageReceiver, string name)
        : base(memoryManager)
    {
        if (netClient == null) {
            throw new System.ArgumentNullException("netClient");
        }
        if (externalMessageReceiver == null) {
            throw new System.ArgumentNullException("externalMessageReceiver");
        }
        _netClient = netClient;
        _externalMessageReceiver = externalMessageReceiver;
        _name = name;
    }

    public override bool IsDataAvailable()
    {
        return _externalMessageReceiver.IsOpen;
    }

    public override string ReceiveMessage()
    {
        return _externalMessageReceiver.ReceiveMessage();
    }

    public override void SendMessage(string text)
    {
        if (string.IsNullOrEmpty (text)) {
            throw new System.ArgumentNullException ("text");
        }
        // UTF-8 needs at most three bytes per UTF-16 char, so Length*4 always fits: "hé" (2 chars)
        // gets 8 bytes and encodes to 3.
        using (var sendingStorage = bytesMemoryManager.CreateReferencedBytes (text.Length*4)) {
            var used = System.Text.Encoding.UTF8.GetBytes (text, 0, text.Length, sendingStorage.Buffer, sendingStorage.Offset);
            if (used <= 0) {
                throw new System.ArgumentOutOfRangeException ("text");
            }
            ThrowIfDisposed ();
            // Only the used bytes from the start of the buffer are passed on, not the whole
            // storage.
            using (var toSend = sendingStorage.CreateSubReferencedBytes (0, used)) {
                _netClient.Return(toSend);
            }
        }
    }
}
