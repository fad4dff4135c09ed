using System.Runtime.InteropServices;

namespace FaceRecognition.Client.Configurator.Cognitec
{
    /// <summary>The configurator's side of the Cognitec face analyst (same id as the analyst).</summary>
    [Guid("a202c213-5e53-4ba0-93a3-a761274bcba8")]
    internal class CognitecClient : FaceAnalystClient
    {
    }
}
