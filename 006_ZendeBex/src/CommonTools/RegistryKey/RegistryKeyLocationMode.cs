namespace CommonTools.RegistryKey
{
    /// <summary>
    /// Типы расположения Software или System директории.
    /// </summary>
    public enum RegistryKeyLocationMode
    {
        /// <summary>
        /// Software.
        /// </summary>
        Software = 0,

        /// <summary>
        /// System.
        /// </summary>
        System = 1,
    }
}
