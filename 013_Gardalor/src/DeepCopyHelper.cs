namespace Gardalor.Common
{
    /// <summary>A copy of a serializable object and of everything it holds (the editors edit copies of the config's parts).</summary>
    public static class DeepCopyHelper
    {
        public static T DeepCopy<T>(T source)
        {
            return ConstructionHelper.CreateNewInstance(source);
        }
    }
}
