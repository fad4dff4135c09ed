/// <summary>Objects as JSON text (Json.NET), for the answers of the raw HTTP processors.</summary>
internal static class JsonConverter
{
    public static string Serialize(object obj, bool indented)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(obj, indented ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
    }
}
