using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using Gardalor;
using GUISDK.Helpers;
using HeatMaps.Logic;

namespace HeatMaps.GUI.Report
{
    /// <summary>
    /// The report's presentation: the heat map of the channel shown (whole range, or one per-period map
    /// picked in the time step list), its style menus and the activity read under a point or an area.
    /// </summary>
    public class HeatMapsReportPresentationViewModel : BaseViewModel
    {
        private readonly IHeatMapGenerator _picturesGenerator;
        private readonly List<Tuple<IHeatMapGenerator, string>> _dynamicPicturesGenerators;
        private readonly object _dynamicPicturesGeneratorsLock;
        private List<Guid> _channelsToPreview = new List<Guid>();

        public HeatMapsReportPresentationViewModel(IHeatMapGenerator picturesGenerator, List<Tuple<IHeatMapGenerator, string>> dynamicPicturesGenerators, IPluginsConfigReader configReader, object dynamicPicturesGeneratorsLock)
        {
            _picturesGenerator = picturesGenerator;
            _dynamicPicturesGenerators = dynamicPicturesGenerators;
            PluginsConfigReader = configReader;
            _dynamicPicturesGeneratorsLock = dynamicPicturesGeneratorsLock;
            Channels = new ObservableCollection<KeyValuePair<Guid, string>>();
            MapTimeSteps = new ObservableCollection<string>();
        }

        public event Action<string> ShowInfoRequested;

        /// <summary>The view hides its selection and value tip.</summary>
        public event Action SelectionReset;

        public IPluginsConfigReader PluginsConfigReader { get; private set; }

        public List<Guid> CheckedChannels { get; set; }

        public CameraFieldOfViewPictureParameters ReportSettings { get; set; }

        /// <summary>The channels of the last report, by name, for the channel list.</summary>
        public ObservableCollection<KeyValuePair<Guid, string>> Channels { get; private set; }

        public List<Guid> ChannelsToPreview
        {
            get { return _channelsToPreview; }
            set
            {
                _channelsToPreview = value ?? new List<Guid>();
                Channels.Clear();
                foreach (Guid id in _channelsToPreview)
                    Channels.Add(new KeyValuePair<Guid, string>(id, ChannelName(id)));
            }
        }

        public Guid CurrentDisplayedChannel
        {
            get { return NotifyPropertyGet(() => CurrentDisplayedChannel); }
            set
            {
                NotifyPropertySet(() => CurrentDisplayedChannel, value);
                RefreshImage();
            }
        }

        /// <summary>Labels of the per-period maps; index 0 is the whole range.</summary>
        public ObservableCollection<string> MapTimeSteps { get; private set; }

        public int SelectedMapTimeStep
        {
            get { return NotifyPropertyGet(() => SelectedMapTimeStep); }
            set
            {
                NotifyPropertySet(() => SelectedMapTimeStep, value);
                RefreshImage();
            }
        }

        public bool ShowMapTimeStep
        {
            get { return NotifyPropertyGet(() => ShowMapTimeStep); }
            set { NotifyPropertySet(() => ShowMapTimeStep, value); }
        }

        public BitmapSource HeatMapImage
        {
            get { return NotifyPropertyGet(() => HeatMapImage); }
            private set { NotifyPropertySet(() => HeatMapImage, value); }
        }

        public bool BtnSaveJpgIsEnabled
        {
            get { return NotifyPropertyGet(() => BtnSaveJpgIsEnabled); }
            set { NotifyPropertySet(() => BtnSaveJpgIsEnabled, value); }
        }

        public bool IsSaveHeatMapsOnPlanEnabled
        {
            get { return NotifyPropertyGet(() => IsSaveHeatMapsOnPlanEnabled); }
            set { NotifyPropertySet(() => IsSaveHeatMapsOnPlanEnabled, value); }
        }

        public ImageColorScheme ColorScheme
        {
            set { ChangeStyle(s => s.ColorScheme = value); }
        }

        public OpacityTypes Opacity
        {
            set { ChangeStyle(s => s.Opacity = value); }
        }

        public Scale ScaleType
        {
            set { ChangeStyle(s => s.ScaleType = value); }
        }

        /// <summary>Drops the shown map; called from the report's building thread.</summary>
        public void ClearPreviousReport()
        {
            HeatMapImage = null;
        }

        /// <summary>Shows the new report: the channel shown stays if it is still in it, else the first one.</summary>
        public void RefreshPreview()
        {
            MapTimeSteps.Clear();
            MapTimeSteps.Add(Localization.LocalizationManager.Instance.Translate("Plugins.HeatMaps.GUI.Report.ShortName"));
            lock (_dynamicPicturesGeneratorsLock)
                foreach (Tuple<IHeatMapGenerator, string> generator in _dynamicPicturesGenerators)
                    MapTimeSteps.Add(generator.Item2);
            ShowMapTimeStep = MapTimeSteps.Count > 1;
            NotifyPropertySet(() => SelectedMapTimeStep, 0);
            Guid channel = _channelsToPreview.Contains(CurrentDisplayedChannel) ? CurrentDisplayedChannel : _channelsToPreview.FirstOrDefault();
            NotifyPropertySet(() => CurrentDisplayedChannel, channel);
            RefreshImage();
        }

        /// <summary>The activity (0..1) under a point given as fractions of the picture's width and height.</summary>
        public double GetPointValue(double x, double y)
        {
            return GetAreaValue(x, y, x, y);
        }

        /// <summary>The mean activity (0..1) of the area between two points, given as fractions of the picture's size.</summary>
        public double GetAreaValue(double x1, double y1, double x2, double y2)
        {
            MotionActivity<double> activity = CurrentGenerator()?.GetMotionActivity(CurrentDisplayedChannel);
            if (activity == null || activity.Field == null || activity.Width <= 0 || activity.Height <= 0)
                return 0;
            int left = Cell(Math.Min(x1, x2), activity.Width), right = Cell(Math.Max(x1, x2), activity.Width);
            int top = Cell(Math.Min(y1, y2), activity.Height), bottom = Cell(Math.Max(y1, y2), activity.Height);
            double sum = 0;
            for (int row = top; row <= bottom; row++)
                for (int column = left; column <= right; column++)
                    sum += activity.Field[row * activity.Width + column];
            return sum / ((right - left + 1) * (bottom - top + 1));
        }

        private static int Cell(double fraction, int size)
        {
            return Math.Max(0, Math.Min(size - 1, (int) (fraction * size)));
        }

        private IHeatMapGenerator CurrentGenerator()
        {
            int step = SelectedMapTimeStep;
            if (step <= 0)
                return _picturesGenerator;
            lock (_dynamicPicturesGeneratorsLock)
                return step <= _dynamicPicturesGenerators.Count ? _dynamicPicturesGenerators[step - 1].Item1 : _picturesGenerator;
        }

        private void RefreshImage()
        {
            SelectionReset?.Invoke();
            IHeatMapGenerator generator = CurrentGenerator();
            if (generator == null || CurrentDisplayedChannel == Guid.Empty)
            {
                HeatMapImage = null;
                return;
            }
            using (System.Drawing.Bitmap bitmap = generator.GetImage(CurrentDisplayedChannel))
                HeatMapImage = bitmap == null ? null : BitmapImageUtils.BitmapSourceFromBitmap(bitmap);
        }

        /// <summary>A style menu: the maps are redrawn in the new style, without reading the archive again.</summary>
        private void ChangeStyle(Action<CameraFieldOfViewPictureParameters> change)
        {
            if (ReportSettings == null)
                return;
            change(ReportSettings);
            ReportSettings.IsStyleChanged = true;
            _picturesGenerator?.StoreParameters(new CameraFieldOfViewPictureParameters(ReportSettings));
            lock (_dynamicPicturesGeneratorsLock)
                foreach (Tuple<IHeatMapGenerator, string> generator in _dynamicPicturesGenerators)
                    generator.Item1.StoreParameters(new CameraFieldOfViewPictureParameters(ReportSettings));
            RefreshImage();
        }

        private string ChannelName(Guid id)
        {
            if (PluginsConfigReader == null || PluginsConfigReader.RootSecObjectDescription == null)
                return id.ToString();
            foreach (ISecObjectOrChanelDescription channel in PluginsConfigReader.RootSecObjectDescription.GetAllChildrenChannelDescriptions())
                if (channel.Id == id)
                    return channel.Name;
            return id.ToString();
        }
    }
}
