/*
 * Fixed identifiers as GUID-format strings. Code needing a Guid must parse them, and const values
 * compile into the code that uses them.
 */
namespace Configurator.TabCameras.TabAnalyze
{
    internal static class AnalyticItemTypes
    {
        public const string SoundDetectorId = "07EA4B56-559B-4AB7-B8A7-80EB116BF56D";
        public const string FaceDetectorId = "57EA4B56-559B-4AB7-B8A7-80EB116BF56D";
        public const string InteractiveSearchId = "11EA4B56-559B-4AB7-B8A7-80EB116BF56D";
    }
}
