using System;
using System.Windows;
using System.Windows.Media;

namespace SolveTro
{
    /// <summary>
    /// Output contract for one player. The channel pushes frames in, and the page reads back time,
    /// zoom and screenshots.
    /// </summary>
    public interface IFrameDisplayer : IDisposable
    {
        /// <summary>
        /// Ответственность за установку изображения и за "протокол взаимодействия" (так сказать) 
        /// лежит на классе, осуществляющем вывод. Вызывается со стороны канала.
        /// </summary>
        /// <param name="frame">Информационный объект с новым кадром</param>
        void SetFrame(FrameInfo frame);

        /// <summary>
        /// Установка нового звукового кадра для воспроизведения
        /// </summary>
        /// <param name="frame">Информационный объект с новым звуковым кадром</param>
        void SetSoundFrame(SoundFrameInfo frame);

        /// <summary>
        /// Связь страницы с каналом - событие запуска вывода видеоизображения
        /// </summary>
        event EventHandler VideoStarted;
        /// <summary>
        /// Может ли интерфейс отображать метку времени
        /// </summary>
        bool CanShowTimestamp { get; }
        /// <summary>
        /// Полная сумма задержек прохождения видеопотока
        /// </summary>
        /// <returns>Сумма задержек TimeSpan</returns>
        TimeSpan GetDelayMs();

        /// <summary>
        /// Получение метки времени, соответствующей воспроизводимому в данный момент кадру
        /// </summary>
        DateTime GetCurTimeStamp();

        /// <summary>
        /// Событие, возникающее при попытке запустить декодирование потока, 
        /// формат которого плеер не поддерживает
        /// </summary>
        event EventHandler StreamNotSupported;

        /// <summary>
        /// Установка угла поворота элемента вывода.
        /// </summary>
        /// <param name="angle">Передается целочисленное значение угла в градусах.</param>
        void SetRotationAngle(int angle);

        /// <summary>
        /// Установка таргета для трансформации масштаба
        /// </summary>
        /// <param name="center">Координаты центра в проекции на X и на Y</param>
        /// <param name="scaleX">Значение масштабного фактора для оси X</param>
        /// <param name="scaleY">Значение масштабного фактора для оси Y</param>
        void Zoom(Point center, double scaleX, double scaleY);

        /// <summary>
        /// Получение трансформации масштаба текущего плеера
        /// </summary>
        /// <returns>Объект, содержащий информацию о трансформации масштаба</returns>
        ScaleTransform GetScaleTransform();

        /// <summary>
        /// Сброс масштаба во всех его проявлениях
        /// </summary>
        void ResetZoom();

        /// <summary>
        /// Переключение звука в плеере
        /// </summary>
        /// <param name="soundOn">true - включить звук, false - выключить звук</param>
        void SwitchSound(bool soundOn);

        /// <summary>
        /// Установка нового значения громкости (уровня сигнала)
        /// </summary>
        /// <param name="volume">Значение уровня сигнала</param>
        void SetVolume(double volume);

        /// <summary>
        /// Получение скриншота из "активного" плеера
        /// </summary>
        /// <returns>Снимок</returns>
        byte[] TakeScreenshot();

    }
}
