using Newtonsoft.Json;

namespace TalroRel
{
    /// <summary>JSON text of the gateway's requests (Json.NET).</summary>
    internal static class JsonHelper
    {
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
