/*
 * Provides the building blocks of the plan editor: live-viewer settings for a camera channel, icon
 * and marker controls placed on a plan, a thumb that drags its data-context item across a Canvas,
 * and static helpers that copy, name, save and decode plans. PlansConfigProcessor keeps three
 * static dictionaries keyed by a plan's ImageId, which SavePlan fills together: the picture
 * itself, its JPEG bytes, and a Guid marking the image as waiting to be saved. AddPlan and Clone
 * work on Plan objects from CommonConfig. ArrayToImage turns stored bytes back into a BitmapImage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Gardalor;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using GUISDK.Themes;

namespace Configurator.TabPlans
{
    /// <summary>
    /// Live-viewer settings fixed for the plan editor: main stream only, no sound, no preview
    /// images, and real time always enabled. Only the rotation and the channel vary.
    /// </summary>
    class ConfiguratorPlansRtViewerInitParams : Gardalor.GUI.RtViewerInitParams
    {
        RotationModes _mainStreamRotationMode;
        RealTimeCameraChannel _rtChannel;

        public override PreferableStreamTypes PreferableStreamType => PreferableStreamTypes.Main;

        public override bool UseAlternativeStream => false;

        public override bool HasMainSoundStream => false;

        public override bool HasAlternativeSoundStream => false;

        public override bool IsRealTimeDisabled => false;

        public override RotationModes MainStreamRotationMode => _mainStreamRotationMode;

        public override bool IsPreviewImagesEnabled => false;

        public override RealTimeCameraChannel RealTimeCameraChannel => _rtChannel;

        /// <summary>
        /// Yields an empty name until SetRtChannel has supplied a channel.
        /// </summary>
        public override string ChannelName => _rtChannel == null ? "" : _rtChannel.Name;

        public ConfiguratorPlansRtViewerInitParams(RotationModes mainStreamRotationMode)
        {
            _mainStreamRotationMode = mainStreamRotationMode;
            // The rotation is stored before the injector is handed this instance.
            Gardalor.GUI.VideoViewerInitParamsDependencyInjector.Instance.InjectDependencies(this);
        }

        /// <summary>
        /// Attaches the channel after construction. Until this is called, RealTimeCameraChannel is
        /// null.
        /// </summary>
        public void SetRtChannel(RealTimeCameraChannel rtChannel)
        {
            _rtChannel = rtChannel;
        }
    }

    /// <summary>
    /// Camera icon for a plan. ChannelId and PlanElementId tie it to a channel and to a plan
    /// element.
    /// </summary>
    class CameraContentControl : ContentControl
    {
        public Guid ChannelId { get; set; }
        public int PlanElementId { get; set; }

        public CameraContentControl(bool isPtz)
        {
            // PTZ cameras get a different icon template. Both templates are filled with the
            // mouse-over blue brush and stretched uniformly.
            Path camera = new Path
            {
                Data =
                    isPtz ? PathIconDictionary.GetTemplateByName("PtzOnPlan19Px") : PathIconDictionary.GetTemplateByName("CameraOnPlan19Px"),
                Fill = StyleDictionary.BlueBrushForMouseOver,
                VerticalAlignment = VerticalAlignment.Top,
                Stretch = Stretch.Uniform
            };

            // The 35 by 40 Viewbox scales the icon to a fixed size, whatever the path's own
            // geometry.
            var viewBox = new Viewbox
            {
                Width = 35,
                Height = 40,
                Child = camera,
                VerticalAlignment = VerticalAlignment.Top
            };
            // Hit testing is off for the whole icon tree, so the path, viewbox and border never
            // receive mouse hits themselves.
            Border border = new Border
            {
                Child = viewBox,
                IsHitTestVisible = false
            };
            this.Content = border;
        }
    }


    class ShowCameraFieldOfViewContextMenuAction : Gardalor.GUI.MenuAction
    {
        public PlansCamera Camera { get; set; }

        /// <summary>
        /// Passes null to the base MenuAction. The action carries only the camera whose field of
        /// view is to be shown.
        /// </summary>
        public ShowCameraFieldOfViewContextMenuAction()
            : base(null)
        { }
    }

    public class CoordLinkControl : ContentControl
    {
        public int LinkId { get; set; }
    }

    class ChannelPopup : Popup
    {
        public Guid ChannelId { get; set; }
    }

    class InputOutputControl : ContentControl
    {
        public PlansUserControl PlansUserControl { get; set; }
    }

    /// <summary>
    /// Drag handle whose DataContext is the ContentControl to move. Dragging shifts that item's
    /// Canvas.Left and Canvas.Top.
    /// </summary>
    public class MoveThumb : Thumb
    {
        private ContentControl _designerItem;
        /// <summary>
        /// Captured when a drag starts and reused by every DragDelta of that drag.
        /// </summary>
        private RotateTransform _rotateTransform;

        public MoveThumb()
        {
            DragStarted += MoveThumb_DragStarted;
            DragDelta += MoveThumb_DragDelta;
            this.MouseEnter += MoveThumb_MouseEnter;
            this.MouseMove += MoveThumb_MouseMove;
        }

        public static DependencyProperty AllowMoveProperty =
            DependencyProperty.Register("AllowMove", typeof(bool), typeof(MoveThumb));

        public bool AllowMove
        {
            get { return (bool)this.GetValue(AllowMoveProperty); }
            set { this.SetValue(AllowMoveProperty, value); }
        }

        private void MoveThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            _designerItem = this.DataContext as ContentControl;

            if (_designerItem != null)
            {
                // One of the two operands is true for any item, so this branch runs whenever the
                // data context is a ContentControl, whatever its Name.
                if (_designerItem.Name.Contains("camera") == false ||
                    _designerItem != null && _designerItem.Name.Contains("camera"))
                {
                    // The cursor stays hidden for the rest of the drag.
                    this.Cursor = Cursors.None;
                    // Null when the item's RenderTransform is not a RotateTransform, in which case
                    // deltas are applied unrotated.
                    _rotateTransform = _designerItem.RenderTransform as RotateTransform;
                    return;
                }
            }

            // Reached only when the data context is not a ContentControl.
            this.Cursor = Cursors.Arrow;
        }

        private void MoveThumb_MouseEnter(object sender, MouseEventArgs e)
        {
            _designerItem = this.DataContext as ContentControl;

            // While the left button is held, the cursor is set to an arrow instead of the move
            // cursor.
            if (e.LeftButton != MouseButtonState.Pressed && _designerItem != null)
            {
                if (_designerItem.Name.Contains("camera") == false ||
                    _designerItem != null && _designerItem.Name.Contains("camera"))
                {
                    this.Cursor = Cursors.SizeAll;
                    return;
                }
            }

            this.Cursor = Cursors.Arrow;
        }


        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            _designerItem = this.DataContext as ContentControl;

            if (_designerItem != null)
            {
                if (_designerItem.Name.Contains("camera") == false ||
                    _designerItem != null && _designerItem.Name.Contains("camera"))
                {
                    // Focus moves to the item being dragged if it does not already have it.
                    if (!_designerItem.IsFocused)
                    {
                        _designerItem.Focus();
                    }

                    Point p = new Point(e.HorizontalChange, e.VerticalChange);

                    // Rotates the drag delta by the item's rotation. With Angle 90, a change of
                    // (10, 0) becomes (0, 10).
                    if (_rotateTransform != null)
                        p = _rotateTransform.Transform(p);

                    // Canvas.GetLeft and Canvas.GetTop return NaN when unset, so the item needs
                    // explicit Canvas.Left and Canvas.Top for these sums to be numbers.
                    Canvas.SetLeft(_designerItem, Canvas.GetLeft(_designerItem) + p.X);
                    Canvas.SetTop(_designerItem, Canvas.GetTop(_designerItem) + p.Y);
                }
            }
        }

        private void MoveThumb_MouseMove(object sender, MouseEventArgs e)
        {
            _designerItem = this.DataContext as ContentControl;
            if (e.LeftButton != MouseButtonState.Pressed && _designerItem != null)
            {
                if (_designerItem.Name.Contains("camera") == false ||
                    _designerItem != null && _designerItem.Name.Contains("camera"))
                {
                    // Unlike MouseEnter, this handler never resets the cursor to an arrow while
                    // the button is pressed.
                    this.Cursor = Cursors.SizeAll;
                }
            }
        }
    }

    /// <summary>
    /// Static plan helpers. The dictionaries are process-wide state keyed by a plan's ImageId.
    /// </summary>
    public class PlansConfigProcessor
    {
        public static Dictionary<Guid, BitmapSource> BitmapSources
        {
            get { return Bitmaps.Sources; }
        }

        /// <summary>
        /// JPEG bytes of each plan image, written by SavePlan.
        /// </summary>
        public static Dictionary<Guid, byte[]> ImageArrays = new Dictionary<Guid, byte[]>();

        /// <summary>
        /// Maps an image id to a Guid generated the first time that image is saved. Later saves
        /// keep the same Guid.
        /// </summary>
        public static Dictionary<Guid, Guid> ImagesToSave = new Dictionary<Guid, Guid>();

        /// <summary>The pictures stand apart from the class's fields: the apply reads ImagesToSave and ImageArrays without the WPF types.</summary>
        private static class Bitmaps
        {
            public static readonly Dictionary<Guid, BitmapSource> Sources = new Dictionary<Guid, BitmapSource>();
        }


        /// <summary>
        /// Cameras, sensors and coordinate links are cloned element by element, and the child id
        /// list gets its own List. Scalar fields, Id included, are copied, so the copy has the same
        /// Id as the original.
        /// </summary>
        public static Plan Clone(Plan originPlan)
        {
            Plan plan = new Plan {cameras = new List<PlansCamera>()};
            for (int i = 0; i < originPlan.CamerasCount; i++)
            {
                plan.cameras.Add((PlansCamera)originPlan.cameras[i].Clone());
            }

            plan.Sensors = new List<PlansCameraSensor>();
            foreach (var item in originPlan.Sensors)
            {
                // Sensors are cloned through PlansUserControl.Clone and cast back to
                // PlansCameraSensor.
                plan.Sensors.Add((PlansCameraSensor) ((PlansUserControl) item).Clone());
            }

            plan.coord_links = new List<PlansCoordLink>();
            for (int i = 0; i < originPlan.CoordLinksCount; i++)
            {
                plan.coord_links.Add((PlansCoordLink)originPlan.coord_links[i].Clone());
            }

            plan.Children = new List<Guid>();
            for (int i = 0; i < originPlan.ChildrenCount; i++)
            {
                plan.Children.Add(originPlan.Children[i]);
            }

            // The name is appended character by character onto the new plan's Name.
            for (int i = 0; i < originPlan.Name.Length; i++)
            {
                plan.Name += originPlan.Name[i];
            }

            plan.Parent = originPlan.Parent;
            plan.ScaleFactor = originPlan.ScaleFactor;
            plan.scaleLengthFactor = originPlan.scaleLengthFactor;
            plan.scaleWidthFactor = originPlan.scaleWidthFactor;
            plan.Width = originPlan.Width;
            plan.Height = originPlan.Height;
            plan.Id = originPlan.Id;
            return plan;
        }

        /// <summary>
        /// l becomes the plan's Height and w its Width. All scale factors are reset to 1 on every
        /// save.
        /// </summary>
        public static void SavePlan(Plan plan, BitmapSource planImage, double l, double w, string name)
        {
            plan.Width = w;
            plan.Height = l;
            plan.Name = name;
            plan.ScaleFactor = 1;
            plan.scaleLengthFactor = 1;
            plan.scaleWidthFactor = 1;

            // Without an image, only the size, name and scale are updated, and none of the three
            // image dictionaries change.
            if (planImage == null)
            {
                return;
            }

            if (BitmapSources.ContainsKey(plan.ImageId))
            {
                // A copy made with CloneCurrentValue is stored, so the dictionary does not hold
                // the caller's instance.
                BitmapSources[plan.ImageId] = planImage.CloneCurrentValue();
            }
            else
            {
                BitmapSources.Add(plan.ImageId, planImage.CloneCurrentValue());
            }

            // Re-encodes the image as JPEG at quality level 100. The bytes replace any earlier
            // entry for the same ImageId.
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = 100;
            encoder.Frames.Add(BitmapFrame.Create(planImage));
            var stream = new System.IO.MemoryStream();
            encoder.Save(stream);
            ImageArrays[plan.ImageId] = stream.ToArray();

            if (!ImagesToSave.ContainsKey(plan.ImageId))
            {
                ImagesToSave.Add(plan.ImageId, Guid.NewGuid());
            }
        }

        /// <summary>
        /// Appends a new plan whose name differs from every existing plan name in the config.
        /// </summary>
        public static void AddPlan(string name, CommonConfig commonConfig)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                // Blank or whitespace-only names fall back to the localized default plan name.
                name = Localization.Strings.Configurator.PlansEditor.NewPlan;
            }

            // Only this first candidate is cut to 20 characters. The numbered candidates below are
            // built from the full name.
            var newName = name.Length > 20 ? name.Substring(0, 20) : name;

            var find = true;
            var i = 2;
            // Example: with plans "Hall" and "Hall (2)", one pass matches "Hall" and switches to
            // "Hall (2)", which may then match later in the same pass and become "Hall (3)".
            // Passes repeat until one finds no match, and i keeps counting across passes.
            while (find)
            {
                find = false;
                foreach (var item in commonConfig.Plans)
                {
                    if (item.Name == newName)
                    {
                        find = true;
                        newName = $"{name} ({i++})";
                    }
                }
            }

            commonConfig.Plans.Add(new Plan(newName));
        }

        /// <summary>
        /// Decodes stored image bytes, such as ImageArrays entries, into a BitmapImage. The
        /// MemoryStream wraps the array and stays referenced as StreamSource.
        /// </summary>
        public static BitmapImage ArrayToImage(byte[] binaryImage)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new System.IO.MemoryStream(binaryImage);
            image.EndInit();
            return image;
        }
    }
}
