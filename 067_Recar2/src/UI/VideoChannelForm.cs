/*
 * Topmost tool window that shows one video channel in a FrameImage filling the client area and
 * lets the user drag the window by the picture. The display controller that drives the picture is
 * created in the Load handler and disposed on close, so LoadConfiguration and SaveConfiguration
 * rely on it existing between those two points. Position and display settings are stored under a
 * child named after the channel id, and the save and load methods use the same names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalledor;
using Dalledor.Imaging;
using Dalledor.Storage;
using Dalledor.Verify;
using Recar2.Core;
using Recar2.Core.UI;

namespace Recar2.UI
{
    internal sealed partial class VideoChannelForm : Form
    {
        private readonly FrameImage _image;
        private readonly IVideoChannel _videoChannel;

        /// <summary>
        /// Mouse-down point in image coordinates. MouseMove moves the window by the cursor's offset
        /// from it.
        /// </summary>
        private int _mdX;
        private int _mdY;
        /// <summary>
        /// Set by SetWindowLocked. While it is true, all dragging is ignored.
        /// </summary>
        private bool _windowLocked;
        private bool _mouseButtonPressed;

        /// <summary>
        /// Null until the form's Load event runs.
        /// </summary>
        private FrameImageVideoDisplayController _displayController;
        /// <summary>
        /// Reused across loads and saves as the go-between for storage and _displayController.
        /// </summary>
        private readonly FrameImageVideoDisplayControllerConfiguration _displayControllerConfguration;
        private readonly KernelUIConfiguration _kernelUIConfiguration;

        public VideoChannelForm(IVideoChannel videoChannel)
        {
            Argument.IsNotNull(videoChannel, nameof(videoChannel));

            _videoChannel = videoChannel;

            InitializeComponent();

            #region Setup parameters

            _kernelUIConfiguration = new KernelUIConfiguration();
            _displayControllerConfguration = new FrameImageVideoDisplayControllerConfiguration();

            #endregion

            #region Setup image

            // Sized to the initial client area and anchored on all sides, so it resizes with the
            // form. Setting Parent places it on the form.
            _image = new FrameImage
                     {
                         FastDraw         = false,
                         SizeMode         = ImageSizeMode.CenterImage,
                         DoubleBuffer     = true,
                         Size             = ClientSize,
                         Anchor           = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                         Parent           = this,
                         Renderer         = ImageRenderer.Gdip
                     };

            #endregion


            _image.MouseDown += _image_MouseDown;
            _image.MouseUp   += _image_MouseUp;
            _image.MouseMove += _image_MouseMove;
        }


        /// <summary>
        /// Locking pins MinimumSize and MaximumSize to the current size, so the window cannot be
        /// resized. Size.Empty removes both limits again.
        /// </summary>
        public void SetWindowLocked(bool value)
        {
            _windowLocked = value;

            if (value)
                MinimumSize = MaximumSize = Size;
            else
                MinimumSize = MaximumSize = Size.Empty;
        }

        public void LoadConfiguration(IObjectStorageReader reader)
        {
            Argument.IsNotNull(reader, nameof(reader));

            // Without this child nothing changes, neither the bounds nor the display settings.
            var forms = reader.TryGetChildStorage("VideoChannelForm" + _videoChannel.Id);
            if (forms != null)
            {
                var location = forms.TryGetChildStorage("Position");
                if (location != null)
                {
                    // Each missing attribute falls back separately. For example, channel Id 3 with
                    // only Width stored lands at (60, 60) with a height of 288.
                    var x      = location.TryReadAttribute("X",      20 * _videoChannel.Id);
                    var y      = location.TryReadAttribute("Y",      20 * _videoChannel.Id);
                    var width  = location.TryReadAttribute("Width",  384);
                    var height = location.TryReadAttribute("Height", 288);

                    SetBounds(x, y, width, height, BoundsSpecified.All);
                }

                // ApplyTo needs the controller built in VideoChannelForm_Load, so this should run
                // after the form has loaded.
                _displayControllerConfguration.Load(forms);
                _displayControllerConfguration.ApplyTo(_displayController);
            }
        }

        public void SaveConfiguration(IObjectStorageWriter writer)
        {
            Argument.IsNotNull(writer, nameof(writer));

            var child = writer.BeginChildObject("VideoChannelForm" + _videoChannel.Id);

            var position = child.BeginChildObject("Position");
            position.WriteAttribute("X", Location.X);
            position.WriteAttribute("Y", Location.Y);
            position.WriteAttribute("Width", Width);
            position.WriteAttribute("Height", Height);
            child.EndChildObject(position);

            // The buffer is refreshed from the live controller first, so Save writes the current
            // state rather than what was last loaded.
            _displayControllerConfguration.FetchFrom(_displayController);
            _displayControllerConfguration.Save(child);

            writer.EndChildObject(child);
        }


        private void VideoChannelForm_Load(object sender, EventArgs args)
        {
            _displayController = new FrameImageVideoDisplayController(_image, _kernelUIConfiguration)
                                 {
                                     VideoChannel = _videoChannel,
                                     ShowContextMenu = true
                                 };
        }

        private void VideoChannelForm_FormClosed(object sender, FormClosedEventArgs args)
        {
            _displayController.Dispose();
        }

        private void _image_MouseDown(object sender, MouseEventArgs e)
        {
            if (_windowLocked || e.Button != MouseButtons.Left)
                return;
            _mdX = e.X;
            _mdY = e.Y;
            _mouseButtonPressed = true;
        }

        private void _image_MouseUp(object sender, MouseEventArgs e)
        {
            if (_windowLocked || e.Button != MouseButtons.Left)
                return;
            _mouseButtonPressed = false;
        }

        private void _image_MouseMove(object sender, MouseEventArgs e)
        {
            if (_windowLocked || !_mouseButtonPressed || e.Button != MouseButtons.Left)
                return;
            // The image moves with the window, so after each step the cursor is back at the
            // mouse-down point relative to the image. For example, a press at (10, 10) and a move
            // to (15, 12) shift the window by (5, 2).
            Left += e.X - _mdX;
            Top += e.Y - _mdY;
        }
    }
}
