namespace Gardalor
{
    /// <summary>Copies of configuration objects that share nothing with the original (through serialization).</summary>
    public static class ConstructionHelper
    {
        public static T CreateNewInstance<T>(T source)
        {
            return source == null ? default(T) : (T)Util.SerializationHelper.Deserialize(Util.SerializationHelper.Serialize(source));
        }
    }
}
