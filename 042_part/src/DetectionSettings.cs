using System.IO;
using System.Linq;

/// <summary>
/// Where the queue counter's person detector comes from: its model, the encrypted file (*.enc) in the module's folder
/// (DetectorConstants.ModuleFolder, set when the analyst finds the module), and the score filter of the engine.
/// </summary>
internal sealed class DetectionSettings
{
    /// <summary>The decrypted model; throws when the module folder holds no model file.</summary>
    public byte[] LoadModel()
    {
        var file = Directory.GetFiles(DetectorConstants.ModuleFolder, "*.enc").OrderBy(f => f).FirstOrDefault();
        if (file == null)
            throw new FileNotFoundException("No model file in the module folder", DetectorConstants.ModuleFolder);
        using (var stream = File.OpenRead(file))
            return ModelDecryptor.DecryptStream(stream);
    }

    public float LoadScoreThreshold()
    {
        return (float)DetectorConstants.ScoreThreshold;
    }
}
