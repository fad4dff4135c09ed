using Gardalor;

/// <summary>
/// Базовый класс для декодеров видео.
/// </summary>
public abstract class VideoDecoderBase : DecoderBase2
{
    /// <summary>Ширина кадра.</summary>
    protected int Width;

    /// <summary>Высота кадра.</summary>
    protected int Height;

    /// <summary>Формат пикселей кадров после декодирования.</summary>
    protected McPixelFormats PixelFormat;

    /// <summary>Количество байт в строке.</summary>
    protected int BytesPerLine;

    /// <summary>Количество каналов.</summary>
    protected int ChannelCount;

    /// <summary>Спец. данные декодера.</summary>
    public abstract byte[] SpecInitData
    {
        // Codec-specific initialization data last passed to the decoder.
        get;
    } //SpecInitData

    /// <summary>Готовность декодера.</summary>
    public abstract bool IsReady
    {
        // Callers should check this before decoding.
        get;
    } //IsReady

    /// <summary>Инициализирует декодер.</summary>
    /// <returns>Результат.</returns>
    public abstract int InitializeWithSpec(byte[] specInitData);

    /// <summary>Декодирует данные.</summary>
    /// <returns>True - если данные декодированны; False - если нет.</returns>
    public abstract bool TryDecodeFrame(IReferencedBytes data, ref VideoRequiredTypes requiredTypes, ref DecodedFrame2 result, ref ConvertedFrame converted, Int32Size requiredSize);

    /// <summary>Декодирует данные без преобразования.</summary>
    /// <returns>True - если данные декодированны; False - если нет.</returns>
    public abstract bool TryDecodeRawFrame(IReferencedBytes data, ref VideoRequiredTypes requiredTypes, ref DecodedFrame2 result, ref ConvertedFrame converted, Int32Size requiredSize);

    /// <summary>Контекст декодера.</summary>
    public DecoderContext Context { get; set; }

    /// <summary>Поддерживается ли прямое копирование.</summary>
    public override bool SupportsDirectCopy
    {
        get
        {
            // Every video decoder reports direct copy as supported unless a subclass overrides
            // this.
            return true;
        }
    } //SupportsDirectCopy
} //VideoDecoderBase
