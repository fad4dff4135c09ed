using System.Text.RegularExpressions;

namespace Gardalor.RealTimeFrameProviding;

/// <summary>
/// Matching rules for finding a camera by brand, model or MAC prefix. A null MacPrefixList means
/// MAC prefixes play no part in matching.
/// </summary>
public class CamDiscoveryInfo
{
    public Regex BrandRegex;
    public Regex ModelRegex;

    /// <summary>
    /// If no Macs needed, use null
    /// </summary>
    public string[] MacPrefixList;
    public bool IsModelMac;
    public string DefaultPort;
    public string DefaultUsername;
    public string DefaultPassword;
    public Dictionary<string, string> AdditionalInfoMap = new Dictionary<string, string>();

    public CamDiscoveryInfo(Regex brandRegex)
    {
        this.BrandRegex = brandRegex;
        // An empty pattern matches any string, so with only a brand given, every model is
        // accepted.
        ModelRegex = new Regex(string.Empty);
        MacPrefixList = null;
    }

    public CamDiscoveryInfo(Regex brandRegex, Regex modelRegex)
    {
        this.BrandRegex = brandRegex;
        this.ModelRegex = modelRegex;
        this.MacPrefixList = null;
    }

    /// <summary>
    /// Discovery info for a brand, model and mac search
    /// </summary>
    /// <param name="brandRegex">Brand name</param>
    /// <param name="modelRegex">Model name</param>
    /// <param name="MacPrefexis">Mac prefixes</param>
    public CamDiscoveryInfo(Regex brandRegex, Regex modelRegex, bool IsModelMac, params string[] MacPrefexis)
    {
        this.BrandRegex = brandRegex;
        this.ModelRegex = modelRegex;
        this.MacPrefixList = MacPrefexis;
        this.IsModelMac = IsModelMac;
    }

    /// <summary>
    /// Discovery Info for a mac only search
    /// </summary>
    public CamDiscoveryInfo(bool IsModelMac, params string[] MacPrefexis)
    {
        this.MacPrefixList = MacPrefexis;
        this.IsModelMac = IsModelMac;
        this.BrandRegex = null;
        this.ModelRegex = null;
    }

}
