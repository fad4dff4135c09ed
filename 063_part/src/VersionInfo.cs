/// <summary>
/// Reports constant version data: a label, build and API version strings, and an integer format
/// level fixed at 1.
/// </summary>
public class VersionInfo : Gardalor.IService, IVersionInfo {
    public VersionInfo() {
    }

    public string Label() {
        return "";
    }

    public string BuildVersion() {
        return "2.3.341";
    }

    public string ApiVersion() {
        return "1.12";
    }

    public int FormatLevel() {
        return 1;
    }
}
