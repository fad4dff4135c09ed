/*
 * Re-encodes one MJPEG frame. The frame's undecoded JPEG bytes are decoded into a bitmap and saved
 * again as JPEG at quality 85. The result replaces the byte buffer on a copy of the input frame,
 * and the input frame itself is left untouched.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

internal class FrameTranscoder
{
    public static FrameRef TranscodeMjpeg(FrameRef originalMjpegFrame)
    {
        // Picks the first codec whose MIME type is image/jpeg; First throws if no such codec is
        // installed.
        var jpegImageEncoder = ImageCodecInfo.GetImageDecoders().First(t => (t.MimeType == "image/jpeg"));

        var imageBytes = originalMjpegFrame.FrameWrapper.UndecodedRefData;
        using (var ims = new MemoryStream(imageBytes.Buffer, imageBytes.Offset, imageBytes.Length))
        using (var image = (Bitmap)Bitmap.FromStream(ims, true, false))
        using (var outms = new MemoryStream())
        using (var ep = new EncoderParameters(3))
        {
            ep.Param[0] = new EncoderParameter(Encoder.Quality, 85L);
            ep.Param[1] = new EncoderParameter(Encoder.ScanMethod, (long)EncoderValue.ScanMethodInterlaced);
            ep.Param[2] = new EncoderParameter(Encoder.RenderMethod, (long)EncoderValue.RenderNonProgressive);

            image.Save(outms, jpegImageEncoder, ep);

            // The copy's existing byte reference is disposed before it is replaced. The new array
            // starts with one consumer, which is the copy itself.
            var resFrame = originalMjpegFrame.GetCopy();
            resFrame.FrameWrapper.UndecodedRefData.Dispose();
            var reusableArray = new ReusableArray<byte>(outms.ToArray());
            reusableArray.AddConsumers(1);
            resFrame.FrameWrapper.UndecodedRefData = new ReferencedBytes(reusableArray);

            return resFrame;
        }
    }
}
