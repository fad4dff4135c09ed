/*
 * Per-channel recognition settings that add to ChannelSettings a recognition rectangle, plate size
 * limits, decision and suppression switches, and frame and symbol counts that each carry a lower
 * and an upper bound. The width and height setters clamp min and max against each other, while the
 * MinPlateSize and MaxPlateSize setters write both fields as a pair without clamping. The default
 * constructor fills in starting values. Clone goes through the copy constructor, which copies
 * every field of this class and a set of ChannelSettings members, giving the list-valued ones new
 * lists.
 */
using AutoVPRSPlugin;
using System;
using System.Collections.Generic;
using System.Windows;

namespace PlateRecognition.Common.Settings.AutoMarshal
{
    [Serializable]
    public class AutoMarshalChannelSettings : ChannelSettings
    {
        #region private поля
        /// <summary>
        /// Defaults to a 1 by 1 rectangle at the origin and is stored and returned as is.
        /// </summary>
        private Rect _recognitionArea;
        /// <summary>
        /// The per-dimension setters keep min width ≤ max width and min height ≤ max height,
        /// provided this already held before the call.
        /// </summary>
        private double _minPlateWidth;
        private double _minPlateHeight;
        private double _maxPlateWidth;
        private double _maxPlateHeight;
        private bool _isMotionDetectorEnabled;
        private bool _isSupressIdenticalDecisionOfLastPlate;
        private bool _isSupressIdenticalDecisionOfFirstPlate;
        private int _supressIdenticalDecisionTimeS;

        private int _minDecisionFrames;
        private int _unrecognizedSymbolsMaxCount;

        private bool _isEntranceDecisionSupressed;
        private bool _isExitDecisionSupressed;
        private bool _isUndefinedDirectionDecisionSupressed;
        /// <summary>
        /// Each Lower and Upper pair holds an allowed range for the matching value, e.g.
        /// MinDecisionFrames defaults to 3 within 0 to 100; no setter in this class checks a value
        /// against its range.
        /// </summary>
        private int _minDecisionFramesLower;
        private int _minDecisionFramesUpper;

        private int _unrecognizedSymbolsMaxCountLower;
        private int _unrecognizedSymbolsMaxCountUpper;

        private int _supressIdenticalDecisionTimeSLower;
        private int _supressIdenticalDecisionTimeSUpper;

        private bool _makeUnrecogDecisionByMotion;
        // "MakeUnrecogDecisionByMotion" параметр, советующий делать или не делать решения по
        //                                                    прошествии окна unrecognizedSymbolsMaxCount при наличии движения
        //                                                    и при настроенном детекторе движения.
        //                                                    Если параметр false - устанавливается режим беспрерывного
        //                                                    распознавания и решение не делается.
        //                                                    Удобно использовать настройку для распознавания машин, которые вынужденно
        //                                                    остановились возле фотомодуля.
        //                                                    По желанию режим, для которого установлен параметр false,
        //                                                    можно дополнить запуском фонового задания, которое будет
        //                                                    принудительно делать решение, и появится функция, которая в
        //                                                    зависимости от настройки "Фоновое распознавание" может делать
        //                                                    решение на бесточечном или детекторном режиме.


        private int _minUnrecogDecisionFrames;
        // "MinUnrecogDecisionFrames" параметр, задающий количество кадров (входящих в decisionLength) после достижения
        //                                               которого можно сделать решение, при котором проходит анализ номера
        //                                               на соответствие заданным правилам.
        //                                               По умолчанию =14, что на цилиндрических камерах составляет 2м при
        //                                               движении авто со скоростью 6км/ч. На высокоскоростных камерах,
        //                                               где потоковое распознавание не может выполнить точное определение
        //                                               скорости, следует установить параметр примерно так: если требуются
        //                                               2м при 6км/ч и движении авто со скоростью 30км/ч,
        //                                               „MinUnrecogDecisionFrames“ = 30/6*14 = 70, где decisionLength
        //                                               имеет достаточную величину. При использовании публичного акронима
        //                                               на дорожных камерах больших заведений следует увеличивать
        //                                               decisionLength и снижать ”MinUnrecogDecisionFrames” чтобы
        //                                               компенсировать увеличивающуюся задержку на выдачу решения.
        private int _minUnrecogDecisionFramesLower;
        private int _minUnrecogDecisionFramesUpper;
        #endregion

        #region Описание полей класса
        /// <summary>
        /// Rect is a struct, so the getter returns a copy; changing that copy's members does not
        /// change the stored area.
        /// </summary>
        public Rect RecognitionArea
        {
            get { return _recognitionArea; }
            set { _recognitionArea = value; }
        }

        /// <summary>
        /// Clamps to the current MaxPlateWidth: with max 0.18, setting 0.25 stores 0.18 and setting
        /// 0.1 stores 0.1.
        /// </summary>
        public double MinPlateWidth
        {
            get { return _minPlateWidth; }
            set { _minPlateWidth = value > MaxPlateWidth ? MaxPlateWidth : value; }
        }
        /// <summary>
        /// Same rule for height: with max 0.04, setting 0.05 stores 0.04.
        /// </summary>
        public double MinPlateHeight
        {
            get { return _minPlateHeight; }
            set { _minPlateHeight = value > MaxPlateHeight ? MaxPlateHeight : value; }
        }
        /// <summary>
        /// Clamps up to the current MinPlateWidth: with min 0.09, setting 0.05 stores 0.09.
        /// </summary>
        public double MaxPlateWidth
        {
            get { return _maxPlateWidth; }
            set { _maxPlateWidth = value < MinPlateWidth ? MinPlateWidth : value; }
        }
        /// <summary>
        /// Same rule for height: with min 0.02, setting 0.01 stores 0.02.
        /// </summary>
        public double MaxPlateHeight
        {
            get { return _maxPlateHeight; }
            set { _maxPlateHeight = value < MinPlateHeight ? MinPlateHeight : value; }
        }
        /// <summary>
        /// Writes both fields directly with no clamping, so a min above the current max is kept as
        /// given, e.g. (0.3, 0.1) against max (0.18, 0.04).
        /// </summary>
        public Size MinPlateSize
        {
            get { return new Size(_minPlateWidth, _minPlateHeight); }
            set
            {
                _minPlateWidth = value.Width;
                _minPlateHeight = value.Height;
            }
        }
        /// <summary>
        /// Also unclamped; a max below the current min is kept as given.
        /// </summary>
        public Size MaxPlateSize
        {
            get { return new Size(_maxPlateWidth, _maxPlateHeight); }
            set
            {
                _maxPlateWidth = value.Width;
                _maxPlateHeight = value.Height;
            }
        }

        public bool IsMotionDetectorEnabled
        {
            get { return _isMotionDetectorEnabled; }
            set { _isMotionDetectorEnabled = value; }
        }

        public bool IsSupressIdenticalDecisionOfLastPlate
        {
            get { return _isSupressIdenticalDecisionOfLastPlate; }
            set { _isSupressIdenticalDecisionOfLastPlate = value; }
        }

        public bool IsSupressIdenticalDecisionOfFirstPlate
        {
            get { return _isSupressIdenticalDecisionOfFirstPlate; }
            set { _isSupressIdenticalDecisionOfFirstPlate = value; }
        }

        public int SupressIdenticalDecisionTimeS
        {
            get { return _supressIdenticalDecisionTimeS; }
            set { _supressIdenticalDecisionTimeS = value; }
        }

        public int MinDecisionFrames
        {
            get { return _minDecisionFrames; }
            set { _minDecisionFrames = value; }
        }

        public int UnrecognizedSymbolsMaxCount
        {
            get { return _unrecognizedSymbolsMaxCount; }
            set { _unrecognizedSymbolsMaxCount = value; }
        }

        public bool IsEntranceDecisionSupressed
        {
            get { return _isEntranceDecisionSupressed; }
            set { _isEntranceDecisionSupressed = value; }
        }

        public bool IsExitDecisionSupressed
        {
            get { return _isExitDecisionSupressed; }
            set { _isExitDecisionSupressed = value; }
        }

        public bool IsUndefinedDirectionDecisionSupressed
        {
            get { return _isUndefinedDirectionDecisionSupressed; }
            set { _isUndefinedDirectionDecisionSupressed = value; }
        }

        public int MinDecisionFramesLower
        {
            get { return _minDecisionFramesLower; }
            set { _minDecisionFramesLower = value; }
        }

        public int MinDecisionFramesUpper
        {
            get { return _minDecisionFramesUpper; }
            set { _minDecisionFramesUpper = value; }
        }

        public int UnrecognizedSymbolsMaxCountLower
        {
            get { return _unrecognizedSymbolsMaxCountLower; }
            set { _unrecognizedSymbolsMaxCountLower = value; }
        }

        public int UnrecognizedSymbolsMaxCountUpper
        {
            get { return _unrecognizedSymbolsMaxCountUpper; }
            set { _unrecognizedSymbolsMaxCountUpper = value; }
        }

        public int SupressIdenticalDecisionTimeSLower
        {
            get { return _supressIdenticalDecisionTimeSLower; }
            set { _supressIdenticalDecisionTimeSLower = value; }
        }

        public int SupressIdenticalDecisionTimeSUpper
        {
            get { return _supressIdenticalDecisionTimeSUpper; }
            set { _supressIdenticalDecisionTimeSUpper = value; }
        }

        public bool MakeUnrecogDecisionByMotion
        {
            get { return _makeUnrecogDecisionByMotion; }
            set { _makeUnrecogDecisionByMotion = value; }
        }

        public int MinUnrecogDecisionFrames
        {
            get { return _minUnrecogDecisionFrames; }
            set { _minUnrecogDecisionFrames = value; }
        }

        public int MinUnrecogDecisionFramesLower
        {
            get { return _minUnrecogDecisionFramesLower; }
            set { _minUnrecogDecisionFramesLower = value; }
        }

        public int MinUnrecogDecisionFramesUpper
        {
            get { return _minUnrecogDecisionFramesUpper; }
            set { _minUnrecogDecisionFramesUpper = value; }
        }
        #endregion

        /// <summary>
        /// Starting values for a new channel. Fields are written directly, except the plate sizes
        /// and the unrecog-frame bounds, which go through their property setters.
        /// </summary>
        public AutoMarshalChannelSettings()
        {
            // Width and height 1 at position (0, 0).
            _recognitionArea = new Rect(new Size(1, 1));
            // Setting min before max works only because MinPlateSize skips clamping; through
            // MinPlateWidth, 0.09 would become 0 while _maxPlateWidth is still 0.
            MinPlateSize = new Size(0.09, 0.02);
            // Leaves min 0.09×0.02 and max 0.18×0.04, so min ≤ max holds in both dimensions.
            MaxPlateSize = new Size(0.18, 0.04);
            _isMotionDetectorEnabled = false;

            // Each count starts inside its range set below: 3 within 0..100 and 2 within 0..10.
            _minDecisionFrames = 3;
            _unrecognizedSymbolsMaxCount = 2;
            // 30, within the 0..300 range set further down.
            _supressIdenticalDecisionTimeS = 30;
            _isSupressIdenticalDecisionOfFirstPlate = false;
            // Of the suppression switches, only the last-plate one starts on.
            _isSupressIdenticalDecisionOfLastPlate = true;
            _isEntranceDecisionSupressed = false;
            _isExitDecisionSupressed = false;
            _isUndefinedDirectionDecisionSupressed = false;
            _minDecisionFramesLower = 0;
            _minDecisionFramesUpper = 100;

            _unrecognizedSymbolsMaxCountLower = 0;
            _unrecognizedSymbolsMaxCountUpper = 10;

            _supressIdenticalDecisionTimeSLower = 0;
            _supressIdenticalDecisionTimeSUpper = 300;

            _makeUnrecogDecisionByMotion = false;
            // 14 within 1..100; unlike the other ranges, this lower bound is 1, not 0.
            _minUnrecogDecisionFrames = 14;
            MinUnrecogDecisionFramesLower = 1;
            MinUnrecogDecisionFramesUpper = 100;
        }

        /// <summary>
        /// Copies through the copy constructor, so the list-valued members get new lists instead of
        /// sharing the source's lists.
        /// </summary>
        public AutoMarshalChannelSettings Clone() => new AutoMarshalChannelSettings(this);

        /// <summary>
        /// Does not run the default constructor's body. Every field declared in this class is
        /// copied below, and then the ChannelSettings members are copied.
        /// </summary>
        public AutoMarshalChannelSettings(AutoMarshalChannelSettings channelSettings)
        {
            RecognitionArea = channelSettings.RecognitionArea;
            // The Size setters copy min and max exactly in either order because neither clamps.
            // Through MinPlateWidth, a copied min would be cut to 0 while the max is still 0.
            MinPlateSize = channelSettings.MinPlateSize;
            MaxPlateSize = channelSettings.MaxPlateSize;
            IsMotionDetectorEnabled = channelSettings.IsMotionDetectorEnabled;

            MinDecisionFrames = channelSettings.MinDecisionFrames;
            UnrecognizedSymbolsMaxCount = channelSettings.UnrecognizedSymbolsMaxCount;
            SupressIdenticalDecisionTimeS = channelSettings.SupressIdenticalDecisionTimeS;
            IsSupressIdenticalDecisionOfFirstPlate = channelSettings.IsSupressIdenticalDecisionOfFirstPlate;
            IsSupressIdenticalDecisionOfLastPlate = channelSettings.IsSupressIdenticalDecisionOfLastPlate;
            IsEntranceDecisionSupressed = channelSettings.IsEntranceDecisionSupressed;
            IsExitDecisionSupressed = channelSettings.IsExitDecisionSupressed;
            IsUndefinedDirectionDecisionSupressed = channelSettings.IsUndefinedDirectionDecisionSupressed;
            MinDecisionFramesLower = channelSettings.MinDecisionFramesLower;
            MinDecisionFramesUpper = channelSettings.MinDecisionFramesUpper;

            UnrecognizedSymbolsMaxCountLower = channelSettings.UnrecognizedSymbolsMaxCountLower;
            UnrecognizedSymbolsMaxCountUpper = channelSettings.UnrecognizedSymbolsMaxCountUpper;

            SupressIdenticalDecisionTimeSLower = channelSettings.SupressIdenticalDecisionTimeSLower;
            SupressIdenticalDecisionTimeSUpper = channelSettings.SupressIdenticalDecisionTimeSUpper;

            MakeUnrecogDecisionByMotion = channelSettings.MakeUnrecogDecisionByMotion;
            MinUnrecogDecisionFrames = channelSettings.MinUnrecogDecisionFrames;
            MinUnrecogDecisionFramesLower = channelSettings.MinUnrecogDecisionFramesLower;
            MinUnrecogDecisionFramesUpper = channelSettings.MinUnrecogDecisionFramesUpper;

            // From here on the members come from ChannelSettings and are assigned one by one.
            PluginPlateAnaliseEnabled = channelSettings.PluginPlateAnaliseEnabled;
            PluginBarrierControlEnabled = channelSettings.PluginBarrierControlEnabled;
            PluginBarrierManualControlEnabled = channelSettings.PluginBarrierManualControlEnabled;
            PluginBarrierAutomaticControlEnabled = channelSettings.PluginBarrierAutomaticControlEnabled;
            IsBarrierSupportAutoClose = channelSettings.IsBarrierSupportAutoClose;
            PluginBarrierAutomaticCloseTimeDely = channelSettings.PluginBarrierAutomaticCloseTimeDely;

            DynamicDurationWithoutAccess = channelSettings.DynamicDurationWithoutAccess;
            DynamicOutputTimeout = channelSettings.DynamicOutputTimeout;
            TimeSecNotRecognizeSamePlate = channelSettings.TimeSecNotRecognizeSamePlate;
            DynamicOutputFrameCount = channelSettings.DynamicOutputFrameCount;

            PluginUseDirection = channelSettings.PluginUseDirection;
            PluginMotionDirection = channelSettings.PluginMotionDirection;

            PluginUseAutoSave = channelSettings.PluginUseAutoSave;
            AutoSaveFullPath = channelSettings.AutoSaveFullPath;
            AutoSaveMaxFolderSize = channelSettings.AutoSaveMaxFolderSize;

            ModuleEnableFastMode = channelSettings.ModuleEnableFastMode;
            ModuleEnableDebugLog = channelSettings.ModuleEnableDebugLog;
            PlateExtraAngleAnalise = channelSettings.PlateExtraAngleAnalise;
            ModuleEnableAutoScale = channelSettings.ModuleEnableAutoScale;
            ModuleEnableMotionDetector = channelSettings.ModuleEnableMotionDetector;

            PlateStarMax = channelSettings.PlateStarMax;
            PlateProbabilityMin = channelSettings.PlateProbabilityMin;
            PlateMinSize = channelSettings.PlateMinSize;
            PlateMaxSize = channelSettings.PlateMaxSize;

            // A null source list is skipped, so the clone keeps what the base constructor left
            // there. A non-null list is copied into a new list, and since Rect is a struct its
            // items are copied too.
            if(channelSettings.FrameAnalisedZones != null)
                FrameAnalisedZones = new List<Rect>(channelSettings.FrameAnalisedZones);
            DynamicComparableSymbolsMin = channelSettings.DynamicComparableSymbolsMin;
            PlateScaleFactorWidth = channelSettings.PlateScaleFactorWidth;
            PlateScaleFactorHeight = channelSettings.PlateScaleFactorHeight;
            PlatePixSizeMax = channelSettings.PlatePixSizeMax;
            PlatePixSizeMin = channelSettings.PlatePixSizeMin;

            // A new list, so adding or removing countries on the clone leaves the source
            // unchanged; if AutoVPRSCountry is a class, the items themselves are shared.
            if(channelSettings.AutoVPRSCountries != null)
                AutoVPRSCountries = new List<AutoVPRSCountry>(channelSettings.AutoVPRSCountries);

            // Same null guard and new-list copy for the int feature list.
            if (channelSettings.AvailableFeatures != null)
                AvailableFeatures = new List<int>(channelSettings.AvailableFeatures);

            UseConfCountrySettings = channelSettings.UseConfCountrySettings;
        }
    }
}
