using System;
using FaceRecognition.Settings;

/// <summary>
/// A face engine as the analyst drives it: started once with the SDK folder (where its licence is
/// checked), then set to the frame size, after which it hands out a recognizer for that size.
/// </summary>
public interface IFaceEngine : IDisposable
{
    /// <summary>Loads the engine from the SDK folder. Throws when the engine refuses to start.</summary>
    void Initialize(string sdkPath, FaceSettings settings);

    /// <summary>True once the engine has started.</summary>
    bool IsReady { get; }

    IIndexSerializer GetIndexSerializer();

    void Configure(int frameWidth, int frameHeight);

    /// <summary>A recognizer for the size last given to Configure.</summary>
    IFaceRecognizer GetRecognizer();
}
