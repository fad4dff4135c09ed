using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalledor.Imaging;
using Dalledor.Imaging.GdiPlus;
using Dalledor.Setup;
using Recar2.Core;
using Recar2.Core.UI;

// Stand-in, compiled into the Recar2 assembly: the WinForms side of the Recar2 engine and its base library (Dalledor.Setup, Dalledor.Diagnostics.Logs' log view,
// Recar2.Core.UI, Recar2.Controls, Recar2.Algorithms.UI), missing from the repository. Plain stand-ins written from
// their callers in 067: a setup form over setup controls, a video image control that shows a channel's frames, a
// plate image, a log list; they show what they are given and edit nothing beyond what their callers set.
namespace Dalledor.Setup
{
    /// <summary>A page of a setup form.</summary>
    public interface ISetupControl
    {
        string Title { get; }

        Control Control { get; }

        void Apply();
    }

    /// <summary>A form with a tab a setup control and OK/Cancel; OK applies every control.</summary>
    public class SetupForm : Form
    {
        public SetupForm(IEnumerable<ISetupControl> controls)
        {
            var setups = (controls ?? Enumerable.Empty<ISetupControl>()).Where(c => c != null).ToArray();
            Text = "Setup";
            var tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (var setup in setups)
            {
                var page = new TabPage(setup.Title);
                setup.Control.Dock = DockStyle.Fill;
                page.Controls.Add(setup.Control);
                tabs.TabPages.Add(page);
            }
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(tabs);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            FormClosed += (s, e) =>
            {
                if (DialogResult == DialogResult.OK)
                    foreach (var setup in setups)
                        setup.Apply();
            };
        }
    }
}

namespace Dalledor.Diagnostics.Logs
{
    /// <summary>A list of log lines; the engine's logs write to the trace, so the list shows what is added to it.</summary>
    public class LogView : ListBox
    {
        public string AppenderName { get; set; }

        public void Append(string line) => Items.Add(line);
    }

    /// <summary>The tool strip of a log view: clears it.</summary>
    public class LogViewToolStrip : ToolStrip
    {
        public LogViewToolStrip()
        {
            Items.Add("Clear", null, (s, e) => LogView?.Items.Clear());
        }

        public LogView LogView { get; set; }
    }
}

namespace Recar2.Core.UI
{
    /// <summary>When the video source's widgets are shown over the picture.</summary>
    public enum OverlayVisibility
    {
        Never,
        Always,
        PlayerWhenPaused,
    }

    public enum ImageSizeMode
    {
        Normal,
        StretchImage,
        CenterImage,
        Zoom,
    }

    public enum ImageRenderer
    {
        Gdip,
    }

    /// <summary>The kernel's UI settings shared by the forms a core creates.</summary>
    public sealed class KernelUIConfiguration
    {
    }

    /// <summary>A control that shows the last frame given to it.</summary>
    public class Image : Control
    {
        private Bitmap _frame;

        public bool FPSVisible { get; set; }

        public bool FastDraw { get; set; }

        public ImageSizeMode SizeMode { get; set; }

        public bool DoubleBuffer
        {
            get => DoubleBuffered;
            set => DoubleBuffered = value;
        }

        public ImageRenderer Renderer { get; set; }

        public double Fps { get; set; }

        public void SetFrame(Bitmap frame)
        {
            var old = _frame;
            _frame = frame;
            old?.Dispose();
            if (IsHandleCreated)
                BeginInvoke((Action)Invalidate);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var frame = _frame;
            if (frame != null)
            {
                var bounds = SizeMode == ImageSizeMode.StretchImage ? ClientRectangle
                    : SizeMode == ImageSizeMode.CenterImage ? new System.Drawing.Rectangle((Width - frame.Width) / 2, (Height - frame.Height) / 2, frame.Width, frame.Height)
                    : new System.Drawing.Rectangle(0, 0, frame.Width, frame.Height);
                e.Graphics.DrawImage(frame, bounds);
            }
            if (FPSVisible)
                e.Graphics.DrawString($"{Fps:0.0} fps", Font, Brushes.Yellow, 2, 2);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _frame?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>The image control of a channel's video window.</summary>
    public class FrameImage : Image
    {
    }

    /// <summary>Shows the frames of a channel in an image control.</summary>
    public class ImageVideoDisplayController : IDisposable
    {
        private IVideoChannel _videoChannel;

        public ImageVideoDisplayController(Image image)
        {
            Image = image ?? throw new ArgumentNullException(nameof(image));
        }

        public Image Image { get; }

        public IVideoChannel VideoChannel
        {
            get => _videoChannel;
            set
            {
                if (_videoChannel != null)
                    _videoChannel.MatrixUpdated -= OnMatrixUpdated;
                _videoChannel = value;
                if (_videoChannel != null)
                    _videoChannel.MatrixUpdated += OnMatrixUpdated;
            }
        }

        public bool ShowVideoStream { get; set; } = true;

        public bool ShowChannelName { get; set; } = true;

        protected virtual void OnMatrixUpdated(object sender, ChannelMatrixUpdatedEventArgs args)
        {
            if (!ShowVideoStream)
                return;
            var matrix = args.Matrices.FirstOrDefault();
            var bitmap = matrix.TryCreateBitmap();
            if (bitmap != null && ShowChannelName)
                using (var g = Graphics.FromImage(bitmap))
                    g.DrawString(_videoChannel.ChannelName ?? string.Empty, SystemFonts.DefaultFont, Brushes.White, 2, bitmap.Height - 16);
            Image.SetFrame(bitmap);
        }

        public void Dispose() => VideoChannel = null;
    }

    /// <summary>Shows a channel's frames with its overlays (name, fps, recognized plate).</summary>
    public class FrameImageVideoDisplayController : ImageVideoDisplayController
    {
        private string _lastPlate;

        public FrameImageVideoDisplayController(FrameImage image, KernelUIConfiguration configuration)
            : base(image)
        {
            Configuration = configuration;
        }

        public KernelUIConfiguration Configuration { get; }

        public new FrameImage Image => (FrameImage)base.Image;

        public new IVideoChannel VideoChannel
        {
            get => base.VideoChannel;
            set
            {
                if (base.VideoChannel != null)
                    base.VideoChannel.NumberRecognized -= OnNumberRecognized;
                base.VideoChannel = value;
                if (value != null)
                    value.NumberRecognized += OnNumberRecognized;
            }
        }

        public bool ShowContextMenu { get; set; }

        public bool ShowImageContrast { get; set; }

        public System.Drawing.Rectangle ImageContrastBounds { get; set; }

        public bool ShowRecognitionStage { get; set; }

        public bool ShowMotionData { get; set; }

        public bool ShowRecognizedNumber { get; set; } = true;

        public bool ShowDecisionInfo { get; set; }

        public OverlayVisibility VideoSourceWidgetsVisibility { get; set; } = OverlayVisibility.PlayerWhenPaused;

        private void OnNumberRecognized(object sender, RecognizedEventArgs args) => _lastPlate = args.Decision?.Plate.Number;

        protected override void OnMatrixUpdated(object sender, ChannelMatrixUpdatedEventArgs args)
        {
            base.OnMatrixUpdated(sender, args);
            if (ShowRecognizedNumber && _lastPlate != null)
                Image.Text = _lastPlate;
        }
    }

    /// <summary>The kernel's forms and setup pages.</summary>
    internal static class KernelUIExtensions
    {
        public static IReadOnlyCollection<ISetupControl> GetSetupControls(this Kernel kernel, KernelUIConfiguration configuration, HelpProvider helpProvider) =>
            kernel.VideoChannels.SelectMany(c => c.CreateVideoProcessAlgorithmsSetupControls())
                .Concat(new ISetupControl[] { new Controls.SetupModelsAndStencils(kernel.ModelsSettings) })
                .ToArray();

        /// <summary>The video window of a channel.</summary>
        public static Form CreateMultiVideoForm(this Kernel kernel, KernelUIConfiguration configuration, int channelNum) =>
            new Recar2.UI.VideoChannelForm(kernel.GetChannel(channelNum));

        /// <summary>The setup of the channel's frame processing algorithms.</summary>
        public static DialogResult ShowAlgsSetupForm(this IVideoChannel channel, IWin32Window owner)
        {
            using (var form = new SetupForm(((VideoChannel)channel).CreateVideoProcessAlgorithmsSetupControls()))
                return form.ShowDialog(owner);
        }

        /// <summary>The setup of the picture's transformation (its distortion correction), among the channel's algorithms.</summary>
        public static void SetupTransformation(this IVideoChannel channel, IWin32Window owner) => channel.ShowAlgsSetupForm(owner);
    }
}

namespace Recar2.Controls
{
    using Recar2.Core.UI;

    /// <summary>Draws a plate of a stencil with a number: a white plate with a black border and the number.</summary>
    public class PlateImage : IDisposable
    {
        public bool IsAutoResolveStencil { get; set; } = true;

        public string StencilId { get; set; }

        public string Number { get; set; }

        public Color BackColor { get; set; } = Color.Transparent;

        public float Opacity { get; set; } = 1f;

        public void Paint(Graphics graphics, System.Drawing.Rectangle bounds)
        {
            int alpha = (int)(255 * Math.Max(0f, Math.Min(1f, Opacity)));
            graphics.Clear(BackColor);
            var plate = System.Drawing.Rectangle.Inflate(bounds, -bounds.Width / 20, -bounds.Height / 5);
            using (var fill = new SolidBrush(Color.FromArgb(alpha, Color.White)))
            using (var pen = new Pen(Color.FromArgb(alpha, Color.Black), Math.Max(1, plate.Height / 15)))
            using (var text = new SolidBrush(Color.FromArgb(alpha, Color.Black)))
            using (var font = new Font(FontFamily.GenericMonospace, Math.Max(1, plate.Height / 2f), GraphicsUnit.Pixel))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                graphics.FillRectangle(fill, plate);
                graphics.DrawRectangle(pen, plate);
                graphics.DrawString(Number ?? string.Empty, font, text, plate, format);
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A setup page that turns the models on and off.</summary>
    public sealed class SetupModelsAndStencils : UserControl, ISetupControl
    {
        private readonly ModelsSettings _settings;
        private readonly CheckedListBox _list = new CheckedListBox { Dock = DockStyle.Fill };

        public SetupModelsAndStencils(ModelsSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            foreach (var model in settings.Models)
                _list.Items.Add(model, model.IsEnabled);
            Controls.Add(_list);
        }

        public string Title => "Models";

        public Control Control => this;

        public void Apply()
        {
            for (int i = 0; i < _list.Items.Count; i++)
                ((Models.ModelInfo)_list.Items[i]).IsEnabled = _list.GetItemChecked(i);
            _settings.Apply();
        }
    }
}

namespace Recar2.Algorithms.UI
{
    /// <summary>UI settings of the capture area setup.</summary>
    public sealed class ConvenientSetupUIConfiguration
    {
    }

    /// <summary>Where the capture area setup takes its picture from.</summary>
    public interface IImageSourceFactory
    {
        Bitmap CreateImage();
    }

    public sealed class ImageMatrixAsImageSourceFactory : IImageSourceFactory
    {
        private readonly IImageMatrix _matrix;

        public ImageMatrixAsImageSourceFactory(IImageMatrix matrix)
        {
            _matrix = matrix;
        }

        public Bitmap CreateImage() => _matrix.TryCreateBitmap();
    }

    /// <summary>The capture area (and plate sizes) being set up for a channel.</summary>
    public sealed class CaptureAreaAndPlateSizeSetupContext
    {
        internal CaptureAreaAndPlateSizeSetupContext(ConvenientSetupUIConfiguration configuration, ConvenientAlgorithmParameters parameters)
        {
            Configuration = configuration;
            Parameters = parameters;
        }

        public ConvenientSetupUIConfiguration Configuration { get; }

        public ConvenientAlgorithmParameters Parameters { get; set; }

        public IImageSourceFactory[] ImageSourceFactories { get; set; } = new IImageSourceFactory[0];
    }

    public static class CaptureAreaSetupExtensions
    {
        public static CaptureAreaAndPlateSizeSetupContext CreateDefaultCaptureAreaAndPlateSizeSetupContext(this IVideoChannel channel,
            ConvenientSetupUIConfiguration configuration)
        {
            var unit = ((VideoChannel)channel).ProcessUnit;
            return new CaptureAreaAndPlateSizeSetupContext(configuration,
                unit?.Configuration.CompositeConfiguration.ConvenientAlgorithmConfiguration.Parameters ?? ConvenientAlgorithmParameters.Defaults);
        }

        /// <summary>Shows the picture with the capture area; OK keeps the context's parameters for the channel.</summary>
        public static DialogResult SetupCaptureAreaAndPlateSize(this IVideoChannel channel, CaptureAreaAndPlateSizeSetupContext context, IWin32Window owner)
        {
            var image = context.ImageSourceFactories.Select(f => f.CreateImage()).FirstOrDefault(b => b != null);
            using (var form = new Form { Text = channel.ChannelName, ClientSize = image?.Size ?? new Size(640, 480) })
            using (var box = new PictureBox { Dock = DockStyle.Fill, Image = image, SizeMode = PictureBoxSizeMode.Zoom })
            {
                box.Paint += (s, e) =>
                {
                    var area = context.Parameters.Roi.ToPixels(box.Width, box.Height);
                    e.Graphics.DrawRectangle(Pens.Lime, area.X, area.Y, area.Width, area.Height);
                };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(box);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                var result = form.ShowDialog(owner);
                var unit = ((VideoChannel)channel).ProcessUnit;
                if (result == DialogResult.OK && unit != null)
                    unit.Configuration.CompositeConfiguration.ConvenientAlgorithmConfiguration.Parameters = context.Parameters;
                image?.Dispose();
                return result;
            }
        }
    }
}
