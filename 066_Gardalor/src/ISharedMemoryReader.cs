using System;
using Gardalor;

/// <summary>
/// Интерфейс доступа к записанным данным видеозаписи.
/// </summary>
internal interface ISharedMemoryReader : IDisposable, IReferencedData
{
    /// <summary>
    /// Получить представление кадра.
    /// </summary>
    /// <returns>Буфер кадра.</returns>
    FrameBuffer GetFrameView();

    /// <summary>
    /// Получить доступ к данным со смещением.
    /// </summary>
    /// <param name="offset">Смещение.</param>
    /// <returns>Доступ к данным.</returns>
    ISharedMemoryReader Slice(int offset);
}
