using System.Threading.Tasks;
using Gardalor.Action_;
using FaceRecognition.Commands;
using FaceRecognition.Settings;

/// <summary>
/// Serves the face commands of the clients (face database edits and reads) for one channel.
/// </summary>
internal interface IFaceChannel
{
    void Initialize(ChannelSettings settings, IIndexSerializer serializer, IFaceStorage storage,
        GenerateEventDelegate generateEvent, ChannelTracker tracker);

    /// <summary>From now on every command is answered as a module that failed to load.</summary>
    void Shutdown();

    /// <param name="recognizer">Makes the index of a photo sent without one; null while there is none.</param>
    Task<FaceCommandResult> HandleCommandAsync(FaceCommand command, IFaceRecognizer recognizer);
}
