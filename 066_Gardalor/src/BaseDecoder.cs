using Gardalor;

/// <summary>
/// Сервис создания декодеров.
/// </summary>
public interface IDecoderService : IService
{
    /// <summary>Создает декодер требуемого типа.</summary>
    /// <param name="types">Тип кодирования.</param>
    /// <param name="params">Параметры для подключения.</param>
    /// <param name="deinterlacingMethod">Метод деинерлейсинга.</param>
    /// <returns>Декодер кадров.</returns>
    DecoderBase CreateDecoder(FrameDecoderTypes types, DecodingSubscriberParams @params, Gardalor.Decoders.PlatformInvoke.IppDeinterlacingMethod deinterlacingMethod = default(Gardalor.Decoders.PlatformInvoke.IppDeinterlacingMethod));

    /// <summary>Возвращает каталог декодеров.</summary>
    /// <returns>Каталог декодеров.</returns>
    DecoderCatalog GetDecoderCatalog();

    /// <summary>
    /// Создает декодер по источнику декодирования.
    /// </summary>
    /// <param name="source">Источник декодирования.</param>
    /// <param name="params">Параметры подключения.</param>
    /// <returns>Декодер.</returns>
    DecoderBase CreateDecoderFromSource(DecodingSource source, DecodingSubscriberParams @params);

    /// <summary>
    /// Создает декодер звука.
    /// </summary>
    /// <param name="frame">Фрейм со звуком.</param>
    /// <returns>Декодер звука.</returns>
    Gardalor.Sound.SoundDecoder CreateSoundDecoderFromFrame(Gardalor.Frames.Sound.RawSoundFrame frame);
    /// <summary>
    /// Takes an existing decoder together with the frame, unlike CreateSoundDecoderFromFrame.
    /// </summary>
    Gardalor.Sound.SoundDecoder CreateSoundDecoderFromFrameEx(Gardalor.Sound.SoundDecoder decoder, Gardalor.Frames.Sound.RawSoundFrame frame);
} //IDecoderService

/// <summary>Базовый класс управляемых декодеров.</summary>
public abstract class ManagedDecoderBase : DecoderBase2
{
} //ManagedDecoderBase
