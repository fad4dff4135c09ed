/*
 * Reports the engine as installed only when the engine library check passes and both SDK module
 * folders, aaotb and eoawt, exist on disk.
 */
using PlateRecognition.Common;

public static class EngineAvailability
{
    public static bool IsEngineInstalled()
    {
        var engineLibraryExists = EngineLibraryPaths.CheckEngineLibraryExists();
        var aaotbExists = System.IO.Directory.Exists(SdkPaths.AaotbPath);
        var eoawtExists = System.IO.Directory.Exists(SdkPaths.EoawtPath);
        return (aaotbExists && eoawtExists) && engineLibraryExists;
    }
}
