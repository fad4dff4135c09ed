using System;

namespace Gardalor.GUI
{
    /// <summary>
    /// Видеотрансформер, который может преобразоввать кадр с помощью своей логики. <p/>
    /// Если трансформер не момент вызова трансформации отключен (<c>IsEnabled == false</c>),
    /// то метод <see cref="TransformFrame"/> может не вызываться или может произойти исключение.
    /// </summary>
    public interface IVideoTransformer
    {
        /// <summary>
        /// Вызывается всегда, когда параметры трансформации меняются.
        /// </summary>
        event EventHandler TransformationParamsChanged;

        /// <summary>
        /// Включен ли трансформер.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Трансфомрция кадра. В нативном коде выделяется память под трансформируемый кадр.
        /// Отказ от потока может привести к утечки,
        /// т.е. нет гарантий, что данный метод не будет выполняться в отдельном потоке,
        /// который будет дальше тихо пропадать, сохраняя необходимую память.
        /// </summary>
        /// <param name="originalImage">Оригинальный образ</param>
        /// <param name="transformImage">Результат трансформации</param>
        /// <returns></returns>
        VideoTransformerResult TransformFrame(ReferencedImage originalImage, ReferencedImage transformImage);
    }

    /// <summary>
    /// default(VideoTransformerResult) has WasTransfromed false, so an uninitialized result reads
    /// as "frame not transformed".
    /// </summary>
    public struct VideoTransformerResult
    {
        /// <summary>
        /// Была ли произведена трансформация.
        /// Например, трансформер может решить не обрабатывать кадр, если это не ключевой кадр.
        /// </summary>
        public readonly bool WasTransfromed;

        /// <summary>
        /// Создать структуру результата трансформации.
        /// </summary>
        public VideoTransformerResult(bool wasTransfromed)
        {
            // The only way to get true is through this constructor, because the field is readonly.
            WasTransfromed = wasTransfromed;
        }
    }
}
