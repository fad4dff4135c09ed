using System.Runtime.InteropServices;

namespace FaceRecognition.Client.Configurator.ThreeDiVi
{
    /// <summary>The configurator's side of the 3DiVi face analyst (same id as the analyst).</summary>
    [Guid("90CCBB3C-1394-4C55-AF89-C160679F05D0")]
    internal class ThreeDiViClient : FaceAnalystClient
    {
    }
}
