
namespace Configurator
{
    // The interfaces that the older camera editor (the ChannelSettingsEditor*.cs slices) names in its base list.
    // Nothing calls through the ones without members; they carry no more than their callers show.

    /// <summary>A part that holds the frame decoding service its previews decode with.</summary>
    internal interface IFrameDecodingServiceOwner
    {
        FrameDecodingService FrameDecodingService { get; }
    }

    internal interface IMessagesController
    {
    }

    internal interface ISettingsEditor
    {
    }

    internal interface IRefreshableControl
    {
    }

    internal interface IStorable
    {
    }

    internal interface IChannelSettingsView
    {
    }

    // ReSharper disable once InconsistentNaming
    internal interface CommonApplicationDeveloperTools_AppScope_
    {
    }
}
