/*
 * Answers IClientVersionInfo queries with hard-coded values; nothing is read at runtime.
 */
using Gardalor;
using Gardalor.Base.ApiModels;
using System.ServiceModel.Web;

public class ClientVersionInfo : IService, IClientVersionInfo {
    public string Description() {
        return "";
    }
    /// <summary>
    /// Literal version strings; each release needs them edited here.
    /// </summary>
    public string ClientVersion() {
        return "2.3.341";
    }
    public string ConfigVersion() {
        return "1.12";
    }
    public int Priority() {
        return 1;
    }
}
