namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет результат детектирования номера на изображении.
    /// </summary>
    public struct DetectionResult
    {
        /// <summary>
        ///   Представляет экземпляр результата, указывающий на наличие номера в текущем кадре, но без начала и конца.
        /// </summary>
        public static DetectionResult Present { get; } = new DetectionResult(isPresent: true);

        /// <summary>
        ///   Представляет экземпляр результата, указывающий на детектирование начала номера в текущем кадре.
        /// </summary>
        public static DetectionResult Start { get; } = new DetectionResult(isPresent: true, isStart: true);

        /// <summary>
        ///   Представляет экземпляр результата, указывающий на детектирование конца номера в текущем кадре.
        /// </summary>
        public static DetectionResult End { get; } = new DetectionResult(isPresent: false, isEnd: true);
        
        /// <summary>
        ///   Представляет экземпляр результата, указывающий оснсутствие номера на текущем кадре.
        /// </summary>
        public static DetectionResult NotPresent { get; } = new DetectionResult();

        /// <summary>
        ///   Инициализирует новый экземпляр структуры <see cref="DetectionResult" />.
        /// </summary>
        /// <param name="isPresent">
        ///   Признак того, что на текущем кадре присутствует номер.
        /// </param>
        /// <param name="isStart">
        ///   Признак того, что на текущем кадре детектируется начало номера.
        /// </param>
        /// <param name="isEnd">
        ///   Признак того, что на текущем кадре детектируется конец номера.
        /// </param>
        public DetectionResult(bool isPresent, bool isStart = false, bool isEnd = false)
        {
            IsPresent = isPresent;
            IsStart = isStart;
            IsEnd = isEnd;
            // Every preset starts at 0. Since the struct is copied, setting the count on a copy
            // leaves the static presets unchanged.
            DetectionFrameCount = 0;
        }

        /// <summary>
        ///   Возвращает число последовательных кадров с детектированным номером.
        /// </summary>
        public long DetectionFrameCount { get; set; }

        /// <summary>
        ///   Возвращает признак того, что на текущем кадре присутствует номер.
        /// </summary>
        public bool IsPresent { get; }

        /// <summary>
        ///   Возвращает признак того, что на текущем кадре детектируется начало номера.
        /// </summary>
        public bool IsStart { get; }

        /// <summary>
        ///   Возвращает признак того, что на текущем кадре детектируется конец номера.
        /// </summary>
        public bool IsEnd { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("Has detection: {0}, start: {1}, end: {2}", IsPresent, IsStart, IsEnd);
        }
    }
}
