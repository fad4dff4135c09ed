using System;
using SolveTro;
using Xunit;

namespace Backend.Tests.BrowserClient036
{
    /// <summary>The branches of the SPS reader that the H.264 picture size rests on.</summary>
    public class H264SpsTests
    {
        [Fact]
        public void HighProfileScalingListsAreReadBeforeThePictureSize()
        {
            var sps = BitWriter.Sps(100)
                .Ue(3).U(1, 0).Ue(0).Ue(0).U(1, 0).U(1, 1)
                .U(1, 1).Se(8).Se(-16)           // list 0: 16, then repeat
                .U(1, 1).Se(-8)                  // list 1: zero at once, the default matrix
                .U(1, 0).U(1, 0).U(1, 0).U(1, 0)
                .U(1, 1).Se(2).Se(-10)           // 8x8 list 0: 10, then repeat
                .U(1, 0)
                .Picture(80, 45).U(1, 0).ToNal();

            var info = H264SpsHelper.Read(sps);

            Assert.Equal(3, info.chroma_format_idc);
            Assert.Equal(16, info.ScalingList4x4[0][15]);
            Assert.Equal(0, info.UseDefaultScalingMatrix4x4Flag[0]);
            Assert.Equal(1, info.UseDefaultScalingMatrix4x4Flag[1]);
            Assert.Equal(8, info.ScalingList4x4[1][0]);
            Assert.Null(info.ScalingList4x4[2]);
            Assert.Equal(10, info.ScalingList8x8[0][63]);
            Assert.Equal(1280, info.Width);
            Assert.Equal(720, info.Height);
        }

        [Fact]
        public void FieldPicturesDoubleTheHeightAfterPocType1Offsets()
        {
            var sps = BitWriter.Sps(77)
                .Ue(0).Ue(1).U(1, 0).Ue(0).Ue(0).Ue(2).Se(-1).Se(2)
                .Ue(1).U(1, 0).Ue(44).Ue(17).U(1, 0).U(1, 1).U(1, 1).U(1, 0).U(1, 0)
                .ToNal();

            var info = H264SpsHelper.Read(sps);

            Assert.Equal(new[] { -1, 2 }, new[] { info.offset_for_ref_frame[0], info.offset_for_ref_frame[1] });
            Assert.Equal(1, info.mb_adaptive_frame_field_flag);
            Assert.Equal(720, info.Width);
            Assert.Equal(576, info.Height);

            // With field pictures a crop unit spans four lines: 1088 - 2 * 4 = 1080.
            var cropped = BitWriter.Sps(77).Picture(120, 34, frameMbsOnly: false, cropBottom: 2).U(1, 0).ToNal();
            Assert.Equal(1080, H264SpsHelper.Read(cropped).Height);
        }

        [Fact]
        public void VuiGroupsAreReadInOrder()
        {
            var sps = BitWriter.Sps(66).Picture(40, 30).U(1, 1)
                .U(1, 1).U(8, 255).U(16, 4).U(16, 3)              // extended SAR 4:3
                .U(1, 0)
                .U(1, 1).U(3, 5).U(1, 1).U(1, 1).U(8, 1).U(8, 1).U(8, 1)
                .U(1, 0)
                .U(1, 1).U(32, 1001).U(32, 60000).U(1, 1)
                .U(1, 1).Ue(1).U(4, 4).U(4, 6).Ue(999).Ue(1999).U(1, 1).Ue(499).Ue(999).U(1, 0)
                .U(5, 23).U(5, 23).U(5, 23).U(5, 24)
                .U(1, 0)
                .U(1, 0).U(1, 1)
                .U(1, 1).U(1, 1).Ue(2).Ue(1).Ue(16).Ue(16).Ue(0).Ue(4)
                .ToNal();

            var vui = H264SpsHelper.Read(sps).vuiParams;

            Assert.Same(AspectRatio.Extended_SAR, vui.aspect_ratio);
            Assert.Equal(4, vui.sar_width);
            Assert.Equal(3, vui.sar_height);
            Assert.Equal(5, vui.video_format);
            Assert.Equal(60000, vui.time_scale);
            Assert.Equal(new[] { 999, 499 }, vui.nalHRDParams.bit_rate_value_minus1);
            Assert.Equal(24, vui.nalHRDParams.time_offset_length);
            Assert.Null(vui.vclHRDParams);
            Assert.Equal(1, vui.pic_struct_present_flag);
            Assert.Equal(4, vui.bitstreamRestriction.max_dec_frame_buffering);
        }

        [Fact]
        public void CountsOutOfRangeAreRefused()
        {
            var cycles = BitWriter.Sps(66).Ue(0).Ue(1).U(1, 0).Ue(0).Ue(0).Ue(300).ToNal();
            var cpbs = BitWriter.Sps(66).Picture(40, 30).U(1, 1)
                .U(1, 0).U(1, 0).U(1, 0).U(1, 0).U(1, 0).U(1, 1).Ue(40).ToNal();

            Assert.Throws<FormatException>(() => H264SpsHelper.Read(cycles));
            Assert.Throws<FormatException>(() => H264SpsHelper.Read(cpbs));
        }
    }
}
