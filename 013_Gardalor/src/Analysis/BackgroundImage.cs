using System;

namespace Gardalor.Analysis
{
    /// <summary>
    /// Класс, содержащий информацию о фоне
    /// </summary>
    /// <remarks>Данный класс необязателен к использованию</remarks>
    public class BackgroundImage
    {
        /// <summary>
        /// Fields stay null until they are set.
        /// </summary>
        public BackgroundImage() { }

        public BackgroundImage(BackgroundImage bg)
        {
            // Deep copy: the new instance shares no buffers with the source. The source's
            // Background and IsBackground must not be null.
            Background = ImageData.GetDeepCopy(bg.Background);
            IsBackground = new bool[bg.IsBackground.Length];
            Array.Copy(bg.IsBackground, IsBackground, bg.IsBackground.Length);
        }

        /// <summary>
        /// Последнее фоновое изображение
        /// </summary>
        public ImageData Background;

        /// <summary>
        /// Содержит true для учавствков картинки, на которых был замечен фон
        /// </summary>
        public bool[] IsBackground;
    }
}
