using System;

namespace Gardalor
{
    /// <summary>
    /// Интерфейс менеджера памяти
    /// </summary>
    public interface IBytesMemoryManager : IDisposable
    {
        /// <summary>
        /// Создает буфер для кадра
        /// </summary>
        /// <param name="size">Размер буфера</param>
        /// <returns>Объект обертки буфера кадра</returns>
        IReferencedBytes CreateReferencedBytes(int size);

        /// <summary>
        /// Создает буфер для кадра
        /// </summary>
        /// <param name="bytes">Буфер с данными кадра</param>
        /// <returns>Объект обертки буфера кадра</returns>
        IReferencedBytes CreateReferencedBytesFrom(byte[] bytes);

        /// <summary>
        /// Создает буфер для кадра
        /// </summary>
        /// <param name="bytes">Буфер с данными кадра. Данные копируются в новый буфер</param>
        /// <param name="offset">Сдвиг в буфере с данными кадра, с которого начинаются данные кадра</param>
        /// <param name="count">Размер буфера</param>
        /// <returns>Объект обертки буфера кадра</returns>
        IReferencedBytes CreateReferencedBytesFrom(byte[] bytes, int offset, int count);
    }
}
