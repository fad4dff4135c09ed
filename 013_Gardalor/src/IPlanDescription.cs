using System;

namespace Gardalor
{
    /// <summary>
    /// GetFullPathToImage may return null, so callers must check it before use.
    /// </summary>
    public interface IPlanDescription
    {
        /// <summary>
        /// Id плана
        /// </summary>
        Guid ImageId { get; }

        /// <summary>
        /// Имя плана
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Полный путь плана (при чтении может быть NULL)
        /// </summary>
        string GetFullPathToImage();

        /// <summary>
        /// Получить сорс плана
        /// </summary>
        [Obsolete("GetSource is deprecated. Don't use!")]
        Object GetSource();
    }
}
