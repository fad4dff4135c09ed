using Dalledor.Verify;
using Recar2.Core;
using Recar2.Internals;

namespace Recar2
{
    /// <summary>
    /// Параметры инициализации ядра распознавания.
    /// </summary>
    public sealed class VideoCoreInitializationParameters : BaseCoreInitializationParameters
    {
        /// <summary>
        /// Both counts are limited to 0 through 16 by their setters and start at the upper bound.
        /// </summary>
        int _videoProcessChannelCount;
        int _videoOnlyViewChannelCount;


        /// <summary>
        /// Получает или задает число каналов для выполнения распознавания изображений для видео потока.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException"> Устанавливаемое число каналов превышает максимально возможное. </exception>
        public int VideoProcessChannelCount
        {
            get { return _videoProcessChannelCount; }

            set
            {
                Argument.IsInRange(0, value, 16, "value");
                _videoProcessChannelCount = value;
            }
        }


        /// <summary>
        /// Получает или задает число каналов, предназначенных для работы только с видео изображениями.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException"> Устанавливаемое число каналов превышает максимально возможное. </exception>
        public int VideoOnlyViewChannelCount
        {
            get { return _videoOnlyViewChannelCount; }

            set
            {
                Argument.IsInRange(0, value, 16, "value");
                _videoOnlyViewChannelCount = value;
            }
        }


        /// <summary>
        /// Получает или задает значение, указывающее на необходимость обнаружения видеоисточников при инициализации ядра платформы. По умолчанию определено как «<see langword="true" />».
        /// </summary>
        public bool LookupVideoSources { get; set; }


        /// <summary>
        /// Инициализирует новый экземпляр структуры <see cref="T:Recar2.VideoCoreInitializationParameters" />.
        /// </summary>
        public VideoCoreInitializationParameters()
        {
            _videoProcessChannelCount = 16;
            _videoOnlyViewChannelCount = 16;
            // Video sources are looked up at start-up unless the caller turns this off.
            LookupVideoSources = true;
        }


        /// <summary>
        /// A video core never requests image channels, so the image count is forced to zero before
        /// the shared fields are written by the base class.
        /// </summary>
        internal override void SaveTo(KernelInitializationParameters parameters)
        {
            parameters.ImageProcessChannelCount = 0;
            parameters.VideoProcessChannelCount = VideoProcessChannelCount;
            parameters.VideoOnlyViewChannelCount = VideoOnlyViewChannelCount;

            base.SaveTo(parameters);
        }
    }


    /// <summary>
    /// Параметры инициализации ядра распознавания.
    /// </summary>
    public sealed class ImageCoreInitializationParameters : BaseCoreInitializationParameters
    {
        /// <summary>
        /// Limited to 0 through 16. The default is the maximum of 16.
        /// </summary>
        int _imageProcessChannelCount;


        /// <summary>
        /// Получает или задает число каналов для выполнения распознавания изображений.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException"> Устанавливаемое число каналов превышает максимально возможное. </exception>
        public int ImageProcessChannelCount
        {
            get { return _imageProcessChannelCount; }

            set
            {
                Argument.IsInRange(0, value, 16, "value");
                _imageProcessChannelCount = value;
            }
        }


        /// <summary>
        /// Инициализирует новый экземпляр структуры <see cref="T:Recar2.ImageCoreInitializationParameters" />.
        /// </summary>
        public ImageCoreInitializationParameters()
        {
            _imageProcessChannelCount = 16;
        }


        /// <summary>
        /// Mirror of the video variant: an image core requests no video or view-only channels, only
        /// image channels.
        /// </summary>
        internal override void SaveTo(KernelInitializationParameters parameters)
        {
            parameters.ImageProcessChannelCount = ImageProcessChannelCount;
            parameters.VideoProcessChannelCount = 0;
            parameters.VideoOnlyViewChannelCount = 0;

            base.SaveTo(parameters);
        }
    }
}
