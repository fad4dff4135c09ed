using Gardalor;
using Gardalor.Frames.Sound;

/// <summary>
/// Возможности декодера.
/// </summary>
public interface IDecoderCapabilities
{
    /// <summary>
    /// Проверка поддержки размера кадра.
    /// </summary>
    /// <param name="size">Размер кадра.</param>
    /// <returns>TRUE если размер поддерживается.</returns>
    bool IsSizeSupported(Int32Size size);

    /// <summary>
    /// Проверка поддержки звука.
    /// </summary>
    bool SupportsSound();

    /// <summary>
    /// Проверка поддержки перемотки.
    /// </summary>
    bool SupportsSeek();

    /// <summary>
    /// Проверка поддержки деинтерлейсинга.
    /// </summary>
    bool SupportsDeinterlacing();

    /// <summary>
    /// Проверка режима низкой задержки.
    /// </summary>
    bool IsLowLatency();
}

/// <summary>
/// Определение размера кадра.
/// </summary>
public interface IFrameSizeResolver
{
    /// <summary>
    /// Определяет размер кадра.
    /// </summary>
    /// <param name="request">Запрос размера кадра.</param>
    /// <returns>Размер кадра.</returns>
    Int32Size ResolveFrameSize(FrameSizeRequest request);
}
