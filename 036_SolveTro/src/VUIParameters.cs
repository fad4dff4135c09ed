using System;

namespace SolveTro
{
    /// <summary>
    /// Video usability information of an H.264 sequence parameter set, filled by
    /// H264SpsHelper.ReadVUIParameters. Fields are named after the syntax elements they hold, and
    /// each one stays zero (or null) when its group is absent.
    /// </summary>
    public class VUIParameters
    {
        public Int32 aspect_ratio_info_present_flag;
        public AspectRatio aspect_ratio;
        public Int32 sar_width;
        public Int32 sar_height;
        public Int32 overscan_info_present_flag;
        public Int32 overscan_appropriate_flag;
        public Int32 video_signal_type_present_flag;
        public Int32 video_format;
        public Int32 video_full_range_flag;
        public Int32 colour_description_present_flag;
        public Int32 colour_primaries;
        public Int32 transfer_characteristics;
        public Int32 matrix_coefficients;
        public Int32 chroma_loc_info_present_flag;
        public Int32 chroma_sample_loc_type_top_field;
        public Int32 chroma_sample_loc_type_bottom_field;
        public Int32 timing_info_present_flag;
        public Int32 num_units_in_tick;
        public Int32 time_scale;
        public Int32 fixed_frame_rate_flag;
        public Int32 low_delay_hrd_flag;
        public Int32 pic_struct_present_flag;
        public HRDParameters nalHRDParams;
        public HRDParameters vclHRDParams;
        public BitstreamRestriction bitstreamRestriction;

        public class BitstreamRestriction
        {
            public Int32 motion_vectors_over_pic_boundaries_flag;
            public Int32 max_bytes_per_pic_denom;
            public Int32 max_bits_per_mb_denom;
            public Int32 log2_max_mv_length_horizontal;
            public Int32 log2_max_mv_length_vertical;
            public Int32 num_reorder_frames;
            public Int32 max_dec_frame_buffering;
        }
    }
}
