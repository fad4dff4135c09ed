/*
 * Opens the capture-area and plate-size setup dialog for a video channel, using the given image
 * matrix as the dialog's image source, and returns the dialog result.
 */
using Recar2.Algorithms;
using Recar2.Algorithms.UI;
using Recar2.Core.UI;
using System.Windows.Forms;

namespace Recar2
{
    public static class ImageCoreExtensions
    {
        public static DialogResult ShowCaptureAreaAndPlateSizeSetupForm(this Core.IVideoChannel channel, Dalledor.Imaging.IImageMatrix matrix, IWin32Window owner) {
            Dalledor.Verify.Argument.IsNotNull(channel, nameof(channel));

            var context = channel.CreateDefaultCaptureAreaAndPlateSizeSetupContext(new ConvenientSetupUIConfiguration());
            var imageSourceFactory = new ImageMatrixAsImageSourceFactory(matrix);
            // Assigning a new one-element array replaces whatever image source factories the
            // default context held, so the dialog offers only this matrix.
            context.ImageSourceFactories = new IImageSourceFactory[] { imageSourceFactory };

            return channel.SetupCaptureAreaAndPlateSize(context, owner);
        }
    }
}
