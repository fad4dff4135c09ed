using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalledor.Imaging;
using Dalledor.Imaging.GdiPlus;
using Dalledor.IPL;
using Dalledor.IPL.Primitives;
using Dalledor.Verify;
using Recar2.Algorithms;
using Recar2.Internals;

namespace Recar2
{
    /// <summary>
    /// Ядро прикладного интерфейса платформы распознавания транспортных средств для обработки изображений.
    /// </summary>
    public sealed class ImageCore : BaseCore
    {
        /// <summary>
        /// Конструктор ядра платформы распознавания транспортных средств.
        /// </summary>
        /// <param name="parameters">Параметры запуска.</param>
        public ImageCore(ImageCoreInitializationParameters parameters = null) : base(parameters ?? new ImageCoreInitializationParameters())
        {
        }


        #region public methods

        /// <summary>
        /// Распознает номерные знаки в представленном изображении.
        /// </summary>
        /// <param name="matrix"> Изображение, предназначающееся для распознавания. </param>
        /// <param name="channelNum"> Канал, на котором будет выполнено распознавание. По умолчанию «<c>0</c>». </param>
        /// <param name="cancellationToken"> Токен сигнализации об отмене выполнения задачи. </param>
        /// <returns> Список номеров, обнаруженных на изображении. </returns>
        public IReadOnlyCollection<PlateNumber> ProcessImage(IImageMatrix matrix, int channelNum = 0, CancellationToken cancellationToken = default)
        {
            // Only one call per channel at a time. A second concurrent call on the same channel
            // fails here instead of waiting.
            Argument.IsFalse(!_isBusyProcessImageChannel.TryAdd(channelNum, false), nameof(channelNum), $"Канал занят обработкой изображения.");

            // The busy marker is removed in the finally block, so the channel is freed even when
            // pacing, the limit or recognition throws.
            _isBusyProcessImageChannel.AddOrUpdate(channelNum, false, (i, b) => b);

            try
            {
                var limiter = GetLimiter(channelNum);
                // Pacing comes before the limit check, so a call waits for the previous call's
                // minimum duration and only then counts against the limit.
                WaitDuration(channelNum, cancellationToken);

                // The limiter is consulted with local time. Once the limit is exceeded the call
                // throws, and recognition does not run.
                if (!limiter.CanProcessed(DateTime.Now))
                    throw new InvalidOperationException("Превышен лимит количества распознаваемых изображений.");

                // The array is materialised inside the try block, so the channel stays busy until
                // recognition has finished.
                return _kernel.ProcessImage(matrix.ToMatrix(), channelNum, cancellationToken)
                    .Select(decision => new PlateNumber(decision))
                    .ToArray();
            }
            finally
            {
                _isBusyProcessImageChannel.TryRemove(channelNum, out bool _);
            }
        }


        /// <summary>
        /// Распознает номерные знаки в представленном изображении.
        /// </summary>
        /// <param name="matrix"> Изображение, предназначающееся для распознавания. </param>
        /// <param name="channelNum"> Канал, на котором будет выполнено распознавание. По умолчанию «<c>0</c>». </param>
        /// <param name="cancellationToken"> Токен сигнализации об отмене выполнения задачи. </param>
        public Task<IReadOnlyCollection<PlateNumber>> ProcessImageAsync(IImageMatrix matrix, int channelNum = 0, CancellationToken cancellationToken = default) => Task.Run(() => ProcessImage(matrix, channelNum, cancellationToken), cancellationToken);



        /// <summary>
        /// Распозноет номерной знак в представленном изображении, который представляет информацию в количестве, указанном в свойстве <see cref="MaximumReturnedPlateVariantsCount"/>.
        /// </summary>
        /// <param name="matrix">Изображение, предназначающееся для распознавания.</param>
        /// <param name="channelNum">Канал, на котором будет выполнено распознавание. По умолчанию «<c>0</c>».</param>
        /// <param name="cancellationToken">Токен сигнализации об отмене выполнения задачи.</param>
        /// <returns>Представляет решение с множеством вариантов.</returns>
        public IReadOnlyCollection<PlateVariant> ProcessImageByVariants(IImageMatrix matrix, int channelNum = 0, CancellationToken cancellationToken = default)
        {
            Argument.IsFalse(!_isBusyProcessImageChannel.TryAdd(channelNum, false), nameof(channelNum), $"Канал занят обработкой изображения.");

            _isBusyProcessImageChannel.AddOrUpdate(channelNum, false, (i, b) => b);

            try
            {
                var limiter = GetLimiter(channelNum);
                WaitDuration(channelNum, cancellationToken);

                if (!limiter.CanProcessed(DateTime.Now))
                    throw new InvalidOperationException("Превышен лимит количества распознаваемых изображений.");

                // Same pacing and limit rules as ProcessImage, but the raw variants are returned
                // without wrapping them in PlateNumber.
                return _kernel.ProcessImageByVariants(matrix.ToMatrix(), channelNum, cancellationToken).ToArray();
            }
            finally
            {
                _isBusyProcessImageChannel.TryRemove(channelNum, out bool _);
            }
        }


        /// <summary>
        /// Распознает номерные знаки в переданном изображении.
        /// </summary>
        /// <param name="image"> Изображение, представленное через класс <see cref="T:System.Drawing.Bitmap" />. </param>
        /// <param name="channelNum"> Номер канала, который будет задействован при распознавании. По умолчанию «<c>0</c>». </param>
        /// <param name="cancellationToken"> Токен сигнализации об отмене выполнения задачи. </param>
        /// <exception cref="T:System.ArgumentNullException"> Значение аргумента «<paramref name="image" />»  равняется <c>null</c>. </exception>
        /// <exception cref="T:System.ArgumentException"> Аргумент «<paramref name="channelNum" />» не принадлежит к диапазону допустимых значений. </exception>
        public IReadOnlyCollection<PlateNumber> ProcessImage(Bitmap image, int channelNum = 0, CancellationToken cancellationToken = default) => ProcessImage(Matrix.LoadFrom(MatrixBitmapReader.Instance, image), channelNum, cancellationToken);


        /// <summary>
        /// Распознает номерные знаки в переданном изображении.
        /// </summary>
        /// <param name="image"> Изображение, представленное через класс <see cref="T:System.Drawing.Bitmap" />. </param>
        /// <param name="channelNum"> Номер канала, который будет задействован при распознавании. По умолчанию «<c>0</c>». </param>
        /// <param name="cancellationToken"> Токен сигнализации об отмене выполнения задачи. </param>
        /// <exception cref="T:System.ArgumentNullException"> Значение аргумента «<paramref name="image" />»  равняется <c>null</c>. </exception>
        /// <exception cref="T:System.ArgumentException"> Аргумент «<paramref name="channelNum" />» не принадлежит к диапазону допустимых значений. </exception>
        public Task<IReadOnlyCollection<PlateNumber>> ProcessImageAsync(Bitmap image, int channelNum = 0, CancellationToken cancellationToken = default) => Task.Run(() => ProcessImage(image, channelNum, cancellationToken), cancellationToken);


        /// <summary>
        /// Обработка изображения.
        /// </summary>
        /// <param name="filename"> Полное имя (путь и имя) файла с изображением. </param>
        /// <param name="channelNum"> Номер канала, который будет задействован при распознавании. По умолчанию «<c>0</c>». </param>
        /// <param name="cancellationToken"> Токен сигнализации об отмене выполнения задачи. </param>
        public IReadOnlyCollection<PlateNumber> ProcessImage(string filename, int channelNum = 0, CancellationToken cancellationToken = default)
        {
            // The bitmap is disposed after recognition returns, so the converted matrix must not
            // be used afterwards.
            using (var img = new Bitmap(filename))
                return ProcessImage(img, channelNum, cancellationToken);
        }


        /// <summary>
        /// Обработка изображения.
        /// </summary>
        /// <param name="filename"> Полное имя (путь и имя) файла с изображением. </param>
        /// <param name="channelNum"> Номер канала, который будет задействован при распознавании. По умолчанию «<c>0</c>». </param>
        /// <param name="cancellationToken"> Токен сигнализации об отмене выполнения задачи. </param>
        public Task<IReadOnlyCollection<PlateNumber>> ProcessImageAsync(string filename, int channelNum = 0, CancellationToken cancellationToken = default) => Task.Run(() => ProcessImage(filename, channelNum, cancellationToken), cancellationToken);

        #endregion

        protected override void Disposing()
        {
            // The values are copied to an array first, so concurrent replacement cannot break the
            // enumeration.
            foreach (var sync in _channelsDuration.Values.ToArray())
            {
                sync.Dispose();
            }
        }

        private readonly ConcurrentDictionary<int, bool> _isBusyProcessImageChannel = new ConcurrentDictionary<int, bool>();

        private readonly ConcurrentDictionary<int, DurationSync> _channelsDuration = new ConcurrentDictionary<int, DurationSync>();

        private readonly ConcurrentDictionary<int, ImageProcessLimiter> _isLimitProcessImageChannel = new ConcurrentDictionary<int, ImageProcessLimiter>();

        ImageProcessLimiter GetLimiter(int channelNum)
        {
            // Each channel gets its limiter once, and later calls keep the existing one. The
            // interval and count limit are read when the limiter is first created.
            return _isLimitProcessImageChannel.AddOrUpdate(
                channelNum,
                new ImageProcessLimiter(TimeInterval, ImageCountLimit),
                (i, l) => l);
        }

        /// <summary>
        /// Waits until the previous call's minimum duration has elapsed, then starts a new timer
        /// for this call. For example, with a 200 ms minimum, a call 50 ms after the last one waits
        /// about 150 ms.
        /// </summary>
        void WaitDuration(int channelNum, CancellationToken cancellation)
        {
            DurationSync sync;
            if (_channelsDuration.TryGetValue(channelNum, out sync))
                sync.Wait(cancellation);

            var newSync = new DurationSync(ImageProcessMinDuration);
            // If another timer was stored meanwhile, the update delegate captures it in sync so
            // that it is disposed below. If nothing was stored, sync keeps whatever TryGetValue
            // returned.
            _channelsDuration.AddOrUpdate(channelNum, i => newSync, (i, s) =>
            {
                sync = s;
                return newSync;
            });

            // The replaced timer is disposed after the swap. Disposing it earlier would let
            // another caller wait on a disposed event.
            sync?.Dispose();
        }

        /// <summary>
        /// A one-shot gate that opens once after the given number of milliseconds and stays open.
        /// </summary>
        sealed class DurationSync : IDisposable
        {
            private readonly Timer _timer;
            private readonly ManualResetEventSlim _slim;

            public DurationSync(long duration)
            {
                _slim = new ManualResetEventSlim(false);
                // The timer fires once (period Infinite) and sets the event. Later waits return at
                // once.
                _timer = new Timer(state =>
                {
                    _slim.Set();
                }, null, duration, Timeout.Infinite);
            }

            public void Dispose()
            {
                _timer.Dispose();
                _slim.Dispose();
            }

            public void Wait(CancellationToken cancellationToken)
            {
                // Cancellation throws OperationCanceledException from here, and the channel's busy
                // marker is then cleared by the caller's finally block.
                _slim.Wait(cancellationToken);
            }
        }
    }
}
