using Configurator;
using Gardalor.Config;
using Gardalor.IpDevices.Util;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Configurator005views
{
    /// <summary>
    /// The stream editors list resolutions as "W x H      (w:h)" texts, find the saved one in the list by its "W x H",
    /// and write the picked text back into the stream's parameters; without a model's list they read the
    /// VideoResolutions names.
    /// </summary>
    public class StreamEditorResolutionTests
    {
        [Fact]
        public void PickedTextIsWrittenBackAndFoundAgain()
        {
            var parameters = new SubStreamParameters(Gardalor.StreamTypes.Main);
            double w, h;
            MathHelper.ExpressRatioInIntegers(1280.0 / 720, 100, out w, out h);
            var listed = string.Format("{0} x {1}      ({2}:{3})", 1280, 720, w, h);
            Assert.Equal("1280 x 720      (16:9)", listed);

            parameters.VideoResolution = listed;
            Assert.Equal(new Resolution(1280, 720), parameters.VideoResolution);
            string saved = parameters.VideoResolution;
            Assert.StartsWith(saved, listed);

            Assert.Equal(new Resolution(640, 480), Resolution.FromString(VideoResolutions.Res640x480.ToString()));
            Assert.Throws<System.FormatException>(() => Resolution.FromString("Auto"));
        }

        [Fact]
        public void ProportionIsReducedToSmallWholeNumbers()
        {
            double w, h;
            MathHelper.ExpressRatioInIntegers(352.0 / 288, 100, out w, out h);
            Assert.Equal(new[] { 11.0, 9.0 }, new[] { w, h });
            MathHelper.ExpressRatioInIntegers(1366.0 / 768, 100, out w, out h);
            Assert.Equal(new[] { 16.0, 9.0 }, new[] { w, h });
        }
    }
}
