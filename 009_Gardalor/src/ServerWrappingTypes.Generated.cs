using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Common;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.MobilePush;

/// <summary>
/// Builds the receivers for one network client: plain, named by a control code, or relayed.
/// </summary>
// Left out of the build: older twin of IMessageChannelFactory (NetworkReader_Base.cs holds the one RtspSession calls).
#if SERVER_WRAPPING_LEFTOVERS
internal interface IMessageChannelFactory
{
    IMessageReceiver CreateChannel(INetworkClient streamReceiver, IBytesMemoryManager manager);
    IMessageReceiver CreateNamedChannel(INetworkClient streamReceiver, IBytesMemoryManager manager, string controlCode);
    IMessageReceiver CreateRelayChannel(INetworkClient streamReceiver, IBytesMemoryManager manager, string controlCode);
}
#endif

internal static class JsonFieldNames
{
    public const string ChannelsField = "channels";
    public const string StatusField = "status";
}

// Left out of the build: older generation of the RTSP text channels (INetworkClient, IMessageReceiver, TextChannelBase stand nowhere); the *MessageChannel.cs files replace them.
#if SERVER_WRAPPING_LEFTOVERS
internal partial class NetworkTextChannel : TextChannelBase
{
    public override bool IsConnected() {
        return _externalMessageReceiver.IsConnected;
    }

    public NetworkTextChannel(INetworkClient netClient, IBytesMemoryManager memoryManager, IMessageReceiver externalMessageReceiver, string controlCode) : base(memoryManager) {
        if (netClient == null) {
            throw new ArgumentNullException("netClient");
        }
        if (externalMessageReceiver == null) {
            throw new ArgumentNullException("externalMessageReceiver");
        }
        _netClient = netClient;
        _externalMessageReceiver = externalMessageReceiver;
        _controlCode = controlCode;
    }

    public override string ReceiveMessage() {
        return _externalMessageReceiver.ReceiveMessage();
    }

    public override void SendMessage(string text) {
        // An empty string is rejected the same way as null, so a zero-length message is never
        // sent.
        if (string.IsNullOrEmpty(text)) {
            throw new ArgumentNullException("text");
        }
        // Four bytes per UTF-16 char is above the UTF-8 worst case of three, so the buffer can
        // never be too small. For example, "é" has length 1, needs 2 bytes and gets 4.
        using (IReferencedBytes bytes = _memoryManager.CreateReferencedBytes(text.Length * 4)) {
            int count = Encoding.UTF8.GetBytes(text, 0, text.Length, bytes.Buffer, bytes.Offset);
            if (count <= 0) {
                throw new ArgumentOutOfRangeException("text");
            }
            // Checked after encoding, right before the client is used, so a channel disposed
            // meanwhile sends nothing.
            ThrowIfDisposed();
            // Only the encoded count is sent, not the unused tail of the oversized buffer.
            using (IReferencedBytes subBytes = bytes.CreateSubReferencedBytes(0, count)) {
                _netClient.Send(subBytes);
                return;
            }
        }
    }
}

internal partial class RelayTextChannel : TextChannelBase
{
    public override bool IsConnected() {
        return _messageReceiver.IsConnected;
    }

    public RelayTextChannel(INetworkClient netClient, IBytesMemoryManager memoryManager, IMessageReceiver messageReceiver, string controlCode) : base(memoryManager) {
        if (netClient == null) {
            throw new ArgumentNullException("netClient");
        }
        _netClient = netClient;
        _messageReceiver = messageReceiver;
        _controlCode = controlCode;
    }

    public override string ReceiveMessage() {
        ThrowIfDisposed();
        using (IReferencedBytes bytes = _netClient.Receive(_memoryManager)) {
            // Checked again after Receive returns, so a channel disposed during the call throws
            // instead of returning text.
            ThrowIfDisposed();
            // Each received block is decoded as one whole UTF-8 message.
            return Encoding.UTF8.GetString(bytes.Buffer, bytes.Offset, bytes.Length);
        }
    }

    public override void SendMessage(string text) {
        _messageReceiver.SendMessage(text);
    }
}

internal class BufferedTextChannel : TextChannelBase
{
    /// <summary>
    /// This counts as connected only while the client holds buffered bytes, not while the socket is
    /// open.
    /// </summary>
    public override bool IsConnected() {
        return _netClient.GetBufferedCount() > 0;
    }

    public BufferedTextChannel(INetworkClient netClient, IBytesMemoryManager memoryManager) : base(memoryManager) {
        _netClient = netClient;
    }

    public override string ReceiveMessage() {
        ThrowIfDisposed();
        using (IReferencedBytes bytes = _netClient.Receive(_memoryManager)) {
            ThrowIfDisposed();
            return Encoding.UTF8.GetString(bytes.Buffer, bytes.Offset, bytes.Length);
        }
    }

    /// <summary>
    /// Same sending rules as NetworkTextChannel: non-empty text, a buffer of four bytes per char,
    /// and only the encoded bytes are sent.
    /// </summary>
    public override void SendMessage(string text) {
        if (string.IsNullOrEmpty(text)) {
            throw new ArgumentNullException("text");
        }
        using (IReferencedBytes bytes = _memoryManager.CreateReferencedBytes(text.Length * 4)) {
            int count = Encoding.UTF8.GetBytes(text, 0, text.Length, bytes.Buffer, bytes.Offset);
            if (count <= 0) {
                throw new ArgumentOutOfRangeException("text");
            }
            ThrowIfDisposed();
            using (IReferencedBytes subBytes = bytes.CreateSubReferencedBytes(0, count)) {
                _netClient.Send(subBytes);
                return;
            }
        }
    }
}
#endif

// Left out of the build: twin of IServerSettingsStore in NetHttpServer_ws.cs.
#if SERVER_WRAPPING_LEFTOVERS
public interface IServerSettingsStore : IService
{
    void SaveServerSettings(ServerSettings serverSettings);
    void SaveSingleServerConfig(SingleServerConfig singleServerConfig);
    Guid GenerateServerId();
    ServerSettings GenerateNewServerSettings();
}
#endif

internal static class MediaTypes
{
    public const string XmlMediaType = "application/xml";
    public const string JsonMediaType = "application/json";
}

internal static class PlatformNames
{
    public const string WebPlatformName = "Web";
}

// Left out of the build: no caller, and the licence store and session types they name stand nowhere.
#if SERVER_WRAPPING_LEFTOVERS
public interface ILicenseManagerFactory : IService
{
    ILicenseManager GetLicenseManager(int serverIndex);
    ILicenseManager GetDefaultLicenseManager();
}

internal interface IAuthenticationGateway : IAuthExpiryReader
{
    AuthenticationResult Authenticate(ICredentialsRequest sender, string controlCode, IBytesMemoryManager streamReceiver, AuthInfo auth);
    SessionToken ExchangeSession(ICredentialsRequest sender, AuthenticationResult handle, ReadOnlyCollection<SessionClaim> channelIndices, IBytesMemoryManager manager);
}

internal interface IAuthExpiryReader
{
    DateTime? GetSessionExpiry(string login, AuthInfo auth);
}
#endif

public interface IWatchdogClient
{
    string Endpoint { get; }
    Task SendCommandAsync(byte priority, CancellationToken ct = default(CancellationToken));
    Task ConnectAsync(CancellationToken ct = default(CancellationToken));
    Task DisconnectAsync(CancellationToken ct = default(CancellationToken));
    Task<Gardalor.ClientServer.Watchdog.WatchdogInfo> GetInfoAsync(CancellationToken ct = default(CancellationToken));
    Task<bool> IsAliveAsync(CancellationToken ct = default(CancellationToken));
}

// Left out of the build: ILicenseManager: no caller; IMobilePushSender and IMobilePushDeviceRegistry: twins of IMobilePushSender.cs and IMobilePushDeviceRegistry.cs.
#if SERVER_WRAPPING_LEFTOVERS
public interface ILicenseManager : IReplicationArchiveProvider
{
    event Action<AvailabilityStatus> AvailabilityChanged;
    event Action<Guid> ServerAdded;
    event Action<Guid> ServerRemoved;
    event Action<SingleServerConfig> SingleServerConfigChanged;
    void SaveLicenseParams(LicParams licParams);
    void ApplyServerState(ServerStates state);
    bool IsLicenseParamsIncorrect(LicParams licParams);
    LicenseStore Licensing { get; }
}

public interface IMobilePushSender : IService
{
    void PushMessages(IEnumerable<MobilePushRunnableMessage> messages);
}

public interface IMobilePushDeviceRegistry : IService
{
    IEnumerable<MobilePushDeviceInfo> Devices { get; }
    bool ContainsDevice(MobilePushDeviceInfo info);
    bool CanSendTo(MobilePushDeviceInfo info);
    bool IsDeviceActive(MobilePushDeviceInfo info);
}
#endif
