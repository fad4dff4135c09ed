namespace CommonTools.RegistryKey
{
    /// <summary>
    /// Версии Wow
    /// </summary>
    public enum RegistryWowVersion
    {
        /// <summary>
        /// 32-битная версия клиента(x32 или x86)
        /// </summary>
        X32 = 0,

        /// <summary>
        /// 32-битная версия клиента на 64-битной системе(x6432)
        /// </summary>
        X6432 = 1
    }
}
