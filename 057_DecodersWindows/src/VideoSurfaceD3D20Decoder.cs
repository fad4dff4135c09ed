/*
 * Gives the partial decoder class a public constructor that performs no setup.
 */
using System.Drawing.Imaging;

namespace Decoders.Windows
{
    internal partial class VideoSurfaceD3D20Decoder
    {
        public VideoSurfaceD3D20Decoder() 
        {
        }
    }
}
