/*
 * Edits one plan on a WPF canvas: a background image sized to the plan, camera icons with editable
 * field-of-view quadrangles, sensor and relay tiles, and coordinate links that join plans to each
 * other. Initialize must run first. It stores the configuration, wires the channel popup and the
 * Delete key command, and creates the field-of-view display logic that LoadPlan and most handlers
 * use. LoadPlan clears the canvas, sets the image and redraws the plan's cameras and links with
 * LoadMode set, so drawing reuses the stored records instead of adding new ones. Mouse,
 * drag-and-drop and context-menu handlers change the selection held in _currentUnderlinedObject
 * and write positions, angles, sizes and link targets into _commonConfig.Plans[CurrentPlanNum],
 * often saving through PlansConfigProcessor.SavePlan. A two-sided coordinate link is built in two
 * steps across two plans and tracked by _secondCoordLinkFlag, _stillSecondCoordLink, _lastPlan and
 * _selectedFirstCoordLink.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using JetBrains.Annotations;

namespace Configurator.TabPlans
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using Gardalor;
    using Gardalor.ClientServer;
    using Gardalor.ConfigProviding;
    using Gardalor.GUI;
    using Gardalor.GUI.PlansViewer;
    using Gardalor.GUI.PlansViewer.Providers;
    using GUISDK.Helpers;
    using Gardalor.Config;
    using GUISDK;
    using GUISDK.Controls;
    using GUISDK.Styles;
    using GUISDK.Themes;
    using Gardalor.RealTimeFrameProviding;
    using Gardalor.IpDevices;
    using Strings = Localization.Strings;

    /// <summary>
    /// Interaction logic for PlansImageEditor.xaml
    /// </summary>
    public partial class PlansImageEditor : INotifyPropertyChanged
    {
        /// <summary>
        /// Logical size of a plan that has no image. ResetCanvas uses it, and so does
        /// CreateDefaultPlanImage, which at 640 pixels builds rows of 640 / 8 = 80 bytes.
        /// </summary>
        private const int DefaultImageWidth = 640;
        private const int DefaultImageHeight = 480;
        /// <summary>
        /// The link just placed by a canvas click. If its context menu closes before a target plan
        /// is picked, ContextMenuOnClosed deletes it from the canvas and from the plan.
        /// </summary>
        private CoordLinkControl _lastAddedCoordLinkControl;
        /// <summary>
        /// Cleared when a new link's menu is about to open and set again when a target is picked or
        /// the menu closes. It tells ContextMenuOnClosed whether the new link should be kept.
        /// </summary>
        private bool _coordPlanWasChoosed;
        /// <summary>
        /// Canvas1_MouseLeftButtonDown clears it. Canvas1_MouseLeftButtonUp adds a coordinate link
        /// only while it is false.
        /// </summary>
        public bool CameraDrag;
        /// <summary>
        /// While true, DrawCamera and DrawCoordLink draw records that already exist instead of
        /// adding new ones to the plan. Canvas1_Drop sets it only around its own DrawCamera call.
        /// </summary>
        public bool LoadMode;
        /// <summary>The plan's image was made anew (the older plans editor's size window sets it); the plans' saves take the image always.</summary>
        public bool NeedToSavePlan;
        /// <summary>
        /// True while the user is on the target plan placing the second end of a link. During this
        /// time Canvas1_MouseMove keeps a marker under the cursor, and CancelSecondCoordLink has
        /// work to do.
        /// </summary>
        private bool _secondCoordLinkFlag;
        /// <summary>
        /// Set when a link has just been placed or a target plan chosen. The next left-button
        /// release on the canvas only clears it, so that release cannot add a second link.
        /// </summary>
        private bool _stillSecondCoordLink;
        private ChannelsConfig _chConf;
        private CommonConfig _commonConfig;
        /// <summary>
        /// The element that is highlighted right now. DeleteElement, the save-on-leave handlers,
        /// CameraAngleChanged and the channel switch all act on it, not on the sender of their
        /// event.
        /// </summary>
        private object _currentUnderlinedObject;
        private User _authorizedUser;
        /// <summary>
        /// The marker that follows the cursor while the second end is being placed. It is rebuilt
        /// on each mouse move and removed when the cursor leaves the canvas.
        /// </summary>
        private CoordLinkControl _lastCoordLink;
        /// <summary>
        /// Index in _commonConfig.Plans of the plan that holds the first end of the link being
        /// made, or of the plan that the selected link points to when its distance is changed.
        /// </summary>
        private int _lastPlan;
        /// <summary>
        /// An index into _commonConfig.Plans, not a plan id. GetPlansIndexById converts ids to this
        /// index whenever the editor switches plans.
        /// </summary>
        public int CurrentPlanNum = 1;
        /// <summary>
        /// The popup's only child. It holds the RtViewer that Camera_Popup_Build replaces and
        /// PopupChannel_Close disposes.
        /// </summary>
        private Border _borderInPopup = new Border();
        /// <summary>
        /// Template only. DrawRelay copies its Data and Fill into a new Path for each relay,
        /// because a WPF element can have just one visual parent.
        /// </summary>
        private readonly Path _relayBrush = new Path
        {
            Data = PathIconDictionary.GetTemplateByName("RelayOnPlan19Px"),
            Fill = StyleDictionary.DarkGrayBrush,
            VerticalAlignment = VerticalAlignment.Top,
            Stretch = Stretch.Uniform
        };
        /// <summary>
        /// Template for sensor icons, copied the same way by DrawSensor.
        /// </summary>
        private readonly Path _sensorBrush = new Path
        {
            Data = PathIconDictionary.GetTemplateByName("SensorOnPlan19Px"),
            Fill = StyleDictionary.DarkGrayBrush,
            Stretch = Stretch.Uniform
        };
        private ContentControl _myActiveCc = new ContentControl();
        /// <summary>
        /// Geometry shown after a right double-click switches a relay tile to its active look.
        /// </summary>
        private readonly Geometry _activeRelay = PathIconDictionary.GetTemplateByName("RelayOnPlanActive19Px");
        private readonly ChannelPopup _popupChannel = new ChannelPopup();
        /// <summary>
        /// Given a 500 ms interval in Initialize. When it ticks, it opens the channel popup only if
        /// _popupShow is still set, and stops either way.
        /// </summary>
        private readonly DispatcherTimer _popupTimer = new DispatcherTimer();
        /// <summary>
        /// Forces the next context-menu build to list all target plans, even if the link already
        /// has a target. The build then resets it.
        /// </summary>
        private bool _newCoordLink;
        private IPlansImageEditorHost _plansEditor;
        /// <summary>
        /// Popup offsets recorded at the left-button press. popupChannel_MouseMove adds the
        /// cursor's travel since _popupStartPoint to them.
        /// </summary>
        private double _popupInitHorOffset;
        private double _popupInitVerOffset;
        private bool _popupShow;
        private Point _popupStartPoint;
        /// <summary>
        /// Set by a link's left-button handler, which fires before the canvas handler as the event
        /// bubbles. The canvas handler then keeps the selection instead of clearing it, and resets
        /// the flag.
        /// </summary>
        private bool _rectangleLeftButtonEvent;
        /// <summary>
        /// PlanElementId of the selected camera, which is the id of its plan record, not its
        /// channel id. SetChannelForCamera uses it.
        /// </summary>
        private int _selectedCamera;
        /// <summary>
        /// Id of the selected coordinate link on the current plan. UnderlineElement, link creation
        /// and the context menus set it.
        /// </summary>
        private int _selectedCoordLink;
        /// <summary>
        /// Id of the link end on the other plan, which is paired with _selectedCoordLink when the
        /// link is finished or its distance is changed.
        /// </summary>
        private int _selectedFirstCoordLink;
        /// <summary>
        /// One editable quadrangle per channel on the current plan, keyed by channel id.
        /// AddCameraFieldOfView replaces an earlier entry for the same channel. The dictionary is
        /// emptied together with CamerasFieldOfViewContainer.
        /// </summary>
        private readonly Dictionary<Guid, CameraFovToEditableQuadConnector> _fovToeditableQuadDict = new Dictionary<Guid, CameraFovToEditableQuadConnector>();

        /// <summary>
        /// Created by Initialize, so it is null before then. It runs the live field-of-view
        /// pictures and the plugins that Unloaded releases.
        /// </summary>
        private FieldOfViewDisplayLogic _fieldOfViewDisplayLogic;
        /// <summary>
        /// The plan last passed to LoadPlan. DrawCoordLink, CreateNew and the field-of-view start
        /// use it, while most other code goes through CurrentPlanNum.
        /// </summary>
        private Plan _currentPlan = null;

        /// <summary>
        /// Keyed by the field of view's visibility, it gives the header that offers the opposite
        /// action: true yields the hide text, false the show text.
        /// </summary>
        private static readonly Dictionary<bool, string> FieldOfViewVisibilityStateToHeaderDictionary = new Dictionary<bool, string>
        {
            {true, Strings.Configurator.PlansImageEditor.HideCameraFieldOfView},
            {false, Strings.Configurator.PlansImageEditor.ShowCameraFieldOfView}
        };

        private bool _isLinksAddingChecked;
        /// <summary>
        /// Bound toggle that arms link placement. Canvas1_MouseLeftButtonUp turns it off after one
        /// link, so each new link needs the toggle again. PropertyChanged is raised only when the
        /// value actually changes.
        /// </summary>
        public bool IsLinksAddingChecked
        {
            get => _isLinksAddingChecked;
            set
            {
                if (value != _isLinksAddingChecked)
                {
                    _isLinksAddingChecked = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Tied to the Delete key and to ExecuteDeleteElementCommand in Initialize.
        /// </summary>
        private readonly RoutedCommand _deleteElementCommand = new RoutedCommand();
        /// <summary>
        /// Built over CamerasFieldOfViewContainer in the constructor. It is given to
        /// _fieldOfViewDisplayLogic before each StartRealTime, so the live pictures land in that
        /// container.
        /// </summary>
        private readonly IPlanImagesController _planImagesController;
        private IChannelsConfigReader _channelsConfigReader;
        private IRtChannelsProvider _rtChannelsProvider;

        /// <summary>
        /// Ширина загружаемой на план картинки
        /// </summary>
        public double PlanWidth { get; private set; }
        /// <summary>
        /// Высота загружаемой на план картинки
        /// </summary>
        public double PlanHeight { get; private set; }

        /// <summary>
        /// Внутренняя ширина в окошке, если ширина картинки больше ее высоты
        /// </summary>
        private double DefaultCanvasWidth
        {
            // Leaves a 10 px margin inside OuterCanvasBorder. For a landscape plan it uses the
            // full width: a border 810 wide gives 800. For a portrait plan it scales by
            // width/height: 480x640 gives 800 × 0.75 = 600. Below 10 px, before layout, it returns
            // 0.
            get
            {
                if (OuterCanvasBorder.ActualWidth < 10)
                {
                    return 0;
                }
                var desiredWidth = OuterCanvasBorder.ActualWidth - 10;
                if (PlanWidth > PlanHeight)
                {
                    return desiredWidth;
                }
                return desiredWidth * PlanImageAspectRation;
            }
        }
        /// <summary>
        /// Внутренняя высота в окошке, если высота картинки больше ее ширины
        /// </summary>
        private double DefaultCanvasHeight
        {
            // The mirror of DefaultCanvasWidth. A border 610 high with a portrait 480x640 plan
            // gives 600. With a landscape 640x480 plan it divides by 640/480, giving 600 / 1.333 =
            // 450.
            get
            {
                if (OuterCanvasBorder.ActualHeight < 10)
                {
                    return 0;
                }
                var desiredHeight = OuterCanvasBorder.ActualHeight - 10;
                if (PlanHeight > PlanWidth)
                {
                    return desiredHeight;
                }
                return desiredHeight / PlanImageAspectRation;
            }
        }

        /// <summary>
        /// Какое изображение загружено на план
        /// </summary>
        public BitmapSource CurrentPlanImage { get; private set; }

        /// <summary>
        /// Width over height, for example 640/480 = 1.333. Both DefaultCanvas properties depend on
        /// it.
        /// </summary>
        private double PlanImageAspectRation => PlanWidth / PlanHeight;
        
        /// <summary>
        /// Static, so it is shared by every editor. CreateDefaultPlanImage builds it once and
        /// returns clones of it after that.
        /// </summary>
        private static BitmapSource _defaultPlanImageSource;

        /// <summary>
        /// Settings of the popup viewer, replaced by each GetViewer. Camera_Popup_Build disposes
        /// their real-time channel before a new viewer replaces the old one.
        /// </summary>
        ConfiguratorPlansRtViewerInitParams _plansRtSettings;

        /// <summary>
        /// The image controller needs CamerasFieldOfViewContainer, which exists only after
        /// InitializeComponent, so the order of these lines matters. The camera selector starts
        /// hidden, and ButtonBase_OnClick shows it.
        /// </summary>
        public PlansImageEditor()
        {
            this.InitializeComponent();
            _planImagesController = new ConfiguratorPlanImagesControlsProvider(CamerasFieldOfViewContainer);

            this.Unloaded += PlansImageEditor_Unloaded;
            _camerasInPlanSelector = new CamerasInPlanSelector {Visibility = Visibility.Hidden};
        }

        /// <summary>
        /// Unloads the field-of-view plugins only if Initialize got far enough to create the
        /// display logic.
        /// </summary>
        private void PlansImageEditor_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_fieldOfViewDisplayLogic != null)
            {
                _fieldOfViewDisplayLogic.UnloadPlugins();
            }
        }

        /// <summary>
        /// Загрузка изображения плана из файла и изменение размеров
        /// </summary>
        private void OpenImage(object sender, RoutedEventArgs e)
        {
            // Drops any half-made two-sided link first, so its marker and the record on _lastPlan
            // do not remain after the canvas is cleared.
            CancelSecondCoordLink();
            var op = new Microsoft.Win32.OpenFileDialog {Filter = $"{Strings.Configurator.PlansImageEditor.AllImages}|*.jpeg*;*.jpg;*.bmp;*.png"};
            // ShowDialog returns a nullable bool, so a closed dialog (null) cancels just like
            // false.
            var showDialog = op.ShowDialog();
            if (showDialog != true)
            {
                return;
            }

            // The host clears the plan's records first. The canvas and every field of view are
            // then emptied, because the new image replaces the old plan contents.
            _plansEditor.ClearPlan_New(_commonConfig.Plans[CurrentPlanNum].Id);
            //все подчищаем
            DrawingCanvas.Children.Clear();
            ClearAllCamerasFieldOfViews();
            // The image is loaded through BitmapImageUtils with the bounds 3000 and 2000, and its
            // pixel size then becomes the plan size.
            var bitmapImage = BitmapImageUtils.LoadResizedImage(op.FileName, 3000, 2000);
            var imageWidth = bitmapImage.PixelWidth;
            var imageHeight = bitmapImage.PixelHeight;
            
            //оставляем отображаемое изменение размеров картинки
            SetPlanImage(bitmapImage);
            op.Reset();            
            // SetPlanImage has already set these from the same pixel size. They are reassigned
            // here right before the save that reads them.
            PlanWidth = imageWidth;
            PlanHeight = imageHeight;
            //и сохраняем ее в конфиг
            PlansConfigProcessor.SavePlan(_commonConfig.Plans[CurrentPlanNum], CurrentPlanImage, Convert.ToDouble(PlanHeight), Convert.ToDouble(PlanWidth), _commonConfig.Plans[CurrentPlanNum].Name);
        }

        //инициализация
        public void Initialize(User authorizedUser, CommonConfig config, IPlansImageEditorHost plansSettings, Gardalor.GUI.DecodedVideo.IDecodedVideoProviderCreator decodedVideoProviderCreator, IChannelsConfigReader channelsConfigReader, IRtChannelsProvider rtChannelsProvider, IPluginClientToolSet pluginClientTool)
        {
            _rtChannelsProvider = rtChannelsProvider;
            _channelsConfigReader = channelsConfigReader;
            _commonConfig = config;
            _chConf = _commonConfig.ChannelsConfig;
            _authorizedUser = authorizedUser;
            // The decoded-video provider is registered before the null check, so it is registered
            // even when the configuration has no channel tree.
            DecodedVideoProviders.Register(decodedVideoProviderCreator.Create());
            // Without a channel tree, the method returns before _plansEditor, the popup and
            // _fieldOfViewDisplayLogic are set up. Handlers that use them need this to have
            // passed.
            if (_commonConfig == null || _commonConfig.ChannelsConfig == null || _commonConfig.ChannelsConfig.RootSecObject == null)
            {
                return;
            }
            _plansEditor = plansSettings;
            _popupTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _popupTimer.Tick += PopupTimer_Tick;
            _popupChannel.Child = _borderInPopup;
            _borderInPopup.BorderBrush = System.Windows.Media.Brushes.Gray;
            _borderInPopup.BorderThickness = new Thickness(2);
            _popupChannel.MouseMove += popupChannel_MouseMove;
            _popupChannel.MouseLeftButtonDown += popupChannel_MouseLeftButtonDown;
            // Placement is relative to this editor, so the popup offsets are in editor
            // coordinates. ShowChannel and the drag handlers feed it positions taken with respect
            // to this control.
            _popupChannel.PlacementTarget = this;
            _popupChannel.Placement = PlacementMode.RelativePoint;
            _borderInPopup.Cursor = Cursors.SizeAll;
            // Receives config.Plans, so field-of-view pictures can be found for any plan.
            _fieldOfViewDisplayLogic = new FieldOfViewDisplayLogic(pluginClientTool, _rtChannelsProvider, config.Plans);
            _camerasInPlanSelector.FillChannelsTreeView(_chConf.RootSecObject);

            // Delete runs ExecuteDeleteElementCommand, which deletes whatever is highlighted at
            // that moment.
            var deletePlanElementCommandBinding = new CommandBinding(_deleteElementCommand, ExecuteDeleteElementCommand, CanExecuteDeleteElementCommand);
            this.CommandBindings.Add(deletePlanElementCommandBinding);
            var deletePlanElementCommandKeyBinding = new KeyBinding(_deleteElementCommand, System.Windows.Input.Key.Delete, System.Windows.Input.ModifierKeys.None);
            this.InputBindings.Add(deletePlanElementCommandKeyBinding);
        }

        private void ExecuteDeleteElementCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteElement(_currentUnderlinedObject);
        }

        /// <summary>
        /// Enabled when the command comes from the editor itself or from any ContentControl inside
        /// it, such as a camera, sensor, relay or link control.
        /// </summary>
        private void CanExecuteDeleteElementCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var planImageEditor = e.Source as PlansImageEditor;
            var controlInEditor = e.Source as ContentControl;

            e.CanExecute = planImageEditor != null || controlInEditor != null;
        }

        #region поддержка изменения и перемещения изображения камер, датчиков и реле

        private void myCC_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        // элементы плана в превью
        private void myActiveContentControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _popupShow = false;
            var cameraCc = sender as CameraContentControl;

            ClearUnderlying();
            UnderlineElement(sender);
            _currentUnderlinedObject = sender;
            if (cameraCc != null)
            {
                _selectedCamera = cameraCc.PlanElementId;
                _camerasInPlanSelector.UnderlineCameraInTheTree(cameraCc.ChannelId);
                System.Windows.Input.Keyboard.Focus(cameraCc);
            }
            ActivateCameraControl(cameraCc);
        }

        /// <summary>
        /// If this camera's quadrangle is already being edited, it returns at once, so a repeated
        /// click does not restart the live stream. Otherwise it stops all providers, turns off
        /// every quadrangle's editing, and turns on editing and live picture for this channel only.
        /// A camera without a dictionary entry ends with nothing editable.
        /// </summary>
        private void ActivateCameraControl(CameraContentControl cameraCc)
        {
            if (cameraCc == null)
            {
                return;
            }
            CameraFovToEditableQuadConnector cameraFovEditor;
            var foundSettings = _fovToeditableQuadDict.TryGetValue(cameraCc.ChannelId, out cameraFovEditor);
            if (foundSettings && cameraFovEditor.EditableQuadrangle.IsEditingEnabled)
            {
                return;
            }
            ClearAllCamerasFieldOfViewsEditing();
            if (foundSettings)
            {
                cameraFovEditor.EditableQuadrangle.IsEditingEnabled = true;

                _fieldOfViewDisplayLogic.ImagesController = _planImagesController;
                var channelDescription = _channelsConfigReader.FindChannelConfig(cameraCc.ChannelId).ChDef;
                _fieldOfViewDisplayLogic.StartRealTime(_currentPlan.Id, channelDescription);
            }
        }

        /// <summary>
        /// While the second link end is being placed, the marker is removed and rebuilt on every
        /// move, centered on the cursor. The rectangle is 24x26, so at (200,100) its left is 188
        /// and its top is 87. Left-clicking the marker places the end, and right-clicking cancels.
        /// </summary>
        private void Canvas1_MouseMove(object sender, MouseEventArgs e)
        {
            var abscissaPoint = e.GetPosition(DrawingCanvas).X;
            var ordinataPoint = e.GetPosition(DrawingCanvas).Y;

            if (_secondCoordLinkFlag)
            {
                if (_lastCoordLink != null)
                {
                    DrawingCanvas.Children.Remove(_lastCoordLink);
                }
                var coordControl = new Rectangle { Width = 24, Height = 26 };
                var control = new CoordLinkControl {Content = coordControl};
                var brush = new ImageBrush();
                _lastCoordLink = control;
                brush.ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/TabPlans/Images/target_plan_3.png"));
                control.MouseLeftButtonDown += Second_CoordLink_MouseLeftButtonDown;
                control.MouseRightButtonDown += Second_CoordLink_MouseRightButtonDown;
                coordControl.Fill = brush;
                DrawingCanvas.Children.Add(control);
                Canvas.SetLeft(control, abscissaPoint - coordControl.Width / 2);
                Canvas.SetTop(control, ordinataPoint - coordControl.Height / 2);
            }
        }

        /// <summary>
        /// Focusing the canvas lets the Delete key binding work after a click on empty space, and
        /// any open channel popup closes.
        /// </summary>
        private void Canvas1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DrawingCanvas.Focus();
            PopupChannel_Close();
            CameraDrag = false;
            if (!_rectangleLeftButtonEvent)
            {
                ClearUnderlying();
            }
            //если элемент на плане был выделен на лкм, то наобум не отменяем выдеоление (сбрасываем внутренний флажок если нет)
            _rectangleLeftButtonEvent = false;
        }


        /// <summary>
        /// With the toggle on and no camera drag, a link is drawn with id 0. DrawCoordLink replaces
        /// that with the id the plan assigns. Its menu opens at once so a target plan can be
        /// picked. _newCoordLink makes the menu list the targets, and _coordPlanWasChoosed = false
        /// means closing it without a pick deletes the link.
        /// </summary>
        private void Canvas1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var abscissaPoint = e.GetPosition(DrawingCanvas).X;
            var ordinataPoint = e.GetPosition(DrawingCanvas).Y;
            if (_stillSecondCoordLink)
            {
                //выйдя в этом месте будет излишняя самоидентификация поэтому просто выходим.
                _stillSecondCoordLink = false;
            }
            else
            {
                if ((!CameraDrag) && (IsLinksAddingChecked))
                {
                    CameraDrag = false;
                    _stillSecondCoordLink = true;
                    var coordLink = DrawCoordLink(abscissaPoint, ordinataPoint, 0);
                    _lastAddedCoordLinkControl = coordLink;
                    _newCoordLink = true;
                    _coordPlanWasChoosed = false;
                    _selectedCoordLink = coordLink.LinkId;
                    coordLink.ContextMenu.IsOpen = true;
                    _secondCoordLinkFlag = false;
                    IsLinksAddingChecked = false;
                }
            }
        }

        //холст покинул курсор
        private void Canvas1_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_lastCoordLink != null)
            {
                DrawingCanvas.Children.Remove(_lastCoordLink);
            }
            // A press still held while leaving means _myActiveCc was being dragged. It gets a 30
            // px minimum size if it has collapsed below 4 px, is made the selection, and its shape
            // stops taking hits so the control receives the mouse.
            if ((e.LeftButton == MouseButtonState.Pressed) && (_myActiveCc != null) && (_myActiveCc.Content != null))
            {
                if (_myActiveCc.ActualHeight < 4)
                {
                    _myActiveCc.Height = 30;
                }
                if (_myActiveCc.ActualWidth < 4)
                {
                    _myActiveCc.Width = 30;
                }

                _currentUnderlinedObject = _myActiveCc;
                var shapeInContent = _myActiveCc.Content as Shape;

                if (shapeInContent != null)
                {
                    shapeInContent.IsHitTestVisible = false;
                }
                ClearUnderlying();
                UnderlineElement(_myActiveCc);
                _currentUnderlinedObject = _myActiveCc;
                var cameraCc = _myActiveCc as CameraContentControl;
                if (cameraCc != null)
                {
                    _selectedCamera = cameraCc.PlanElementId;
                    _camerasInPlanSelector.UnderlineCameraInTheTree(cameraCc.ChannelId);
                }
            }
            PlansConfigProcessor.SavePlan(_commonConfig.Plans[CurrentPlanNum], CurrentPlanImage, Convert.ToDouble(PlanHeight), Convert.ToDouble(PlanWidth), _commonConfig.Plans[CurrentPlanNum].Name);
        }

        /// <summary>
        /// Drag-and-drop from the camera list. The string data carries "camera" followed by the
        /// plan element id, so "camera12" gives 12 after the six-letter prefix. int.Parse throws if
        /// the rest is not a whole number.
        /// </summary>
        private void Canvas1_Drop(object sender, DragEventArgs e)
        {
            // перетаскивание из окна каневских настроек новых камер
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                var camera = (string)e.Data.GetData(DataFormats.StringFormat);
                if (camera.Contains("camera"))
                {
                    var cameraId = int.Parse(camera.Substring(6));
                    var abscissaPoint = e.GetPosition(DrawingCanvas).X;
                    var ordinataPoint = e.GetPosition(DrawingCanvas).Y;
                    var plansCamera = _commonConfig.Plans[CurrentPlanNum];
                    // The record moves to the drop point. The highlighted control is removed and
                    // the camera is redrawn there in LoadMode, so no second record is added.
                    plansCamera.CameraSetNewCoords(abscissaPoint, ordinataPoint, cameraId);
                    DrawingCanvas.Children.Remove((UIElement)_currentUnderlinedObject);
                    LoadMode = true;
                    DrawCamera(abscissaPoint, ordinataPoint, plansCamera.GetCameraById(cameraId).channel_id, cameraId, true);
                    LoadMode = false;
                }
            }
        }

        #endregion

        #region взаимодействие устройств и плана

        // Создание контекстнового меню для соединения с другими планами
        private void CoordLink_SetContextMenu(CoordLinkControl coordLinkControl)
        {
            coordLinkControl.ContextMenu = new ContextMenu
            {
                Name = "coordLinkContextMenu" + coordLinkControl.LinkId,
                Tag = coordLinkControl.LinkId,
                Style = StyleDictionary.DarkContextMenuStyle
            };
            coordLinkControl.ContextMenu.Opened += CoordLink_ContextMenu_Constructing;
            coordLinkControl.ContextMenu.Closed += ContextMenuOnClosed;
        }

        /// <summary>
        /// Когда закрвается контекстное меню без выбора координатного соединения
        /// </summary>
        private void ContextMenuOnClosed(object sender, RoutedEventArgs routedEventArgs)
        {
            if (!_coordPlanWasChoosed)
            {
                if (_lastAddedCoordLinkControl != null)
                {
                    //надо удалить координатное соединение и сам кругляшок на канвасе
                    _currentUnderlinedObject = _lastAddedCoordLinkControl;
                    DeleteElement(_lastAddedCoordLinkControl);
                }
            }
            _lastAddedCoordLinkControl = null;
            _coordPlanWasChoosed = true;
        }

        /// <summary>
        /// Отмена установки второго координатного соединения для двухстороннего соединения двух планов между собой
        /// </summary>
        /// <param name="sender"></param>
        private void CoordLink_ClickOnContextMenuItem_CancelSecondLink(object sender)
        {
            _stillSecondCoordLink = false;
        }
        
        /// <summary>
        /// Клик по ChangeDistance в контекстном меню идентификации с другими планами
        /// </summary>
        private void CoordLinkChangeDistance_Click(object sender)
        {
            // Stores the index of the plan the selected link points to and the id of its twin link
            // there; SetNewDistanceFromString writes the distance to this plan as well.
            _lastPlan = PlansCommonProcessor.GetPlansIndexById(_commonConfig.Plans[CurrentPlanNum].FindCoordLinkById(_selectedCoordLink).target_plan,
                _commonConfig.Plans);
            _selectedFirstCoordLink = _commonConfig.Plans[CurrentPlanNum].FindCoordLinkById(_selectedCoordLink).id2;
            BuildDistanceWindow();
        }

        /// <summary>
        /// Решение с вторым координатным соединением,ставить его на плане или нет
        /// </summary>
        /// <param name="sender"></param>
        private void CoordLink_ClickOnContextMenuItem(
            object sender, System.Windows.RoutedEventArgs routedEventArgs)
        {
            _coordPlanWasChoosed = true;
            _stillSecondCoordLink = true;
            var targetPlanId = ((MenuAction) sender).ChannelId;
            if (((MenuAction) routedEventArgs.Source).ChannelId != targetPlanId)
            {
                return;
            }
            McMessageBox.Show(this, Strings.Configurator.PlansImageEditor.MsgSetSecondLink,
                Strings.Configurator.PlansImageEditor.MsgAttention, McMessageBoxButton.OK, MessageBoxType.Warning);
            //Если метод устанавливается у уже поставленного соединения
            if (_commonConfig.Plans[CurrentPlanNum].FindCoordLinkById(_selectedCoordLink).target_plan != default(Guid))
            {
                var secondCoordLink = _commonConfig.Plans[CurrentPlanNum].FindCoordLinkById(_selectedCoordLink);
                if (secondCoordLink != null)
                {
                    var targetPlanIndex = PlansCommonProcessor.GetPlansIndexById(secondCoordLink.target_plan, _commonConfig.Plans);
                    _commonConfig.Plans[targetPlanIndex].DeleteSecondCoordLink(_selectedCoordLink);
                }
            }
            _commonConfig.Plans[CurrentPlanNum].SetPlanForCoordLink(_selectedCoordLink, targetPlanId,
                _selectedCoordLink, 0);
            CanvasInitialState();
            PlansConfigProcessor.SavePlan(_commonConfig.Plans[CurrentPlanNum], CurrentPlanImage, Convert.ToDouble(PlanHeight), Convert.ToDouble(PlanWidth), _commonConfig.Plans[CurrentPlanNum].Name);
            // The first plan's index has to be kept before CurrentPlanNum moves, because
            // Second_CoordLink_MouseLeftButtonDown pairs the ends through _lastPlan and returns to
            // it.
            _lastPlan = CurrentPlanNum;
            CurrentPlanNum = PlansCommonProcessor.GetPlansIndexById(targetPlanId, _commonConfig.Plans);
            _plansEditor.LoadPlan(CurrentPlanNum, false, false);
            _secondCoordLinkFlag = true;
            _selectedFirstCoordLink = _selectedCoordLink;
        }

        /// <summary>
        /// Создание контекстного меню
        /// </summary>
        private void CoordLink_ContextMenu_Constructing(object sender, RoutedEventArgs e)
        {
            _plansEditor.SavePlan_New();
            var coordLinkControl = (ContextMenu) sender;
            coordLinkControl.Items.Clear();
            var linkPlanId = _commonConfig.Plans[CurrentPlanNum].FindCoordLinkById((int) coordLinkControl.Tag).target_plan;
            if (!_newCoordLink)
            {
                if (linkPlanId != default(Guid))
                {
                    var linkPlanIndex = PlansCommonProcessor.GetPlansIndexById(linkPlanId, _commonConfig.Plans);
                    var item = new MenuAction
                    {
                        Header = Strings.Configurator.PlansImageEditor.LinkPointetOnto + " \"" + _commonConfig.Plans[linkPlanIndex].Name + "\"",
                        IsEnabled = false
                    };
                    coordLinkControl.Items.Add(item);
                    coordLinkControl.Items.Add(new Separator());
                    var itemCd = new MenuAction
                    {
                        Header = Strings.Configurator.PlansImageEditor.ChangeLinkDist + " (" +
                                 _commonConfig.Plans[CurrentPlanNum].FindCoordLinkById((int) coordLinkControl.Tag).distance + ")",
                        Command = new RelayCommand(CoordLinkChangeDistance_Click)
                    };
                    coordLinkControl.Items.Add(itemCd); // ChangeDistance
                    coordLinkControl.Items.Add(new Separator());
                    var planTreeMenuItem = new MenuAction()
                    {
                        Header = Strings.Configurator.PlansImageEditor.ChangeTargetPlan,
                        ChannelId = _commonConfig.Plans[0].Id
                    };
                    coordLinkControl.Items.Add(planTreeMenuItem);
                    ContextMenuPlansChildren(planTreeMenuItem);
                    return;
                }
            }
            _newCoordLink = false;
            // Each plan under Plans[0] gets an entry. A right arrow marks the plan the link points
            // to now, and a left arrow marks the current plan. Clicking the current plan only
            // cancels the second link. Any other plan starts the second-link placement.
            for (var i = 0; i < _commonConfig.Plans[0].ChildrenCount; i++)
            {
                var planTarget = _commonConfig.Plans[0].Children[i];
                var planIndex = PlansCommonProcessor.GetPlansIndexById(planTarget, _commonConfig.Plans);
                var planChild = _commonConfig.Plans[planIndex];
                var isLinkPlan = planChild.Id ==
                                 _commonConfig.Plans[CurrentPlanNum].FindCoordLinkById(_selectedCoordLink).target_plan;
                var item = new MenuAction
                {
                    ChannelId = planChild.Id,
                    Header = planChild.Name,
                };
                if (isLinkPlan || (planIndex == CurrentPlanNum))
                {
                    item.PathImage = isLinkPlan
                        ? PathIconDictionary.GetTemplateByName("ArrowRight")
                        : PathIconDictionary.GetTemplateByName("ArrowLeft");
                    item.PathBrush = StyleDictionary.LightGrayBrush;
                    item.IsNeedAddPathImageToMenuAction = true;
                }
                if (planIndex != CurrentPlanNum)
                {
                    item.PreviewMouseDown += CoordLink_ClickOnContextMenuItem;
                }
                else
                {
                    item.Command = new RelayCommand(CoordLink_ClickOnContextMenuItem_CancelSecondLink);
                }
                ((ContextMenu) sender).Items.Add(item);
                ContextMenuPlansChildren(item);
            }
        }

        /// <summary>
        /// Генерация планов и их дочери и тыканье на пункт контекстного меню ведут на соответствующий план
        /// </summary>
        /// <param name="menuAction"></param>
        private void ContextMenuPlansChildren(MenuAction menuAction)
        {
            var planIndex = PlansCommonProcessor.GetPlansIndexById(menuAction.ChannelId, _commonConfig.Plans);
            var plan = _commonConfig.Plans[planIndex];
            for (var i = 0; i < plan.ChildrenCount; i++)
            {
                var planId = plan.Children[i];
                var childPlanIndex = PlansCommonProcessor.GetPlansIndexById(planId, _commonConfig.Plans);
                var childPlan = _commonConfig.Plans[childPlanIndex];
                var isLinkPlan = childPlan.Id ==
                                 _commonConfig.Plans[CurrentPlanNum].FindCoordLinkById(_selectedCoordLink).target_plan;
                var item = new MenuAction
                {
                    Header = childPlan.Name,
                    ChannelId = childPlan.Id
                };
                if (isLinkPlan || (childPlanIndex == CurrentPlanNum))
                {
                    item.PathImage = isLinkPlan
                        ? PathIconDictionary.GetTemplateByName("ArrowRight")
                        : PathIconDictionary.GetTemplateByName("ArrowLeft");
                    item.PathBrush = StyleDictionary.LightGrayBrush;
                    item.IsNeedAddPathImageToMenuAction = true;
                }
                menuAction.Items.Add(item);
                if (childPlanIndex != CurrentPlanNum)
                {
                    item.PreviewMouseDown += CoordLink_ClickOnContextMenuItem;
                }
                ContextMenuPlansChildren(item);
            }
        }

        #endregion

        /// <summary>
        /// The menu starts empty, and CameraContextMenuOpening fills it the first time it opens.
        /// Tag carries the camera's plan record, which the opening handler reads back.
        /// </summary>
        private void Camera_SetContextMenu(CameraContentControl cameraCc, PlansCamera camera)
        {
            cameraCc.ContextMenu = new ContextMenu
            {
                Style = StyleDictionary.DarkContextMenuStyle,
                Tag = camera
            };
            cameraCc.ContextMenuOpening += CameraContextMenuOpening;
        }

        /// <summary>
        /// Изменение состояния видимости заливки зоны видимости камеры
        /// </summary>
        private void ShowCameraFieldOfViewMenuItemClick(object sender, EventArgs args)
        {
            var menuItem = ((ShowCameraFieldOfViewContextMenuAction)sender);
            var camera = menuItem.Camera;
            var currentFovVisibility = !camera.CameraFieldOfView.IsVisible;//подразумевается, что состояние меняется для текущей камеры
            var newHeaderText = FieldOfViewVisibilityStateToHeaderDictionary[currentFovVisibility];
            menuItem.Header = newHeaderText;
            camera.CameraFieldOfView.IsVisible = currentFovVisibility;
            var newVisibilityState = currentFovVisibility ? Visibility.Visible : Visibility.Collapsed;
            foreach (var childControl in CamerasFieldOfViewContainer.Children)
            {
                var fovControl = childControl as CameraFieldOfViewControl;
                if (fovControl != null && fovControl.ChannelId == camera.channel_id)
                {
                    fovControl.Visibility = newVisibilityState;
                }
                var fovImageControl = childControl as FieldOfViewImage;
                if (fovImageControl != null && fovImageControl.ChannelId == camera.channel_id)
                {
                    fovImageControl.Visibility = newVisibilityState;
                }
            }
        }

        /// <summary>
        /// Builds the channel-selection submenu in two passes. First it walks the SecObject tree
        /// breadth first, makes a submenu per object and adds the channels the host allows for the
        /// user. Then it prunes branches without allowed channels, working upwards. The menuLevels
        /// stack holds items in creation order, so popping visits deeper objects before their
        /// parents.
        /// </summary>
        private MenuAction GetChannelsTreeContextMenuItem()
        {
            var cmSelectChannel = new MenuAction
            {
                Header = Strings.GUI.MonitoringGrid.SelectChannelItem
            };

            var childSecObjects = new Queue<SecObject>();
            var childMenuItems = new Queue<ItemsControl>();

            childSecObjects.Enqueue(_commonConfig.ChannelsConfig.RootSecObject);
            childMenuItems.Enqueue(cmSelectChannel);

            var menuLevels = new Stack<ItemsControl>();
            bool isFirstLevel = true;
            var branchesWithChannels = new Dictionary<SecObject, bool>();
            var treeNodesToMenuItems = new Dictionary<SecObject, ItemsControl>();

            while (childSecObjects.Count > 0)
            {
                var curSecObject = childSecObjects.Dequeue();
                var curMenuItem = childMenuItems.Dequeue();

                foreach (var childObject in curSecObject.childObjects)
                {
                    childSecObjects.Enqueue(childObject);
                    var tempItem = CmAddSecObject(curMenuItem, childObject);
                    childMenuItems.Enqueue(tempItem);
                    if (isFirstLevel)
                    {
                        menuLevels.Push(curMenuItem);
                        isFirstLevel = false;
                    }
                    menuLevels.Push(tempItem);
                }
                // A node starts with no channels and is marked true as soon as one of its own
                // channels is allowed. The second pass also marks it true if any child branch
                // holds one.
                branchesWithChannels[curSecObject] = false;
                treeNodesToMenuItems[curSecObject] = curMenuItem;
                foreach (var channel in curSecObject.channels)
                {
                    if (_plansEditor.IsAllowedThisChannel(channel, _authorizedUser))
                    {
                        CmAddChannel(curMenuItem, channel);
                        branchesWithChannels[curSecObject] = true;
                    }
                }
            }
            // Every popped item except the last carries its SecObject in DataContext, set by
            // CmAddSecObject. Take root→A→B where only B has an allowed channel: B is popped first
            // and has no children, then A keeps B and is marked true, and the root keeps A. A
            // sibling C without channels is removed from the root.
            while (menuLevels.Count > 1)
            {
                var curLevel = menuLevels.Pop();
                var curObject = (SecObject)curLevel.DataContext;
                foreach (var child in curObject.childObjects)
                {
                    if (branchesWithChannels[child])
                    {
                        branchesWithChannels[curObject] = true;
                    }
                    else
                    {
                        curLevel.Items.Remove(treeNodesToMenuItems[child]);
                    }
                }
            }
            // The last item is the top menu, which has no SecObject in its DataContext, so the
            // root object is read from the configuration instead.
            if (menuLevels.Count > 0)
            {
                var curLevel = menuLevels.Pop();
                var curObject = _commonConfig.ChannelsConfig.RootSecObject;
                foreach (var child in curObject.childObjects)
                {
                    if (branchesWithChannels[child])
                    {
                        branchesWithChannels[curObject] = true;
                    }
                    else
                    {
                        curLevel.Items.Remove(treeNodesToMenuItems[child]);
                    }
                }
            }
            return cmSelectChannel;
        }

        /// <summary>
        /// The popup opens 50 px to the right of the camera control's left edge, level with its
        /// top.
        /// </summary>
        private void CameraContextMenuShowVideo_Click(object sender)
        {
            var menuItem = (MenuAction)sender;
            var targetControl = ((ContextMenu)menuItem.Parent).PlacementTarget;

            double left = Canvas.GetLeft(targetControl) + 50;
            double top = Canvas.GetTop(targetControl);
            var position = new Point(left, top);
            ShowChannel(menuItem.ChannelId, position);
        }

        /// <summary>
        /// If the chosen channel is not on the plan yet, the same control and record are simply
        /// retargeted. If it is, the user may replace it: both controls and both records go, a new
        /// camera is added at the original spot with the original field of view, and the plan
        /// reloads. The highlighted element must be a camera control for the cast to work.
        /// </summary>
        private void Camera_ClickOnSwitchToChannelContextMenuItem(object sender)
        {
            var menuAction = (MenuAction)sender;
            var container = (CameraContentControl)_currentUnderlinedObject;
            var newChannelId = menuAction.ChannelId;
            var originalPlanCamera = _currentPlan.GetCameraById(container.ChannelId);
            var newChannelPlanCamera = _currentPlan.GetCameraById(newChannelId);
            // The channel is looked up before any change, and the field-of-view restart at the end
            // uses it. First throws if no channel has this id.
            var channel = _commonConfig.ChannelsConfig.SecChannels.First(secChannel => secChannel.Id == container.ChannelId);
            if (newChannelPlanCamera == null)
            {
                container.ChannelId = newChannelId;
                _commonConfig.Plans[CurrentPlanNum].SetChannelForCamera(_selectedCamera, newChannelId);
                _camerasInPlanSelector.UnderlineCameraInTheTree(newChannelId);
            }
            else
            {
                var dialog = McMessageBox.Show(this, Strings.Configurator.PlansEditor.CameraAlreadyOnThePlan, Strings.Common.DialogTitle, McMessageBoxButton.YesNo, MessageBoxType.Question);
                if (dialog == MessageBoxResult.Yes)
                {
                    var secondControl =
                        DrawingCanvas.Children.OfType<CameraContentControl>().First(c => c.ChannelId == newChannelId);
                    DrawingCanvas.Children.Remove(secondControl);
                    RemoveCamera(newChannelPlanCamera.channel_id);

                    DrawingCanvas.Children.Remove(container);
                    RemoveCamera(container.ChannelId);

                    _commonConfig.Plans[CurrentPlanNum].AddCamera(originalPlanCamera.abscissa, originalPlanCamera.ordinata, _currentPlan.Id, newChannelId, originalPlanCamera.CameraFieldOfView);
                    _plansEditor.LoadPlan(CurrentPlanNum, true, true);
                }
            }
            _fieldOfViewDisplayLogic.ImagesController = _planImagesController;
            _fieldOfViewDisplayLogic.StartRealTime(_currentPlan.Id, channel);
        }

        /// <summary>
        /// DataContext keeps the SecObject, so the pruning pass in GetChannelsTreeContextMenuItem
        /// can read back which node each item stands for.
        /// </summary>
        protected ItemsControl CmAddSecObject(ItemsControl parItem, SecObject childSobj)
        {
            MenuAction cmItem = new MenuAction
            {
                Header = childSobj.Name,
                IsCheckable = false,
                DataContext = childSobj
            };
            parItem.Items.Add(cmItem);
            return cmItem;
        }

        /// <summary>
        /// Each channel entry runs Camera_ClickOnSwitchToChannelContextMenuItem, which casts its
        /// argument to MenuAction to read ChannelId.
        /// </summary>
        protected void CmAddChannel(ItemsControl parItem, SecChannel channel)
        {
            MenuAction cmChannel = new MenuAction
            {
                Header = channel.Name,
                ChannelId = channel.Id,
                IsCheckable = false,
                Command = new RelayCommand(Camera_ClickOnSwitchToChannelContextMenuItem)
            };
            parItem.Items.Add(cmChannel);
        }

        /// <summary>
        /// The handler unsubscribes itself, so the items are added only once per control and not
        /// again on each later opening. The items are: show video, a separator, the channel tree,
        /// and the field-of-view toggle.
        /// </summary>
        private void CameraContextMenuOpening(object sender, RoutedEventArgs e)
        {
            var cameraCc = (CameraContentControl)sender;
            cameraCc.ContextMenuOpening -= CameraContextMenuOpening; //чтоб не срабатывало всегда
            if (cameraCc.ContextMenu == null)
            {
                return;
            }
            var plansCamera = (PlansCamera)cameraCc.ContextMenu.Tag;
            if (_commonConfig == null)
            {
                return;
            }
            var cmCloneCamera = new MenuAction
            {
                Header = Strings.Configurator.PlansImageEditor.CMShowVideo,
                ChannelId = cameraCc.ChannelId,
                Command = new RelayCommand(CameraContextMenuShowVideo_Click)
            };
            cameraCc.ContextMenu.Items.Add(cmCloneCamera);
            cameraCc.ContextMenu.Items.Add(new Separator());

            MenuAction cmCameraChTree = GetChannelsTreeContextMenuItem();
            cameraCc.ContextMenu.Items.Add(cmCameraChTree);

            var fieldOfViewIsVisible = plansCamera.CameraFieldOfView.IsVisible;
            var fieldOfViewVisibilityHeader = FieldOfViewVisibilityStateToHeaderDictionary[fieldOfViewIsVisible];
            var showFieldOfViewVisibilityMenuItem = new ShowCameraFieldOfViewContextMenuAction { Header = fieldOfViewVisibilityHeader, Camera = plansCamera };
            cameraCc.ContextMenu.Items.Add(showFieldOfViewVisibilityMenuItem);
            showFieldOfViewVisibilityMenuItem.Click += ShowCameraFieldOfViewMenuItemClick;
            var cmDeleteCamera = new MenuAction { Header = Strings.Configurator.PlansImageEditor.DeleteCamera};
            cmDeleteCamera.Click += (o, args) =>
            {
                DeleteElement(cameraCc);
            };
        }

        #region взаимодействие с элементами плана

        /// <summary>
        /// Удаление выделенного в настоящий момент элемента
        /// </summary>
        internal void DeleteElement(object element = null)
        {
            if (_currentUnderlinedObject == null)
            {
                return;
            }
            var coordLinkControl = _currentUnderlinedObject as CoordLinkControl;
            if (coordLinkControl != null)
            {
                var linkId = coordLinkControl.LinkId;
                var planTargetIndex
                    = PlansCommonProcessor.GetPlansIndexById(
                        _commonConfig.Plans[CurrentPlanNum].FindCoordLinkById(linkId).target_plan,
                            _commonConfig.Plans);
                _commonConfig.Plans[planTargetIndex].DeleteSecondCoordLink(linkId);
                _commonConfig.Plans[CurrentPlanNum].DeleteCoordLink(linkId);
            }
            var cameraCc = _currentUnderlinedObject as CameraContentControl;
            if (cameraCc != null && DrawingCanvas.Children.Contains(cameraCc))
            {
                RemoveCamera(cameraCc.ChannelId);
            }
            var inputOutputControl = _currentUnderlinedObject as InputOutputControl;
            if (inputOutputControl != null)
            {
                _commonConfig.Plans[CurrentPlanNum].Sensors.Remove(
                    inputOutputControl.PlansUserControl as PlansCameraSensor);
                _commonConfig.Plans[CurrentPlanNum].Relays.Remove(
                    inputOutputControl.PlansUserControl as PlansCameraRelay);
            }
            var uiElement = _currentUnderlinedObject as UIElement;
            if (uiElement != null)
            {
                DrawingCanvas.Children.Remove(uiElement);
                OnElementDeleted(uiElement);
                _currentUnderlinedObject = null;
            }
        }


        /// <summary>The older plans editor (Plans/PlansEditor) hands on its key presses: Delete removes the underlined element.</summary>
        internal void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
                DeleteElement();
        }

        /// <summary>
        /// Removes the record, the editable quadrangle with its dictionary entry, and every live
        /// picture for the channel. The pictures are copied into an array first, because removing
        /// from a UIElementCollection while enumerating it would throw.
        /// </summary>
        public void RemoveCamera(Guid channelId)
        {
            _commonConfig.Plans[CurrentPlanNum].DeleteCamera(channelId);
            CameraFovToEditableQuadConnector cameraFovEditor;
            if (_fovToeditableQuadDict.TryGetValue(channelId, out cameraFovEditor))
            {
                CamerasFieldOfViewContainer.Children.Remove(cameraFovEditor.EditableQuadrangle);
                _fovToeditableQuadDict.Remove(channelId);
            }
            var cameraFovViews = CamerasFieldOfViewContainer.Children.OfType<FieldOfViewImage>()
                            .Where(i => i.ChannelId == channelId).ToArray();
            foreach (var fovView in cameraFovViews)
            {
                CamerasFieldOfViewContainer.Children.Remove(fovView);
            }
        }

        /// <summary>
        /// Raised after a control leaves the canvas. The argument is an EventArg&lt;UIElement&gt;
        /// carrying that control.
        /// </summary>
        public event EventHandler ElementDeleted;

        /// <summary>
        /// Method to fire the Event when an element was deleted
        /// </summary>
        /// <param name="element">The element which is gonna be deleted</param>
        protected virtual void OnElementDeleted(UIElement element)
        {
            EventHandler handler = ElementDeleted;
            if (handler != null)
                handler(this, new EventArg<UIElement>(element));
        }

        /// <summary>
        /// Выделяет объект в превью и запоминает его значение
        /// </summary> 
        internal void UnderlineElement(object sender)
        {
            var contentControl = sender as ContentControl;
            if (contentControl != null)
            {
                Selector.SetIsSelected(contentControl, true);
                var cameraCc = contentControl as CameraContentControl;
                if (cameraCc != null)
                {
                    _selectedCamera = cameraCc.PlanElementId;
                    _camerasInPlanSelector.UnderlineCameraInTheTree(cameraCc.ChannelId);
                }
                var coordLink = contentControl as CoordLinkControl;
                if (coordLink != null)
                {
                    var myRectangle = (Rectangle) contentControl.Content;
                    myRectangle.StrokeThickness = 3;
                    myRectangle.Stroke = System.Windows.Media.Brushes.Chocolate;
                    myRectangle.RadiusY = myRectangle.RadiusX = 10;
                    _selectedCoordLink = coordLink.LinkId;
                }
            }
            else
            {
                (sender as Rectangle).StrokeThickness = 3;
                (sender as Rectangle).Stroke = System.Windows.Media.Brushes.Chocolate;
                (sender as Rectangle).RadiusY = (sender as Rectangle).RadiusX = 10;
                if ((sender as Rectangle).Name.Contains("coord"))
                {
                    _selectedCoordLink = int.Parse(((Rectangle) sender).Tag.ToString());
                }
            }
            _currentUnderlinedObject = sender;
        }

        /// <summary>
        /// Сняотие визуального выделения со всех элементов
        /// </summary>
        private void ClearUnderlying()
        {
            if (_currentUnderlinedObject is ContentControl)
            {
                var shape = ((ContentControl)_currentUnderlinedObject).Content as Rectangle;
                if (shape != null)
                {
                    shape.RadiusX = shape.RadiusY = 0;
                    shape.StrokeThickness = 0;
                }

                Selector.SetIsSelected(_currentUnderlinedObject as ContentControl, false);
            }
        }

        /// <summary>
        /// Runs only while the second end is being placed. It removes the marker and the last link
        /// record of plan _lastPlan, where the first end was added last, then clears both link
        /// flags.
        /// </summary>
        public void CancelSecondCoordLink()
        {
            if ((_lastCoordLink != null) && (_secondCoordLinkFlag))
            {
                if (_secondCoordLinkFlag)
                {
                    DrawingCanvas.Children.Remove(_lastCoordLink);
                    _commonConfig.Plans[_lastPlan].coord_links.RemoveAt(_commonConfig.Plans[_lastPlan].CoordLinksCount - 1);
                }
                _secondCoordLinkFlag = false;
                _stillSecondCoordLink = false;
                _lastCoordLink = null;
            }
        }

        #endregion

        #region обработчики мыши

        /// <summary>
        /// Selects the element before its context menu opens, so menu handlers that read
        /// _currentUnderlinedObject act on it.
        /// </summary>
        private void PlanElement_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClearUnderlying();
            UnderlineElement(sender);
        }

        /// <summary>
        /// Link controls use this handler. The flag tells the canvas press handler, which fires
        /// next, to keep this selection.
        /// </summary>
        private void ExampleRectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClearUnderlying();
            UnderlineElement(sender);
            _rectangleLeftButtonEvent = true;
        }

        #endregion

        #region окно установки расстояния до второго плана

        /// <summary>
        /// Обработчик после нажатия на канвасе (добавится адекватный второй индекс)
        /// </summary>
        private void Second_CoordLink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_lastCoordLink != null)
            {
                DrawingCanvas.Children.Remove(_lastCoordLink);
            }
            var abscissaPoint = e.GetPosition(DrawingCanvas).X;
            var ordinataPoint = e.GetPosition(DrawingCanvas).Y;
            var flagControl = DrawCoordLink(abscissaPoint, ordinataPoint, 0);
            _selectedCoordLink = flagControl.LinkId;
            var curPlan = _commonConfig.Plans[_lastPlan];
            var thCurPlan = _commonConfig.Plans[CurrentPlanNum];
            thCurPlan.SetPlanForCoordLink(_selectedCoordLink, curPlan.Id, _selectedFirstCoordLink, 0);
            curPlan.SetPlanForCoordLink(_selectedFirstCoordLink, thCurPlan.Id, _selectedCoordLink, 0);
            BuildDistanceWindow();
            _secondCoordLinkFlag = false;
            CurrentPlanNum = _lastPlan;
            //устанавливаем прошлый план текущим с обновлением экрана
            _plansEditor.LoadPlan(_lastPlan, false, false);
        }


        private void Second_CoordLink_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            CancelSecondCoordLink();
        }

        /// <summary>
        /// Построение окна запроса растояния до плана
        /// </summary>
        private void BuildDistanceWindow()
        {
            //Строим окно для запроса расстояния
            var subscriber = new McStyledWindow
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                Title = Strings.Configurator.PlansImageEditor.Distance,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = AncestorHelper.FindAncestor<Window>(this)
            };
            WindowStyleDependencyObject.SetIsSmallTitle(subscriber, true);
            WindowStyleDependencyObject.SetMinimizeEnabled(subscriber, false);
            var distanceRequestcontrol = new DistanceRequestControl
                {
                    ButtonCommand = new RelayCommand(a => subscriber.Close())
                };
            subscriber.Content = distanceRequestcontrol;

            subscriber.Closed += (sender, args) => { SetNewDistanceFromString(distanceRequestcontrol.DistanceString); };
            subscriber.ShowDialog();
        }

        /// <summary>
        /// Maps both '.' and ',' to the culture's decimal separator, so "2.5" and "2,5" both give
        /// 2.5. Text that is empty or starts with the separator is replaced by "0" plus the
        /// separator. Both values are converted before the first call runs, so text that cannot be
        /// parsed throws FormatException before either end changes, and the exception is swallowed.
        /// </summary>
        private void SetNewDistanceFromString(string distanceText)
        {
            try
            {
                var currentSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
                distanceText = distanceText.Replace('.', currentSeparator);
                distanceText = distanceText.Replace(',', currentSeparator);
                if ((distanceText.Length == 0) || (distanceText[0].Equals(currentSeparator)))
                {
                    distanceText = $"0{currentSeparator}";
                }
                _commonConfig.Plans[CurrentPlanNum].SetPlanForCoordLink(_selectedCoordLink, _commonConfig.Plans[_lastPlan].Id,
                    _selectedFirstCoordLink, Convert.ToDouble(distanceText));
                _commonConfig.Plans[_lastPlan].SetPlanForCoordLink(_selectedFirstCoordLink, _commonConfig.Plans[CurrentPlanNum].Id,
                    _selectedCoordLink, Convert.ToDouble(distanceText));
            }
            catch (TypeAccessException)
            {
            }
            catch (FormatException)
            {
            }
        }

        #endregion

        #region рисование на канвасе

        /// <summary>
        /// Общий метод построения реле на плане
        /// </summary>
        private ContentControl CreateDrawElementForSensorOrRelay(PlansUserControl element, UIElement path,
            string name, double defaultWidth, double defaultHeight)
        {
            if (element.width < 1)
            {
                element.width = defaultWidth;
            }
            if (element.height < 1)
            {
                element.height = defaultHeight;
            }
            var rotateTransform = new RotateTransform { Angle = Math.Round(element.angle, 0) };

            var label = new Label
            {
                Content = name,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontWeight = FontWeights.Bold
            };

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            var labelRowDefinition = new RowDefinition {Height = GridLength.Auto};
            grid.RowDefinitions.Add(labelRowDefinition);

            var innerRectangle = new Rectangle
            {
                Fill = StyleDictionary.GrayBrush,
                Opacity = 0.3,
                IsHitTestVisible = false,
                RadiusX = 5,
                RadiusY = 5
            };

            var viewBox = new Viewbox {Child = path, IsHitTestVisible = false};
            
            grid.Children.Add(viewBox);
            grid.Children.Add(innerRectangle);
            grid.Children.Add(label);
            
            Grid.SetRow(innerRectangle, 1);
            Grid.SetRow(label, 1);

            var planElement = new InputOutputControl
            {
                Style = (Style) this.Resources["DesignerItemStyle"],
                RenderTransform = rotateTransform,
                Width = element.width,
                Height = element.height,
                PlansUserControl = element,
                Content = grid,
                Tag = element
            };
            planElement.PreviewMouseLeftButtonDown += myActiveContentControl_MouseLeftButtonDown;
            _myActiveCc.PreviewMouseLeftButtonUp += myCC_PreviewMouseLeftButtonUp;
            planElement.MouseRightButtonDown += PlanElement_MouseRightButtonDown;
            planElement.MouseLeave += planElement_MouseLeave;
            // Losing focus and the mouse leaving both write the tile's geometry back into its
            // record.
            planElement.LostFocus += PlanElementSetNewParameters;
            planElement.MouseLeave += PlanElementSetNewParameters;

            DrawingCanvas.Children.Add(planElement);
            Selector.SetIsSelected(planElement, false);
            // Records store the element's center, so a tile 100 wide at abscissa 300 gets left =
            // 250. Setting the maximum Z-index keeps it above the field-of-view layers.
            Canvas.SetLeft(planElement, element.abscissa - planElement.Width/2); //смещаем влево на половину ширины
            Canvas.SetTop(planElement, element.ordinata - planElement.Height/2); //смещаем вверх на половину высоты
            Panel.SetZIndex(planElement, int.MaxValue);
            return planElement;
        }

        /// <summary>
        /// Acts only when the highlighted element is a sensor or relay on the same channel as the
        /// sender. It stores the width and height, the center cut to whole units, and the
        /// highlighted control's rotation, then saves. Left 250 with width 100 gives abscissa 300.
        /// </summary>
        private void PlanElementSetNewParameters(object sender, RoutedEventArgs routedEventArgs)
        {
            if (!(_currentUnderlinedObject is InputOutputControl))
            {
                return; //плохой метод меня срабатывает при изменении окна
            }
            var tempPlanElement = (InputOutputControl) sender;
            var tempCurrentUnderlinedObject = (InputOutputControl) _currentUnderlinedObject;
            var tempPlanUserControl = tempPlanElement.PlansUserControl;
            var tempCurrentUserControl = tempCurrentUnderlinedObject.PlansUserControl;

            if (tempPlanUserControl.ChannelId != tempCurrentUserControl.ChannelId)
            {
                return;
            }
            var left = Canvas.GetLeft(tempPlanElement);
            var top = Canvas.GetTop(tempPlanElement);
            double angle = ((RotateTransform) tempCurrentUnderlinedObject.RenderTransform).Angle;
            tempPlanUserControl.width = tempPlanElement.Width;
            tempPlanUserControl.height = tempPlanElement.Height;
            tempPlanUserControl.abscissa = (int)(left + tempPlanUserControl.width / 2);
            tempPlanUserControl.ordinata = (int)(top + tempPlanUserControl.height / 2);
            tempPlanUserControl.angle = angle;
            PlansConfigProcessor.SavePlan(_commonConfig.Plans[CurrentPlanNum], CurrentPlanImage,
                Convert.ToDouble(PlanHeight), Convert.ToDouble(PlanWidth), _commonConfig.Plans[CurrentPlanNum].Name);
        }

        /// <summary>
        /// Метод создания датчика на плане в его выделенной позиции
        /// </summary>
        internal PlansCameraSensor CreateSensor(string name, Guid channelId, int inputNumber)
        {
            return _commonConfig.Plans[CurrentPlanNum].CreateSensor(DrawingCanvas.ActualWidth/2,
                DrawingCanvas.ActualHeight/2, _commonConfig.Plans[CurrentPlanNum].Id, channelId, name,
                inputNumber);
        }

        /// <summary>
        /// Метод создания реле на плане в его выделенной позиции
        /// </summary>
        internal PlansCameraRelay CreateRelay(string name, Guid channelId, int inputNumber)
        {
            return _commonConfig.Plans[CurrentPlanNum].CreateRelay(DrawingCanvas.ActualWidth/2,
                DrawingCanvas.ActualHeight/2, _commonConfig.Plans[CurrentPlanNum].Id, channelId, name,
                inputNumber);
        }

        /// <summary>
        /// рисуем датчик на плане
        /// </summary>
        public void DrawSensor(PlansCameraSensor sensor)
        {
            //рисуем датчик
            var image = new Path
            {
                Data = _sensorBrush.Data,
                Fill = _sensorBrush.Fill,
                Stretch = Stretch.Uniform
            };
            var planElement = CreateDrawElementForSensorOrRelay(sensor, image, sensor.Name, 100, 50);
            planElement.Name = "sensor";
            var state = false;
            //обработка дабл клика
            planElement.MouseDoubleClick += (s, a) =>
            {
                if (a.ChangedButton == MouseButton.Left)
                {
                    var name = sensor.Name;
                    var channelId = sensor.ChannelId;
                    var inputNumber = sensor.InputNumber;
                    var isOk = SensorOrRelayToCameraBinderHelper.ShowAdjustingDialog(this, _chConf, ElementTypeToAdjust.Sensor, ref name, ref channelId, ref inputNumber);
                    if (isOk == true)
                    {
                        sensor.Name = name;
                        sensor.ChannelId = channelId;
                        sensor.InputNumber = inputNumber;
                        ((Label) ((Grid) planElement.Content).Children[2]).Content = name;
                    }
                }
                else if (a.ChangedButton == MouseButton.Right)
                {
                    state = !state;
                    var imageState = new Path
                    {
                        Data = _sensorBrush.Data,
                        Fill = state ? StyleDictionary.BlueBrushForMouseOver : StyleDictionary.DarkGrayBrush,
                        Stretch = Stretch.Uniform
                    };
                    ((Viewbox) ((Grid) planElement.Content).Children[0]).Child = imageState;
                }
            };

        }

        /// <summary>
        /// рисуем реле на плане
        /// </summary>
        public void DrawRelay(PlansCameraRelay relay)
        {
            var image = new Path
            {
                Data = _relayBrush.Data,
                Fill = _relayBrush.Fill,
                Stretch = Stretch.Uniform
            };
            // рисуем
            ContentControl planElement = CreateDrawElementForSensorOrRelay(relay, image, relay.Name, 100, 50);
            planElement.Name = "relay";
            var state = false;
            // дабл клик
            planElement.MouseDoubleClick += (s, a) =>
            {
                if (a.ChangedButton == MouseButton.Left)
                {
                    var name = relay.Name;
                    var channelId = relay.ChannelId;
                    var outputNumber = relay.OutputNumber;
                    var isOk = SensorOrRelayToCameraBinderHelper.ShowAdjustingDialog(this, _chConf, ElementTypeToAdjust.Relay, ref name, ref channelId, ref outputNumber);
                    if (isOk == true)
                    {
                        relay.Name = name;
                        relay.ChannelId = channelId;
                        relay.OutputNumber = outputNumber;
                        ((Label) ((Grid) planElement.Content).Children[2]).Content = name;

                    }
                }
                else if (a.ChangedButton == MouseButton.Right)
                {
                    state = !state;
                    var imageState = new Path
                    {
                        Data = state ? _activeRelay : _relayBrush.Data,
                        Fill =  state ? StyleDictionary.BlueBrushForMouseOver : StyleDictionary.DarkGrayBrush,
                        Stretch = Stretch.Uniform
                    };
                    ((Viewbox) ((Grid) planElement.Content).Children[0]).Child = imageState;
                }
            };
        }

        /// <summary>
        /// Отрисовывает камеру на плане
        /// </summary>
        public void DrawCamera(double abs, double ord, Guid channelId, int planElementId, bool replaceOldCamera = false
        , bool dontDrawFieldOfView = false)
        {
            var channel = _commonConfig.ChannelsConfig.GetChannel(channelId);
            var plan = _commonConfig.Plans[CurrentPlanNum];
            if (channel != null)
            {
                var isNewCamera = false;
                if (!LoadMode)
                {
                    plan.AddCamera(abs, ord, plan.Id, channelId, null);
                    planElementId = plan.cameras.Last().id;
                    isNewCamera = true;
                }
                var curCamera = plan.GetCameraById(planElementId);
                if (!dontDrawFieldOfView)
                {
                    AddCameraFieldOfView(curCamera, isNewCamera);
                }
                var rotateTransform = new RotateTransform { Angle = Math.Round(curCamera.angle, 0) };
                rotateTransform.Changed += CameraAngleChanged;
                var cameraCc = new CameraContentControl(channel.IsPTZ)
                {
                    Style = (Style) this.Resources["DesignerItemStyle"],
                    ChannelId = channelId,
                    PlanElementId = planElementId,
                    ToolTip = channel.Name,
                    RenderTransform = rotateTransform,
                    Width = 35,
                    Height = 35
                };
                DrawingCanvas.Children.Add(cameraCc);
                cameraCc.PreviewMouseLeftButtonDown += myActiveContentControl_MouseLeftButtonDown;
                cameraCc.MouseRightButtonDown += PlanElement_MouseRightButtonDown;
                cameraCc.MouseDoubleClick += camCC_MouseDoubleClick;
                cameraCc.MouseLeave += planElement_MouseLeave;
                cameraCc.LostFocus += camCC_SetNewParameters;
                cameraCc.MouseLeave += camCC_SetNewParameters;
                Selector.SetIsSelected(cameraCc, false);
                Camera_SetContextMenu(cameraCc, curCamera);
                Canvas.SetLeft(cameraCc, abs - cameraCc.Width/2); //смещаем влево на половину ширины
                Canvas.SetTop(cameraCc, ord - cameraCc.Height/2);//смещаем вверх на половину высоты
                Panel.SetZIndex(cameraCc, int.MaxValue);
            }
            else
            {
                if (LoadMode)
                {
                    plan.DeleteCamera(planElementId);//удаляем нерабочую камеру из плана
                }
            }
        }

        /// <summary>
        /// The sender is the RotateTransform, so the new angle is read from the highlighted camera
        /// control and stored in its record.
        /// </summary>
        private void CameraAngleChanged(object sender, EventArgs eventArgs)
        {
            var tempCurrentUnderlinedObject = (CameraContentControl)_currentUnderlinedObject;
            var rotateTransform = (RotateTransform)tempCurrentUnderlinedObject.RenderTransform;
            var elemId = tempCurrentUnderlinedObject.PlanElementId;
            _commonConfig.Plans[CurrentPlanNum].GetCameraById(elemId).angle = rotateTransform.Angle;
        }

        /// <summary>
        /// Builds the editable quadrangle from the record plus a live picture at 40% opacity, both
        /// with the record's visibility. Editing is switched off on existing quadrangles before the
        /// new one joins the container, so only a new camera's quadrangle stays editable. A new
        /// camera also starts its live picture.
        /// </summary>
        private void AddCameraFieldOfView(PlansCamera camera, bool isNewFieldOfView)
        {
            var fovControl = FieldOfViewUtils.CreateEdittableQuadrangle(camera);
            fovControl.IsEditingEnabled = isNewFieldOfView;
            var isVisible = camera.CameraFieldOfView.IsVisible;
            var visibilityState = isVisible ? Visibility.Visible : Visibility.Collapsed;
            fovControl.Visibility = visibilityState;
            ClearAllCamerasFieldOfViewsEditing();
            if (isNewFieldOfView)
            {
                _fieldOfViewDisplayLogic.ImagesController = _planImagesController;
                var cameraChannel = _commonConfig.ChannelsConfig.SecChannels.First(channel => channel.Id == camera.channel_id);
                _fieldOfViewDisplayLogic.StartRealTime(_currentPlan.Id, cameraChannel);
            }

            var cameraFovEditor = new CameraFovToEditableQuadConnector(camera, fovControl);
            _fovToeditableQuadDict[camera.channel_id] = cameraFovEditor;
            CamerasFieldOfViewContainer.Children.Add(fovControl);
            CamerasFieldOfViewContainer.Children.Add(new FieldOfViewImage
                                                     {
                                                         ChannelId = camera.channel_id,
                                                         ProviderId = RtFieldOfViewPictureProvider.PictureProviderId,
                                                         Opacity = 0.4,
                                                         Visibility = visibilityState
                                                     });
        }

        /// <summary>
        /// Tolerates a null display logic, which is the case before Initialize has run.
        /// </summary>
        private void ClearAllCamerasFieldOfViewsEditing()
        {
            if (_fieldOfViewDisplayLogic != null)
            {
                _fieldOfViewDisplayLogic.StopAllProviders();
            }
            foreach (var fovControl in CamerasFieldOfViewContainer.Children.OfType<EditableQuadrangle>())
            {
                fovControl.IsEditingEnabled = false;
            }
        }

        // камера установила свои значения по событиям лосфокус или мауслив
        private void camCC_SetNewParameters(object sender, RoutedEventArgs e)
        {
            if (!(_currentUnderlinedObject is CameraContentControl))
            {
                return; //плохой метод меня срабатывает при изменении окна
            }
            var tempPlanElement = (CameraContentControl)sender;
            var tempCurrentUnderlinedObject = (CameraContentControl)_currentUnderlinedObject;
            if ((tempCurrentUnderlinedObject == null) ||
                (tempPlanElement == null) ||
                (tempPlanElement.ChannelId != tempCurrentUnderlinedObject.ChannelId))
            {
                return;
            }
            var elemId = tempCurrentUnderlinedObject.PlanElementId;

            var tempPlanCameraSettings = _commonConfig.Plans[CurrentPlanNum];
            var angle = ((RotateTransform)tempCurrentUnderlinedObject.RenderTransform).Angle;
            var left = Canvas.GetLeft(tempPlanElement);
            var top = Canvas.GetTop(tempPlanElement);

            tempPlanCameraSettings.CameraSetNewCoords(left + tempCurrentUnderlinedObject.Width/2,
                top + tempCurrentUnderlinedObject.Height/2, elemId);

            _commonConfig.Plans[CurrentPlanNum].GetCameraById(elemId).angle = angle;

            PlansConfigProcessor.SavePlan(_commonConfig.Plans[CurrentPlanNum], CurrentPlanImage,
                Convert.ToDouble(PlanHeight), Convert.ToDouble(PlanWidth), _commonConfig.Plans[CurrentPlanNum].Name);
        }

        /// <summary>
        /// Keeps an element that was dragged off the edge at least partly on the canvas.
        /// Horizontally it may hang out by half its width; at the top by a quarter of its height;
        /// at the bottom by half. A 35 px camera on an 800 px canvas stays within left −17.5 to
        /// 782.5. Focusing it lets a later LostFocus save its state.
        /// </summary>
        private void planElement_MouseLeave(object sender, MouseEventArgs e)
        {
            var planEl = (ContentControl)sender;
            double left = Canvas.GetLeft(planEl);
            double top = Canvas.GetTop(planEl);
            if (left < -(planEl.ActualWidth/2))
                Canvas.SetLeft(planEl, -(planEl.ActualWidth/2));
            if (left > DrawingCanvas.ActualWidth - (planEl.ActualWidth/2))
                Canvas.SetLeft(planEl, DrawingCanvas.ActualWidth - (planEl.ActualWidth/2));
            if (top < -(planEl.ActualHeight/4))
                Canvas.SetTop(planEl, -(planEl.ActualHeight/4));
            if (top > DrawingCanvas.ActualHeight - (planEl.ActualHeight/2))
                Canvas.SetTop(planEl, DrawingCanvas.ActualHeight - (planEl.ActualHeight/2));
            System.Windows.Input.Keyboard.Focus(planEl);
        }

        // обработчик дабл клика на камере - вызывает расширенные методы камер (открывает окошко с видеопотоком)
        private void camCC_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var tempCurrentUnderlinedObject = (CameraContentControl)sender;
            ShowChannel(tempCurrentUnderlinedObject.ChannelId, Mouse.GetPosition(this));
        }

        /// <summary>
        /// StaysOpen = false closes the popup on a click outside it. It is sized 210x160 and then
        /// filled with a viewer for the channel.
        /// </summary>
        private void ShowChannel(Guid channelId, Point positionPoint)
        {
            _popupChannel.ChannelId = channelId;
            _popupShow = true;
            _popupStartPoint = positionPoint;
            _popupChannel.HorizontalOffset = _popupStartPoint.X;
            _popupChannel.VerticalOffset = _popupStartPoint.Y;
            _popupChannel.StaysOpen = false;
            _popupChannel.Height = 160;
            _popupChannel.Width = 210;
            _popupChannel.IsOpen = true;
            _popupChannel.StaysOpen = false;
            Camera_Popup_Build(_popupChannel);
        }

        #region всплывающее окно камеры

        /// <summary>
        /// Строим всплывающее окно
        /// </summary>
        private void Camera_Popup_Build(object sender)
        {
            var senderCc = (ChannelPopup)sender;
            // The previous viewer and the streams of its channel end before the new one replaces it.
            (_borderInPopup.Child as RtViewer)?.Dispose();
            _plansRtSettings?.RealTimeCameraChannel?.Dispose();
            _borderInPopup.Child = GetViewer(senderCc.ChannelId);
        }

        /// <summary>
        /// A lookup that throws shows a message and keeps a blank channel. Streams start only if
        /// the channel has a device type and its main stream, or its alternative stream when that
        /// is in use, has a format selected. Otherwise the viewer shows nothing. Any exception
        /// while starting returns null, and the popup stays empty.
        /// </summary>
        private RtViewer GetViewer(Guid id)
        {
            var channel = new Gardalor.Config.SecChannel();
            var realTimeChannel = new RealTimeCameraChannel(true, true);
            try
            {
                channel = _commonConfig.ChannelsConfig.GetChannel(id);
            }
            catch (Exception)
            {
                McMessageBox.Show(this, Strings.Configurator.PlansImageEditor.MsgChannelNotFound,
                    Strings.Configurator.PlansImageEditor.MsgAttention, McMessageBoxButton.OK, MessageBoxType.Warning);
            }
            var liveVideoSettings = new RtViewer();
            liveVideoSettings.Width = double.NaN;
            liveVideoSettings.Height = double.NaN;
            _plansRtSettings = new ConfiguratorPlansRtViewerInitParams(channel.MainStreamRotationMode);
            liveVideoSettings.Initialize(_plansRtSettings);
            //если канал настроен, подключаем. Если нет, то не показываем ничего
            try
            {
                if ((channel != null) && (channel.DevTypeId != Guid.Empty))
                {
                    if ((channel.MainStreamSettings.StreamFormat != VideoStreamFormats.NotSelected) ||
                        (channel.UseAlternativeStream &&
                         (channel.AlternativeStreamSettings.StreamFormat != VideoStreamFormats.NotSelected)))
                    {
                        realTimeChannel.CameraService = CameraServiceFactory.GetInstance().ConstructCameraService(channel);
                        realTimeChannel.ChDef = channel;
                        if (channel.MainStreamSettings.StreamFormat != VideoStreamFormats.NotSelected)
                        {
                            realTimeChannel.StartReceivingFrames(ChannelStreamTypes.Main);
                        }
                        if (channel.UseAlternativeStream &&
                            (channel.AlternativeStreamSettings.StreamFormat != VideoStreamFormats.NotSelected))
                        {
                            realTimeChannel.StartReceivingFrames(ChannelStreamTypes.Alt);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            _plansRtSettings.SetRtChannel(realTimeChannel);
            liveVideoSettings.GoToChannel(realTimeChannel.ChannelId);
            return liveVideoSettings;
        }

        /// <summary>
        /// The viewer is disposed but remains the border's child. Camera_Popup_Build replaces it
        /// the next time.
        /// </summary>
        private void PopupChannel_Close()
        {
            _popupChannel.StaysOpen = false;
            _popupChannel.IsOpen = false;

            if (_borderInPopup.Child is RtViewer)
            {
                ((RtViewer)_borderInPopup.Child).Dispose();
            }
        }

        /// <summary>
        /// Moves the popup by the cursor's travel since the press. An offset of 100 when the press
        /// was at x = 300 and the cursor now at 340 gives 140.
        /// </summary>
        private void popupChannel_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
            {
                _popupChannel.HorizontalOffset = _popupInitHorOffset + e.GetPosition(this).X - _popupStartPoint.X;
                _popupChannel.VerticalOffset = _popupInitVerOffset + e.GetPosition(this).Y - _popupStartPoint.Y;
            }
        }

        private void popupChannel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _popupStartPoint = e.GetPosition(this);
            _popupInitHorOffset = _popupChannel.HorizontalOffset;
            _popupInitVerOffset = _popupChannel.VerticalOffset;
        }

        #endregion

        /// <summary>
        /// Outside LoadMode, a new record is added at the point with no target and distance 0, and
        /// the control takes the id the plan assigns. In LoadMode the control keeps the stored id.
        /// A context menu is attached when any plans exist. The left-press handler sets
        /// _rectangleLeftButtonEvent.
        /// </summary>
        internal CoordLinkControl DrawCoordLink(double abs, double ord, int linkId)
        {
            var control = new CoordLinkControl
            {
                LinkId = linkId,
                Width = 20,
                Height = 22
            };
            var brush = new ImageBrush
            {
                ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/TabPlans/Images/target_plan_3.png"))
            };
            var coordControl = new Rectangle {Width = 20, Height = 22, Fill = brush};
            control.Content = coordControl;
            if (!LoadMode)
            {
                _currentPlan.AddCoordLink(abs, ord, default(Guid), linkId, 0);
                var newCoordLinkId = _currentPlan.coord_links.Last().id;
                control.LinkId = newCoordLinkId;
            }
            else
            {
                var targetPlanId = _currentPlan.FindCoordLinkById(linkId).target_plan;
                var linkPlanIndex = PlansCommonProcessor.GetPlansIndexById(targetPlanId, _commonConfig.Plans);
            }
            if (_commonConfig.Plans.Count > 0)
            {
                CoordLink_SetContextMenu(control);
            }
            control.MouseRightButtonDown += PlanElement_MouseRightButtonDown;
            control.MouseLeftButtonDown += ExampleRectangle_MouseLeftButtonDown;
            DrawingCanvas.Children.Add(control);
            Canvas.SetLeft(control, abs - coordControl.Width/2);
            Canvas.SetTop(control, ord - coordControl.Height/2);
            Panel.SetZIndex(control, int.MaxValue);
            return control;
        }

        /// <summary>
        /// After confirmation, the host clears the plan's records, and then the canvas, the fields
        /// of view, a pending second link and the popup are cleared too.
        /// </summary>
        private void ClearPlan(object sender, RoutedEventArgs e)
        {
            var mesRes = McMessageBox.Show(this, Strings.Configurator.PlansImageEditor.ClearPlanQuestion,
                Strings.Configurator.PlansImageEditor.MsgAttention, McMessageBoxButton.OKCancel, MessageBoxType.Question);

            if (mesRes != MessageBoxResult.OK)
            {
                return;
            }
            var planId = _commonConfig.Plans[CurrentPlanNum].Id;
            _plansEditor.ClearPlan_New(planId);
            DrawingCanvas.Children.Clear();
            ClearAllCamerasFieldOfViews();
            CancelSecondCoordLink();
            PopupChannel_Close();
        }

        /// <summary>
        /// The selection is replaced by a plain object that matches none of the type checks, so a
        /// following DeleteElement does nothing.
        /// </summary>
        private void ClearObj()
        {
            //удаляем последний захваченный предмет
            DrawingCanvas.Children.Remove(_myActiveCc);
            _myActiveCc.PreviewMouseLeftButtonDown -= myActiveContentControl_MouseLeftButtonDown;
            _myActiveCc.PreviewMouseLeftButtonUp -= myCC_PreviewMouseLeftButtonUp;
            _myActiveCc = new ContentControl();
            _currentUnderlinedObject = new object();
        }

        /// <summary>
        /// Returns to a blank 640x480 logical plan on a white canvas fitted to the border. The
        /// field-of-view layer is not touched.
        /// </summary>
        public void ResetCanvas()
        {
            DrawingCanvas.Children.Clear();
            PlanWidth = DefaultImageWidth;
            PlanHeight = DefaultImageHeight;
            DrawingCanvas.Background = System.Windows.Media.Brushes.White;
            DrawingCanvas.Width = DefaultCanvasWidth;
            DrawingCanvas.Height = DefaultCanvasHeight;
        }

        /// <summary>
        /// A still-pending request opens the popup the same way ShowChannel does; otherwise the
        /// tick only stops the timer.
        /// </summary>
        private void PopupTimer_Tick(object sender, EventArgs e)
        {
            if (_popupShow)
            {
                _popupShow = false;
                _popupTimer.Stop();
                _popupChannel.StaysOpen = false;
                _popupChannel.Height = 160;
                _popupChannel.Width = 210;
                _popupChannel.IsOpen = true;
                _popupChannel.StaysOpen = false;
                Camera_Popup_Build(_popupChannel);
            }
            else
            {
                _popupTimer.Stop();
            }
        }

        public void Close()
        {
            ClearObj();
        }

        /// <summary>
        /// Приведение объектов к исходному состоянию, к каждому делается перерасчет TopLeft и прочих параметров
        /// </summary>
        internal void CanvasInitialState()
        {
            ClearObj();
            ReplaceCanvasObjects(DefaultCanvasWidth / DrawingCanvas.ActualWidth, DefaultCanvasHeight / DrawingCanvas.ActualHeight);
            DrawingCanvas.Height = DefaultCanvasHeight;
            DrawingCanvas.Width = DefaultCanvasWidth;
            try
            {
                DrawingCanvas.UpdateLayout();
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ex, "error while update layout in plans set canvas initial state");
            }
        }

        /// <summary>
        /// Quadrangle corners are replaced with new ObservablePoint objects instead of being
        /// changed in place.
        /// </summary>
        private void ReplaceCanvasObjects(double scaleX, double scaleY)
        {
            for (var i = 0; i < DrawingCanvas.Children.Count; i++)
            {
                Canvas.SetLeft(DrawingCanvas.Children[i], Canvas.GetLeft(DrawingCanvas.Children[i]) * scaleX);
                Canvas.SetTop(DrawingCanvas.Children[i], Canvas.GetTop(DrawingCanvas.Children[i]) * scaleY);
            }
            for (var i = 0; i < CamerasFieldOfViewContainer.Children.Count; i++)
            {
                var fovControl = CamerasFieldOfViewContainer.Children[i] as EditableQuadrangle;
                if (fovControl != null)
                {
                    var point1 = new Point(fovControl.TopLeftPoint.X * scaleX, fovControl.TopLeftPoint.Y * scaleY);
                    var point2 = new Point(fovControl.TopRightPoint.X * scaleX, fovControl.TopRightPoint.Y * scaleY);
                    var point3 = new Point(fovControl.BottomRightPoint.X * scaleX, fovControl.BottomRightPoint.Y * scaleY);
                    var point4 = new Point(fovControl.BottomLeftPoint.X * scaleX, fovControl.BottomLeftPoint.Y * scaleY);

                    fovControl.TopLeftPoint = new ObservablePoint(point1);
                    fovControl.TopRightPoint = new ObservablePoint(point2);
                    fovControl.BottomRightPoint = new ObservablePoint(point3);
                    fovControl.BottomLeftPoint = new ObservablePoint(point4);
                }
            }
        }

        /// <summary>
        /// Starts an imageless plan of the given size. The canvas gets a white background, fitted
        /// to the border by the new aspect ratio.
        /// </summary>
        public void CreateNew(int newWidth, int newHeight)
        {
            _currentPlan.Width = newWidth;
            _currentPlan.Height = newHeight;
            PlanWidth = newWidth;
            PlanHeight = newHeight;
            CurrentPlanImage = null;

            DrawingCanvas.Background = System.Windows.Media.Brushes.White;
            DrawingCanvas.Width = DefaultCanvasWidth;
            DrawingCanvas.Height = DefaultCanvasHeight;
            try
            {
                DrawingCanvas.UpdateLayout();
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ex, "error while update layout in creating plans DrawingCanvas");
            }
        }

        /// <summary>
        /// Reloading the same plan without undo or redo keeps the existing fields of view and skips
        /// drawing them again; any other load rebuilds them. The image comes from the cache, then
        /// from the local file (downloaded first if missing and the plan is not new), and otherwise
        /// from a blank default. The link flag survives while the second end is being placed.
        /// </summary>
        public void LoadPlan(Plan curPlan, IUserCredentials credentials, ref bool isNewPlan
            , bool reloadingSamePlan = false, bool undoOrRedo = false          
            )
        {
            _currentPlan = curPlan;
            ClearAllCamerasFieldOfViewsEditing();
            if (!reloadingSamePlan || undoOrRedo)
            {
                ClearAllCamerasFieldOfViews();
            }
            if (!_secondCoordLinkFlag)
            {
                _stillSecondCoordLink = false;
            }
            DrawingCanvas.Children.Clear();
            LoadMode = true;
            BitmapSource planImageSource;
            if (PlansConfigProcessor.BitmapSources.ContainsKey(curPlan.ImageId))
            {
                planImageSource = PlansConfigProcessor.BitmapSources[curPlan.ImageId];
                SetPlanImage(planImageSource);
            }
            else
            {
                var planImageFilePath = System.IO.Path.Combine(AppPaths.PlansImagesPathConfigurator, _commonConfig.Id.ToString(),
                    curPlan.ImageId.ToString());
                if (!isNewPlan && !File.Exists(planImageFilePath))
                {
                    LoadPlanImageFromServer(curPlan, credentials, planImageFilePath);
                }
                if (!isNewPlan && File.Exists(planImageFilePath))
                {
                    planImageSource = new BitmapImage(new Uri(planImageFilePath));
                    SetPlanImage(planImageSource);
                }
                else
                {
                    planImageSource = CreateDefaultPlanImage(DefaultImageWidth, DefaultImageHeight);
                    SetPlanImage(planImageSource);
                }
            }
            // Cameras are drawn from a copy of the list, because DrawCamera can delete records for
            // channels that no longer exist while the loop runs.
            foreach (var camera in curPlan.cameras.ToList())
            {
                DrawCamera(camera.abscissa, camera.ordinata, camera.channel_id, camera.id, false, 
                    reloadingSamePlan && !undoOrRedo);
            }
            
            // Live pictures go on top of their container, so they are drawn over the quadrangles.
            foreach (var fovImage in CamerasFieldOfViewContainer.Children.OfType<FieldOfViewImage>())
            {
                Panel.SetZIndex(fovImage, int.MaxValue);
            }
            

            // Links are drawn in LoadMode, so each keeps its stored id and no record is added.
            for (var i = 0; i < curPlan.CoordLinksCount; i++)
            {
                var coordLink = curPlan.coord_links[i];
                DrawCoordLink(coordLink.abscissa, coordLink.ordinata, coordLink.id);
            }
        }

        /// <summary>
        /// The canvas takes the image's pixel size, so a 1200x800 image gives a 1200x800 canvas.
        /// Layout errors are logged and do not stop the load.
        /// </summary>
        private void SetPlanImage(BitmapSource image)
        {
            PlanWidth = image.PixelWidth;
            PlanHeight = image.PixelHeight;
            CurrentPlanImage = image;
            DrawingCanvas.Background = new ImageBrush(image);
            DrawingCanvas.Width = PlanWidth;
            DrawingCanvas.Height = PlanHeight;
            try
            {
                DrawingCanvas.UpdateLayout();
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ex, "error while update layout plans DrawingCanvas");
            }
        }


        //добавление датчика
        private void AddSensor_Click(object sender, RoutedEventArgs e)
        {
            string name = null;
            var channelId = Guid.Empty;
            var inputNumber = 1;
            var isOk = SensorOrRelayToCameraBinderHelper.ShowAdjustingDialog(this, _chConf, ElementTypeToAdjust.Sensor, ref name, ref channelId, ref inputNumber);
            // если нажата кнопка ок
            if (isOk == true)
            {
                if (_commonConfig.Plans[CurrentPlanNum].Sensors.Any(x => x.ChannelId == channelId && x.InputNumber == inputNumber) &&
                    (McMessageBox.Show(this, Strings.Configurator.PlansEditor.SensorAlreadyAddedText, Strings.Configurator.PlansEditor.SensorAlreadyAddedCaption, McMessageBoxButton.YesNo, MessageBoxType.Information)
                    != MessageBoxResult.Yes))
                { return; }
                var curSensor = CreateSensor(name, channelId, inputNumber);
                DrawSensor(curSensor);
            }
        }
        
        /// <summary>
        /// Same as AddSensor_Click, for relays keyed by channel and output number, using the sensor
        /// message texts.
        /// </summary>
        private void AddRelay_Click(object sender, RoutedEventArgs e)
        {
            string name = null;
            var channelId = Guid.Empty;
            var outputNumber = 1;
            var isOk = SensorOrRelayToCameraBinderHelper.ShowAdjustingDialog(this, _chConf, ElementTypeToAdjust.Relay, ref name, ref channelId, ref outputNumber);
            // если нажата кнопка ок
            if (isOk == true)
            {
                if (_commonConfig.Plans[CurrentPlanNum].Relays.Any(x => x.ChannelId == channelId && x.OutputNumber == outputNumber) &&
                    (McMessageBox.Show(this, Strings.Configurator.PlansEditor.SensorAlreadyAddedText, Strings.Configurator.PlansEditor.SensorAlreadyAddedCaption, McMessageBoxButton.YesNo, MessageBoxType.Information)
                    != MessageBoxResult.Yes))
                {
                    return;
                }
                var curRelay = CreateRelay(name, channelId, outputNumber);
                DrawRelay(curRelay);
            }
        }

        /// <summary>
        /// Fetches the image bytes by ImageId inside a wait dialog. A ConfigProviderException is
        /// shown and gives no result. The bytes are written to the path that LoadPlan reads next
        /// and copied into PlansConfigProcessor.ImageArrays under the image id. Any other exception
        /// is logged, and LoadPlan then falls back to the blank image.
        /// </summary>
        private void LoadPlanImageFromServer(Plan curPlan, IUserCredentials credentials, string planImageFilePath)
        {
            try
            {
                string serverUrl = credentials.GetServerUrl();
                var waitDialog = new WaitDialog(this, Strings.Configurator.ConfiguratorMain.ConnectingToServer,
                    delegate
                    {
                        try
                        {
                            var configProvider = new ConfigProvider(serverUrl,
                                credentials.GetAuthInfo());
                            var imageId = curPlan.ImageId;
                            return configProvider.GetPlan(imageId);
                        }
                        catch (ConfigProviderException ex)
                        {
                            GUIcommon.ShowInfo(this, ex.Message);
                            return null;
                        }                        
                    });
                waitDialog.Run();
                if (waitDialog.Result != null)
                {
                    var planImageData = (byte[])waitDialog.Result;
                    if (planImageData != null)
                    {
                        FileUtils.WriteAllBytes(planImageFilePath, planImageData);

                        if (!PlansConfigProcessor.ImageArrays.ContainsKey(curPlan.ImageId))
                        {
                            var imageArr = new byte[] { };
                            PlansConfigProcessor.ImageArrays.Add(curPlan.ImageId, imageArr);
                        }
                        PlansConfigProcessor.ImageArrays[curPlan.ImageId] = new byte[planImageData.Length];
                        planImageData.CopyTo(PlansConfigProcessor.ImageArrays[curPlan.ImageId], 0);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ex, string.Empty);
            }
        }

        /// <summary>
        /// Удаляет ВСЕ FieldOfView со всех каналов
        /// </summary>
        private void ClearAllCamerasFieldOfViews()
        {
            _fieldOfViewDisplayLogic.StopAllProviders();
            CamerasFieldOfViewContainer.Children.Clear();
            _fovToeditableQuadDict.Clear(); 
        }

        /// <summary>
        /// Created hidden in the constructor and filled with the channel tree in Initialize. The
        /// XAML element of the same name gets it as content the first time it is shown.
        /// </summary>
        private CamerasInPlanSelector _camerasInPlanSelector;

        /// <summary>
        /// Toggles the selector and its host element together, so both are always shown or hidden
        /// at once.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if (_camerasInPlanSelector.Visibility == Visibility.Visible)
            {
                _camerasInPlanSelector.Visibility = Visibility.Hidden;
                CamerasInPlanSelector.Visibility = Visibility.Hidden;
            }
            else
            {
                CamerasInPlanSelector.Content = _camerasInPlanSelector;
                _camerasInPlanSelector.Visibility = Visibility.Visible;
                CamerasInPlanSelector.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds a 1-bit indexed image whose palette is all white, so the zeroed pixel bytes show
        /// white. At 640x480 that is 80 bytes per row and 38,400 bytes in all. The first call
        /// stores the result and returns it; later calls return a clone.
        /// </summary>
        private static BitmapSource CreateDefaultPlanImage(int width, int height)
        {
            if (_defaultPlanImageSource != null)
            {
                return _defaultPlanImageSource.CloneCurrentValue();
            }
            var bytesPerRow = width / 8;
            var allPixels = new byte[height * bytesPerRow];
            var palette = new BitmapPalette(new List<Color>{Colors.White, Colors.White, Colors.White});
            _defaultPlanImageSource = BitmapSource.Create(width, height, 96, 96, System.Windows.Media.PixelFormats.Indexed1, palette, allPixels, bytesPerRow);
            return _defaultPlanImageSource;
        }


        /// <summary>
        /// Raised by IsLinksAddingChecked, so bindings to the link-placement toggle follow its
        /// value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
