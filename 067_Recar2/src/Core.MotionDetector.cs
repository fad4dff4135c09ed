/*
 * Renders a sample picture of a plate stencil into a new bitmap of the requested size. It
 * configures a PlateImage with the stencil's id and sample number, then paints it across the whole
 * bitmap.
 */
using Dalledor;
using Verify = Dalledor.Verify;
using Recar2.Algorithms;
using Recar2.Core;
using Recar2.Internals;
using Recar2.Controls;
using System.Drawing;
using System.Windows.Forms;

namespace Recar2
{
    public static class CoreExtensions
    {
        public static Image GetSampleImage(this StencilInfo stencil, int width, int height, Color backColor = default(Color), float opacity = 1f) {
            Verify.Argument.IsNotNull(stencil, nameof(stencil));

            var pi = new PlateImage();
            try {
                pi.IsAutoResolveStencil = false;
                pi.StencilId = stencil.Id;
                pi.Number = stencil.Description.Sample;
                // Color's default value means the caller passed no colour, so the background
                // becomes transparent.
                pi.BackColor = backColor == default(Color) ? Color.Transparent : backColor;
                pi.Opacity = opacity;

                // The caller owns the returned bitmap and must dispose it. The PlateImage is
                // disposed in the finally block even if painting throws.
                var img = new Bitmap(width, height);
                using (var gr = Graphics.FromImage(img))
                    pi.Paint(gr, new Rectangle(0, 0, img.Width, img.Height));

                return img;
            } finally {
                pi?.Dispose();
            }
        }
    }
}
