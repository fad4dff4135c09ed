using System;

namespace Basic.Device.Discovery.Verificators.RegularExpression
{
    /// <summary>
    /// Values are powers of two so they can be combined. None (0) means no restriction.
    /// </summary>
    [Flags]
    public enum RegexVerificationFlags
    {
        None = 0,
        /// <summary>
        /// Запрещеает параметрам играться с зашитыми в регулярном выражении портами
        /// </summary>
        ForbidUsingAdditionalParameters = 1,
        /// <summary>
        /// Проверяет только на наличие ключевой фразы в ответе сервера
        /// </summary>
        StrongCheckingOnly = 2,
        /// <summary>
        /// Проверяет только ключевые фразы, связанные с подтверждением производителя камеры
        /// </summary>
        BrandVerificationOnly = 4,
    }
}
