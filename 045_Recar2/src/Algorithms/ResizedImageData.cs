using Dalledor.IPL.Primitives;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет данные по сжатию изображения
    /// </summary>
    public readonly struct ResizedImageData
    {
        /// <summary>
        ///   Возвращает исходную ширину изображения.
        /// </summary>
        public int InitialImageWidth { get; }

        /// <summary>
        ///   Возвращает исходную высоту изображения.
        /// </summary>
        public int InitialImageHeight { get; }

        /// <summary>
        ///   Возвращает ширину итогового изображения.
        /// </summary>
        public int ResizedImageWidth { get; }

        /// <summary>
        ///   Возвращает высоту итогового изображения.
        /// </summary>
        public int ResizedImageHeight { get; }

        /// <summary>
        ///   Возвращает процент ширины номера в ТС от ширины кадра.
        /// </summary>
        public double WidthPlateInPercent { get; }

        /// <summary>
        ///   Возвращает шитину номера в ТС от ширины кадра.
        /// </summary>
        public int PrefferedPlateWidth { get; }

        /// <summary>
        ///   Возвращает коэффициент сжатия.
        /// </summary>
        public double ResizeImageFactor { get; }

        /// <summary>
        ///   Инициализирует экземпляр структуры <see cref="ResizedImageData"/>.
        /// </summary>
        /// <param name="matrix"> Изображение номера</param>
        /// <param name="widthPlateInPercent">Процент ширины номера в ТС от ширины кадра</param>
        /// <param name="prefferedPlateWidth">Предпочтитительная ширина номера ТС</param>
        public ResizedImageData(IMatrix matrix, double widthPlateInPercent, int prefferedPlateWidth)
        {
            WidthPlateInPercent = widthPlateInPercent;
            PrefferedPlateWidth = prefferedPlateWidth;
            InitialImageWidth = matrix.Width;
            InitialImageHeight = matrix.Height;
            // The factor equals prefferedPlateWidth / (width * percent). For example, width 1920,
            // percent 0.1 and preferred 96 give 96 / 192 = 0.5. A percent of zero makes the factor
            // infinite.
            ResizeImageFactor = (1 / (InitialImageWidth * WidthPlateInPercent / prefferedPlateWidth));
            // The casts truncate: a factor of 0.5 on a height of 1081 gives 540.
            ResizedImageWidth = (int) (ResizeImageFactor * InitialImageWidth);
            ResizedImageHeight = (int) (ResizeImageFactor * InitialImageHeight);
        }
    }
}
