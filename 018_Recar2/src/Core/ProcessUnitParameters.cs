using System;
using Dalledor.AppServices;
using Dalledor.Storage;
using Recar2.Algorithms;

namespace Recar2.Core
{
    /// <summary>
    /// Параметры модуля обработки данных - часть кофигурации, упрощает механизм создания кофигурации
    /// </summary>
    internal sealed class ProcessUnitParameters
    {
        /// <summary>
        /// The tablet mode gets its own defaults; every other mode falls back to the standard set.
        /// </summary>
        public static ProcessUnitParameters GetDefaults(VideoChannelMode defaultPreset)
        {
            return defaultPreset == VideoChannelMode.Tablet ? TabletDefaults : Defaults;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="motionDetectMethod">Метод детектора движения</param>
        /// <param name="decisionKeepTimeout">Период хранения решений</param>
        /// <param name="frameQueueSize">Максимальная глубина очереди кадров</param>
        /// <param name="blockByPrevDecisionMode">Метод блокирования следующих решений после предыдущего позитивного распознавания</param>
        /// <param name="blockUp">Блокировать следующие решения после предыдущего позитивного распознавания в направлении от шлагбаума (авто уезжает)</param>
        /// <param name="blockDown">Блокировать следующие решения после предыдущего позитивного распознавания в направлении к шлагбауму (авто подъезжает)</param>
        /// <param name="blockUndefined">Блокировать следующие решения после предыдущего позитивного распознавания, когда направление движения неизвестно</param>
        /// <param name="frozenBlockEnabled">Включить безусловную блокировку на повторное распознавание</param>
        /// <param name="isCopyImagesInMotionsFrames">Скопировать растры изображений из захваченного кадра - решает проблему подмены изображений при анализе видеопотока последними кадрами</param>
        public ProcessUnitParameters(MotionDetectMethod motionDetectMethod, TimeSpan decisionKeepTimeout,
                                     int frameQueueSize, bool isCopyImagesInMotionsFrames,
                                     BlockByPrevDecisionMode blockByPrevDecisionMode,
                                     bool blockUp, bool blockDown, bool blockUndefined, bool frozenBlockEnabled,
                                     int frozenCounter, double frozenPlateZoneIntersection)
        {
            MotionDetectMethod = motionDetectMethod;
            DecisionKeepTimeout = decisionKeepTimeout;
            FrameQueueSize = frameQueueSize;
            IsCopyImagesInMotionsFrames = isCopyImagesInMotionsFrames;
            BlockByPrevDecisionMode = blockByPrevDecisionMode;
            BlockUp = blockUp;
            BlockDown = blockDown;
            BlockUndefined = blockUndefined;
            FrozenBlockEnabled = frozenBlockEnabled;
            FrozenCounter = frozenCounter;
            FrozenPlateZoneIntersection = frozenPlateZoneIntersection;
        }

        public MotionDetectMethod MotionDetectMethod { get; }

        public TimeSpan DecisionKeepTimeout { get; }

        public int FrameQueueSize { get; }

        public bool IsCopyImagesInMotionsFrames { get; }

        public BlockByPrevDecisionMode BlockByPrevDecisionMode { get; }

        public bool BlockUp { get; }

        public bool BlockDown { get; }

        public bool BlockUndefined { get; }

        public bool FrozenBlockEnabled { get; }

        public int FrozenCounter { get; }

        public double FrozenPlateZoneIntersection { get; }

        /// <summary>
        /// Стандартные параметры
        /// </summary>
        private static readonly ProcessUnitParameters Defaults =
            new ProcessUnitParameters(MotionDetectMethod.VideoProcessing, TimeSpan.FromSeconds(5), 10, false, 
            BlockByPrevDecisionMode.First, false, false, false, false, 20, 0.5);

        /// <summary>
        /// Differs from the standard set only in the motion detection method; every other field is
        /// taken from Defaults, so a change there carries over to the tablet set.
        /// </summary>
        private static readonly ProcessUnitParameters TabletDefaults =
            new ProcessUnitParameters(MotionDetectMethod.ExternalPlugin, 
                TimeSpan.FromSeconds(5), Defaults.FrameQueueSize, Defaults.IsCopyImagesInMotionsFrames,
                Defaults.BlockByPrevDecisionMode, Defaults.BlockUp, Defaults.BlockDown, Defaults.BlockUndefined, 
                Defaults.FrozenBlockEnabled, Defaults.FrozenCounter, Defaults.FrozenPlateZoneIntersection);

        /// <summary>
        /// Storage keys are the property names, so renaming a key strands values that were already
        /// stored.
        /// </summary>
        public static IParametersSerializer<ProcessUnitParameters> Serializer { get; } = new SerializerImpl(Defaults);

        /// <summary>
        /// The serializer whose missing values fall back to the defaults of the given mode.
        /// </summary>
        public static IParametersSerializer<ProcessUnitParameters> GetSerializer(VideoChannelMode defaultPreset)
        {
            return new SerializerImpl(GetDefaults(defaultPreset));
        }

        /// <summary>
        /// Работает с сериализацией, хранением параметров в реестре
        /// </summary>
        private sealed class SerializerImpl : IParametersSerializer<ProcessUnitParameters>
        {
            private readonly ProcessUnitParameters _defaults;

            public SerializerImpl(ProcessUnitParameters defaults)
            {
                _defaults = defaults;
            }

            public ProcessUnitParameters Load(IObjectStorageReader reader)
            {
                Dalledor.Verify.Argument.IsNotNull(reader, nameof(reader));

                // Each value missing from storage falls back to the defaults that this serializer
                // was made with.
                return new ProcessUnitParameters(
                    reader.TryReadParameter("MotionDetectMethod", _defaults.MotionDetectMethod),
                    reader.TryReadParameter("DecisionKeepTimeout", _defaults.DecisionKeepTimeout),
                    reader.TryReadParameter("FrameQueueSize", _defaults.FrameQueueSize),
                    reader.TryReadParameter("IsCopyImagesInMotionsFrames", _defaults.IsCopyImagesInMotionsFrames),
                    reader.TryReadParameter("BlockByPrevDecisionMode", _defaults.BlockByPrevDecisionMode),
                    reader.TryReadParameter("BlockUp", _defaults.BlockUp),
                    reader.TryReadParameter("BlockDown", _defaults.BlockDown),
                    reader.TryReadParameter("BlockUndefined", _defaults.BlockUndefined),
                    reader.TryReadParameter("FrozenBlockEnabled", _defaults.FrozenBlockEnabled),
                    reader.TryReadParameter("FrozenCounter", _defaults.FrozenCounter),
                    reader.TryReadParameter("FrozenPlateZoneIntersection", _defaults.FrozenPlateZoneIntersection));
            }

            /// <summary>
            /// Writes every field, including values that equal the defaults, under the same keys
            /// that Load reads.
            /// </summary>
            public void Save(ProcessUnitParameters parameters, IObjectStorageWriter writer)
            {
                Dalledor.Verify.Argument.IsNotNull(parameters, nameof(parameters));
                Dalledor.Verify.Argument.IsNotNull(writer, nameof(writer));

                writer.WriteParameter("MotionDetectMethod", parameters.MotionDetectMethod);
                writer.WriteParameter("DecisionKeepTimeout", parameters.DecisionKeepTimeout);
                writer.WriteParameter("FrameQueueSize", parameters.FrameQueueSize);
                writer.WriteParameter("IsCopyImagesInMotionsFrames", parameters.IsCopyImagesInMotionsFrames);
                writer.WriteParameter("BlockByPrevDecisionMode", parameters.BlockByPrevDecisionMode);
                writer.WriteParameter("BlockUp", parameters.BlockUp);
                writer.WriteParameter("BlockDown", parameters.BlockDown);
                writer.WriteParameter("BlockUndefined", parameters.BlockUndefined);
                writer.WriteParameter("FrozenBlockEnabled", parameters.FrozenBlockEnabled);
                writer.WriteParameter("FrozenCounter", parameters.FrozenCounter);
                writer.WriteParameter("FrozenPlateZoneIntersection", parameters.FrozenPlateZoneIntersection);
            }
        }
    }
}
