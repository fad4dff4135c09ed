using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using AutoVPRSPlugin;
using Gardalor;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using GUISDK.Helpers;
using PlateRecognition.Client.Common;

// The live plate overlay of a channel that the repository does not hold, written from its callers
// (PluginDefinition registers CarVisualizer; CarViewerPanelVm and CarViewerPlateVisualizer use the rest).
namespace PlateRecognition.Client.Visualizing
{
    /// <summary>What the panel's rows tell besides the plate.</summary>
    public enum CarPanelAdditionalInfoTypes
    {
        TimeAndDirectionInfo,
        OwnerInfo,
        AdditionalInfo,
    }

    /// <summary>Whether the panel of the last plates is shown.</summary>
    public enum CarPanelViewModes
    {
        ShowNone,
        ShowAll,
    }

    /// <summary>How the panel of a channel's plates shows them.</summary>
    internal class CarVisualizerParams
    {
        public CarPanelViewModes ViewMode { get; set; } = CarPanelViewModes.ShowAll;

        public bool IsShowBarrier { get; set; }

        public bool DisableAutoSelectNewRecord { get; set; }

        public bool IsGroupIdenticalPlates { get; set; } = true;

        public CarPanelAdditionalInfoTypes CarPanelAdditionalInfoType { get; set; } = CarPanelAdditionalInfoTypes.OwnerInfo;
    }

    /// <summary>The room that the panel of plates has on its video panel.</summary>
    internal interface ICarViewerPanelSizeGetter
    {
        bool ShowAdditionalInfo { get; }

        double ItemWidth { get; }

        double OneItemHeight { get; }

        double AdditionalInfoWidth { get; }

        int MaxItemsCount { get; }
    }

    /// <summary>The tile of the last recognized plate: its image cut from the frame and its text.</summary>
    internal class CarViewerPlateVm : BaseViewModel
    {
        public ImageSource RecognizedPlateImage
        {
            get => NotifyPropertyGet(() => RecognizedPlateImage);
            set => NotifyPropertySet(() => RecognizedPlateImage, value);
        }

        public string RecognizedPlateString
        {
            get => NotifyPropertyGet(() => RecognizedPlateString);
            set => NotifyPropertySet(() => RecognizedPlateString, value);
        }
    }

    internal class CarViewerPlateView : UserControl
    {
        public CarViewerPlateView()
        {
            var image = new Image { Width = 150, Height = 50, Stretch = Stretch.Uniform };
            image.SetBinding(Image.SourceProperty, new Binding(nameof(CarViewerPlateVm.RecognizedPlateImage)));
            var text = new TextBlock { FontSize = 16, FontWeight = FontWeights.Bold, Foreground = Brushes.White, HorizontalAlignment = HorizontalAlignment.Center };
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(CarViewerPlateVm.RecognizedPlateString)));
            var root = new StackPanel { Background = new SolidColorBrush(Color.FromArgb(160, 0, 0, 0)) };
            root.Children.Add(image);
            root.Children.Add(text);
            Content = root;
        }
    }

    /// <summary>
    /// The live overlay of a plate analyst's channel: the plate of each event framed on the video (with its tile),
    /// and the panel of the last plates with their cars from the database.
    /// </summary>
    internal class CarVisualizer : PluginVisualiser, ICarViewerPanelSizeGetter
    {
        private CarViewerPlateVisualizer _plateVisualizer;
        private CarViewerPanelVm _panelVm;
        private ICarContext _carContext;
        private ListBox _panel;

        public CarVisualizer(Guid analystPluginId)
            : base(analystPluginId)
        {
        }

        public override DrawingVisual Visual => _plateVisualizer?.DrawingVisual;

        public override void Initialize(Guid channelId, IPluginClientToolSet pluginClientToolSet, IPluginVisualizerSet pluginVisualizerSet)
        {
            base.Initialize(channelId, pluginClientToolSet, pluginVisualizerSet);
            _carContext = CarContext.Create(pluginClientToolSet, channelId);
            _plateVisualizer = new CarViewerPlateVisualizer(DrawPanel, ControlsContrainer);
            _panelVm = new CarViewerPanelVm(channelId, _carContext, this, isPlateRecognEnabled: true, isBarrierEnabled: false);
            _panelVm.ApplyVisualizerParams(new CarVisualizerParams());
            _panel = new ListBox { DataContext = _panelVm, DisplayMemberPath = "PlateStrWithSpaces", Width = ItemWidth, Background = Brushes.Transparent };
            _panel.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(CarViewerPanelVm.Items)));
            Canvas.SetLeft(_panel, 0);
            Canvas.SetTop(_panel, 0);
            ControlsContrainer.Children.Add(_panel);
            _panelVm.LoadElements();
        }

        public override void ProcessEvent(Guid channelId, RawEvent chEv, bool isAlarm)
        {
            if (!(chEv is PlateRecognizedEvent plate) || channelId != ChannelId)
                return;
            _plateVisualizer.DrawRecognizedPlate(plate);
            _panelVm.AddSlot(new CarViewerPanelItemVm(plate, channelId, null, PluginClientToolset, isAlarm));
        }

        public override void Clear() => DrawPanel?.ClearVisual();

        public override void Release()
        {
            _plateVisualizer?.Dispose();
            if (_panel != null)
                ControlsContrainer.Children.Remove(_panel);
            base.Release();
        }

        public bool ShowAdditionalInfo => ControlsContrainer != null && ControlsContrainer.ActualWidth > 600;

        public double ItemWidth => 200;

        public double OneItemHeight => 60;

        public double AdditionalInfoWidth => 200;

        public int MaxItemsCount => ControlsContrainer == null || ControlsContrainer.ActualHeight <= 0 ? 5 : Math.Max(1, (int)(ControlsContrainer.ActualHeight / OneItemHeight));
    }
}
