namespace CommonTools.RegistryKey
{
    /// <summary>
    /// Типы расположения директории в реестре
    /// </summary>
    public enum RegistryKeyLocation
    {
        /// <summary>
        /// Расположение для 32-битных клиентов то же самое, что и для 64-битных.
        /// </summary>
        Default = 0,

        /// <summary>
        /// HKEY_CURRENT_USER.
        /// </summary>
        Hkcu = 1,

        /// <summary>
        /// HKEY_LOCAL_MACHINE.
        /// </summary>
        Hklm = 2,
    }
}
