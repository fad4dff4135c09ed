/*
 * Parses an H.264 sequence parameter set from a byte array into public fields, then works out the
 * cropped picture Width and Height. Read skips four leading bytes. ReadSps then reads the NAL
 * header and the SPS syntax elements in bitstream order through one shared BitStreamReader,
 * calling ReadScalingList, ReadVUIParameters and readHRDParameters for the optional sections.
 * Fields whose elements are absent from the stream keep their default of zero or null. A count
 * outside its allowed range throws FormatException.
 */
using System;

namespace SolveTro
{
    /// <summary>
    /// Holds one parsed SPS; apart from Width, Height and the grouped VUI and scaling data, each
    /// field is named after the H.264 syntax element it stores.
    /// </summary>
    public class H264SpsHelper
    {
        /// <summary>
        /// Display size in pixels, derived at the end of ReadSps from the macroblock counts minus
        /// the cropping offsets.
        /// </summary>
        public int Width;
        public int Height;

        public int profile_idc;
        public int constraint_set0_flag;
        public int constraint_set1_flag;
        public int constraint_set2_flag;
        public int constraint_set3_flag;
        public int constraint_set4_flag;
        public int constraint_set5_flag;
        public int reserved_zero_2bits;
        public int level_idc;
        public int seq_parameter_set_id;
        public int chroma_format_idc;
        public int residual_colour_transform_flag;
        public int bit_depth_luma_minus8;
        public int bit_depth_chroma_minus8;
        public int qpprime_y_zero_transform_bypass_flag;
        public int seq_scaling_matrix_present_flag;
        /// <summary>
        /// One present flag per scaling list: indices 0 to 5 are the 4x4 lists and indices 6 and 7
        /// are the 8x8 lists.
        /// </summary>
        public int[] seq_scaling_list_present_flag = new int[8];
        /// <summary>
        /// An inner array is allocated only when that list's present flag is set; the others stay
        /// null.
        /// </summary>
        public int[][] ScalingList4x4 = new int[6][]; //[6][16];
        public int[] UseDefaultScalingMatrix4x4Flag = new int[6];
        public int[][] ScalingList8x8 = new int[2][]; //[2][64];
        public int[] UseDefaultScalingMatrix8x8Flag = new int[2];
        public int log2_max_frame_num_minus4;
        public int pic_order_cnt_type;
        public int log2_max_pic_order_cnt_lsb_minus4;
        public int delta_pic_order_always_zero_flag;
        public int offset_for_non_ref_pic;
        public int offset_for_top_to_bottom_field;
        public int num_ref_frames_in_pic_order_cnt_cycle;
        /// <summary>
        /// The 256 slots bound num_ref_frames_in_pic_order_cnt_cycle, which ReadSps checks before
        /// filling this array.
        /// </summary>
        public int[] offset_for_ref_frame = new int[256];
        public int num_ref_frames;
        public int gaps_in_frame_num_value_allowed_flag;
        public int pic_width_in_mbs_minus1;
        public int pic_height_in_map_units_minus1;
        public int frame_mbs_only_flag;
        public int mb_adaptive_frame_field_flag;
        public int direct_8x8_inference_flag;
        public int frame_cropping_flag;
        public int frame_crop_left_offset;
        public int frame_crop_right_offset;
        public int frame_crop_top_offset;
        public int frame_crop_bottom_offset;
        public int vui_parameters_present_flag;
        /// <summary>
        /// Null unless vui_parameters_present_flag is set.
        /// </summary>
        public VUIParameters vuiParams;
 

        /// <summary>
        /// The input must hold four bytes to skip, then the one-byte NAL header and the SPS
        /// payload; each call returns a new instance.
        /// </summary>
        public static H264SpsHelper Read(byte[] bytes)
        {            
            BitStreamReader bs = new BitStreamReader(bytes);
            H264SpsHelper spsHelper = new H264SpsHelper();
            SkipHeader(bs);
            ReadSps(spsHelper, bs);
            return spsHelper;
        }
        
        private static void SkipHeader(BitStreamReader bs)
        {
            // Four whole bytes are discarded before the NAL header; dropping one of these reads
            // would shift every later field by eight bits.
            bs.ReadU8();
            bs.ReadU8();
            bs.ReadU8();
            bs.ReadU8();
        }
        
        private static void ReadSps(H264SpsHelper spsHelper, BitStreamReader bs)
        {            
            // discard forbidden_zero_bit, nal_ref_idc
            bs.ReadU1();
            // The 1 + 2 + 5 bits read here make up the NAL header byte; the unit type is read and
            // discarded without being compared to anything.
            bs.ReadUn(2);

            // nal_unit_type
            bs.ReadUn(5);
        
            spsHelper.profile_idc = bs.ReadU8(); // SPS_PROFILE_IDC
            spsHelper.constraint_set0_flag = bs.ReadU1();
            spsHelper.constraint_set1_flag= bs.ReadU1();
            spsHelper.constraint_set2_flag= bs.ReadU1();
            spsHelper.constraint_set3_flag= bs.ReadU1();
            spsHelper.constraint_set4_flag =  bs.ReadU1();
            spsHelper.constraint_set5_flag = bs.ReadU1();
            // Two reserved bits finish the byte that follows the six constraint flags.
            bs.ReadUn(2);
            spsHelper.level_idc = bs.ReadU8(); // SPS_LEVEL_IDC

            // seq_parameter_set_id
            spsHelper.seq_parameter_set_id = bs.ReadUe();
            
            // Only these profile values carry the chroma format, bit depth and scaling-matrix
            // fields; for any other profile those elements are not in the stream and the fields
            // stay 0.
            if (spsHelper.profile_idc == 100 || spsHelper.profile_idc == 110 ||
                spsHelper.profile_idc == 122 || spsHelper.profile_idc == 144 ||
                spsHelper.profile_idc == 244 || spsHelper.profile_idc == 44 ||
                spsHelper.profile_idc == 83 || spsHelper.profile_idc == 86 ||
                spsHelper.profile_idc == 118 || spsHelper.profile_idc == 128 ||
                spsHelper.profile_idc == 138 || spsHelper.profile_idc == 139 ||
                spsHelper.profile_idc == 134 || spsHelper.profile_idc == 135) {
                
                spsHelper.chroma_format_idc = bs.ReadUe();
        
                // This extra flag appears in the stream only when chroma_format_idc is 3.
                if (spsHelper.chroma_format_idc == 3) {
                    spsHelper.residual_colour_transform_flag = bs.ReadU1();
                }
                spsHelper.bit_depth_luma_minus8 = bs.ReadUe();
                spsHelper.bit_depth_chroma_minus8 = bs.ReadUe();
                spsHelper.qpprime_y_zero_transform_bypass_flag = bs.ReadU1();
                spsHelper.seq_scaling_matrix_present_flag = bs.ReadU1();
               
                if (spsHelper.seq_scaling_matrix_present_flag > 0) {
                   // Eight lists are read in order: i from 0 to 5 fills ScalingList4x4[i] with 16
                   // entries, and i = 6 or 7 fills ScalingList8x8[i-6] with 64 entries.
                   for( int i = 0; i < 8; i++ ) {
                        spsHelper.seq_scaling_list_present_flag[i] = bs.ReadU1();
                        if (spsHelper.seq_scaling_list_present_flag[i] > 0) {
                            if (i < 6) {
                                spsHelper.ScalingList4x4[i] = new int[16];
                                ReadScalingList(bs, spsHelper.ScalingList4x4[i], 16, 
                                        ref spsHelper.UseDefaultScalingMatrix4x4Flag[i]);
                            }
                            else{
                                spsHelper.ScalingList8x8[i-6] = new int[64];
                                ReadScalingList( bs, spsHelper.ScalingList8x8[i-6], 64, 
                                        ref spsHelper.UseDefaultScalingMatrix8x8Flag[i-6] );
                            }
                        }
                    }
                }
            }
        
            spsHelper.log2_max_frame_num_minus4 = bs.ReadUe();
            spsHelper.pic_order_cnt_type = bs.ReadUe();
                
            // pic_order_cnt_type selects the syntax: 0 reads one lsb length, 1 reads the offset
            // cycle, and any other value reads nothing extra.
            if (spsHelper.pic_order_cnt_type == 0)
                spsHelper.log2_max_pic_order_cnt_lsb_minus4 = bs.ReadUe();
            else if (spsHelper.pic_order_cnt_type == 1) {
                spsHelper.delta_pic_order_always_zero_flag = bs.ReadU1();
                spsHelper.offset_for_non_ref_pic = bs.ReadUe();
                spsHelper.offset_for_top_to_bottom_field = bs.ReadUe();
                spsHelper.num_ref_frames_in_pic_order_cnt_cycle = bs.ReadUe();
                // Rejects a cycle length that would overrun the 256-slot offset array before the
                // loop writes into it.
                if (spsHelper.num_ref_frames_in_pic_order_cnt_cycle < 0 ||
                    spsHelper.num_ref_frames_in_pic_order_cnt_cycle > spsHelper.offset_for_ref_frame.Length) {
                    throw new FormatException("num_ref_frames_in_pic_order_cnt_cycle out of range");
                }
                
                // Each offset in the cycle is a signed Exp-Golomb value.
                for(Int32 i = 0; i < spsHelper.num_ref_frames_in_pic_order_cnt_cycle; i++)
                    spsHelper.offset_for_ref_frame[i] = bs.ReadSe();
            }
            spsHelper.num_ref_frames = bs.ReadUe();
            spsHelper.gaps_in_frame_num_value_allowed_flag = bs.ReadU1();
            spsHelper.pic_width_in_mbs_minus1 = bs.ReadUe();
            spsHelper.pic_height_in_map_units_minus1 = bs.ReadUe();
            spsHelper.frame_mbs_only_flag = bs.ReadU1();
        
            // The adaptive frame/field flag is present only when the stream is not frame-only.
            if (spsHelper.frame_mbs_only_flag == 0)
                spsHelper.mb_adaptive_frame_field_flag = bs.ReadU1();
            
            spsHelper.direct_8x8_inference_flag = bs.ReadU1();
            spsHelper.frame_cropping_flag = bs.ReadU1();
            
            // Crop offsets are present only when the flag is set; otherwise they stay 0 and the
            // size below is uncropped.
            if (spsHelper.frame_cropping_flag > 0 ) {
                spsHelper.frame_crop_left_offset = bs.ReadUe();
                spsHelper.frame_crop_right_offset = bs.ReadUe();
                spsHelper.frame_crop_top_offset = bs.ReadUe();
                spsHelper.frame_crop_bottom_offset = bs.ReadUe();
            }
            spsHelper.vui_parameters_present_flag = bs.ReadU1();
            if (spsHelper.vui_parameters_present_flag > 0) {
            	spsHelper.vuiParams = ReadVUIParameters(bs);
            }
            // Each crop unit removes 2 pixels. Example: pic_width_in_mbs_minus1 = 119 and no
            // cropping gives 120 * 16 = 1920.
            spsHelper.Width = (
                (spsHelper.pic_width_in_mbs_minus1 + 1) * 16 
                - spsHelper.frame_crop_left_offset * 2 - spsHelper.frame_crop_right_offset * 2);
            // The factor (2 - frame_mbs_only_flag) is 1 for frame-only streams and 2 otherwise,
            // scaling both the map-unit height and the crop. Example:
            // pic_height_in_map_units_minus1 = 67, frame_mbs_only_flag = 1, bottom crop 4 gives 68
            // * 16 - 4 * 2 = 1080.
            spsHelper.Height = ((2 - spsHelper.frame_mbs_only_flag)* (spsHelper.pic_height_in_map_units_minus1 + 1) * 16
                - (spsHelper.frame_crop_top_offset + spsHelper.frame_crop_bottom_offset) * 2 * (2 - spsHelper.frame_mbs_only_flag));
        }

        /// <summary>
        /// Decodes a delta-coded scaling list into scalingList. Each delta changes the previous
        /// scale, and once nextScale becomes 0 no more deltas are read.
        /// </summary>
        private static void ReadScalingList( BitStreamReader bs, int[] scalingList, 
        	int sizeOfScalingList, ref int useDefaultScalingMatrixFlag ) {
            Int32 lastScale = 8 ;
            Int32 nextScale = 8 ;
            for( Int32 j = 0; j < sizeOfScalingList; j++ ) {
                if( nextScale != 0 ) {
                    Int32 delta_scale = bs.ReadSe() ;
                    // Adding 256 and taking % 256 keeps the result in 0 to 255. Example: lastScale
                    // 8 with delta 4 gives 12, and with delta -8 gives 0.
                    nextScale = ( lastScale + delta_scale + 256 ) % 256 ;
                    // A zero at j = 0 sets the flag to 1, telling the caller to use the default
                    // matrix; any later delta read resets it to 0.
                    useDefaultScalingMatrixFlag = ( j == 0 && nextScale == 0 ) ? 1 : 0;
                }
                // When nextScale is 0, this entry and all later ones repeat lastScale, so after a
                // zero at j = 0 the whole list is 8s.
                scalingList[j] = ( nextScale == 0 ) ? lastScale : nextScale;
                lastScale = scalingList[j];
            }
        }
        
        /// <summary>
        /// Reads the VUI section field by field, reading each optional group only when its present
        /// flag is set.
        /// </summary>
        private static VUIParameters ReadVUIParameters(BitStreamReader bs) {
        	VUIParameters vui = new VUIParameters();
        	vui.aspect_ratio_info_present_flag = bs.ReadU1();
        	if (vui.aspect_ratio_info_present_flag > 0) {
        		// fromValue returns the shared Extended_SAR instance for 255, which is why the
        		// reference comparison below can match.
        		vui.aspect_ratio = AspectRatio.fromValue(bs.ReadU8());
        		if (vui.aspect_ratio == AspectRatio.Extended_SAR) {
        			// Explicit sample aspect ratio is present only for the extended case, as two
        			// 16-bit values.
        			vui.sar_width = bs.ReadUn(16);
        			vui.sar_height = bs.ReadUn(16);
        		}
        	}
        	vui.overscan_info_present_flag = bs.ReadU1();
        	if (vui.overscan_info_present_flag > 0) {
        		vui.overscan_appropriate_flag = bs.ReadU1();
        	}
        	vui.video_signal_type_present_flag = bs.ReadU1();
        	if (vui.video_signal_type_present_flag > 0) {
        		vui.video_format = bs.ReadUn(3);
        		vui.video_full_range_flag = bs.ReadU1();
        		vui.colour_description_present_flag = bs.ReadU1();
        		if (vui.colour_description_present_flag > 0) {
        			vui.colour_primaries = bs.ReadU8();
        			vui.transfer_characteristics = bs.ReadU8();
        			vui.matrix_coefficients = bs.ReadU8();
        		}
        	}
        	vui.chroma_loc_info_present_flag = bs.ReadU1();
        	if (vui.chroma_loc_info_present_flag > 0) {
        		vui.chroma_sample_loc_type_top_field = bs.ReadUe();
        		vui.chroma_sample_loc_type_bottom_field = bs.ReadUe();
        	}
        	vui.timing_info_present_flag = bs.ReadU1();
        	if (vui.timing_info_present_flag > 0) {
        		// Timing values are read as 32-bit fields.
        		vui.num_units_in_tick = bs.ReadUn(32);
        		vui.time_scale = bs.ReadUn(32);
        		vui.fixed_frame_rate_flag = bs.ReadU1();
        	}
        	// The HRD present flags are kept in locals rather than stored; nalHRDParams and
        	// vclHRDParams stay null when their flag is 0.
        	Int32 nal_hrd_parameters_present_flag = bs.ReadU1();
        	if (nal_hrd_parameters_present_flag > 0) {
        		vui.nalHRDParams = readHRDParameters(bs);
        	}
        	Int32 vcl_hrd_parameters_present_flag = bs.ReadU1();
        	if (vcl_hrd_parameters_present_flag > 0) {
        		vui.vclHRDParams = readHRDParameters(bs);
        	}
        	// low_delay_hrd_flag appears once if either HRD block was present.
        	if (nal_hrd_parameters_present_flag > 0 || vcl_hrd_parameters_present_flag > 0) {
        		vui.low_delay_hrd_flag = bs.ReadU1();
        	}
        	vui.pic_struct_present_flag = bs.ReadU1();
        	Int32 bitstream_restriction_flag = bs.ReadU1();
        	if (bitstream_restriction_flag > 0) {
        		// bitstreamRestriction stays null unless the flag is set.
        		vui.bitstreamRestriction = new VUIParameters.BitstreamRestriction();
        		vui.bitstreamRestriction.motion_vectors_over_pic_boundaries_flag = bs.ReadU1();
        		vui.bitstreamRestriction.max_bytes_per_pic_denom = bs.ReadUe();
        		vui.bitstreamRestriction.max_bits_per_mb_denom = bs.ReadUe();
        		vui.bitstreamRestriction.log2_max_mv_length_horizontal = bs.ReadUe();
        		vui.bitstreamRestriction.log2_max_mv_length_vertical = bs.ReadUe();
        		vui.bitstreamRestriction.num_reorder_frames = bs.ReadUe();
        		vui.bitstreamRestriction.max_dec_frame_buffering = bs.ReadUe();
        	}
        	return vui;
        }
        
        /// <summary>
        /// Reads one HRD block; the per-CPB arrays are sized from cpb_cnt_minus1.
        /// </summary>
        private static HRDParameters readHRDParameters(BitStreamReader bs) {
        	HRDParameters hrdParams = new HRDParameters();
        	hrdParams.cpb_cnt_minus1 = bs.ReadUe();
        	// cpb_cnt_minus1 shall be in the range of 0 to 31, inclusive
        	if (hrdParams.cpb_cnt_minus1 < 0 || hrdParams.cpb_cnt_minus1 > 31) {
        		throw new FormatException("cpb_cnt_minus1 out of range");
        	}
        	hrdParams.bit_rate_scale = bs.ReadUn(4);
        	hrdParams.cpb_size_scale = bs.ReadUn(4);
        	// Each array has one entry per CPB, cpb_cnt_minus1 + 1 in all, filled by the loop in
        	// stream order.
        	hrdParams.bit_rate_value_minus1 = new Int32[hrdParams.cpb_cnt_minus1 + 1];
        	hrdParams.cpb_size_value_minus1 = new Int32[hrdParams.cpb_cnt_minus1 + 1];
        	hrdParams.cbr_flag = new Int32[hrdParams.cpb_cnt_minus1 + 1];
        	for (Int32 i = 0; i <= hrdParams.cpb_cnt_minus1; i++) {
        		hrdParams.bit_rate_value_minus1[i] = bs.ReadUe();
        		hrdParams.cpb_size_value_minus1[i] = bs.ReadUe();
        		hrdParams.cbr_flag[i] = bs.ReadU1();
        	}
        	// Four fixed 5-bit length fields close the HRD block.
        	hrdParams.initial_cpb_removal_delay_length_minus1 = bs.ReadUn(5);
        	hrdParams.cpb_removal_delay_length_minus1 = bs.ReadUn(5);
        	hrdParams.dpb_output_delay_length_minus1 = bs.ReadUn(5);
        	hrdParams.time_offset_length = bs.ReadUn(5);
        	return hrdParams;
        }
    }

    /// <summary>
    /// Wraps the aspect ratio byte. Only 255 maps to the shared Extended_SAR instance; every other
    /// value gets a new object on each call, so those must be compared through getValue rather than
    /// by reference.
    /// </summary>
    public class AspectRatio
    {
    	public static AspectRatio Extended_SAR = new AspectRatio(255);
    	private int value;
    	private AspectRatio(int value) {
    		this.value = value;
    	}
    
    	public static AspectRatio fromValue(int value) {
    		if(value == Extended_SAR.value) {
    			return Extended_SAR;
    		}
    		return new AspectRatio(value);
    	}
    	
    	public int getValue() {
    		return value;
    	}
    }

    /// <summary>
    /// Plain holder for one HRD block, filled by readHRDParameters.
    /// </summary>
    public class HRDParameters
    {
        public Int32 cpb_cnt_minus1;
        public Int32 bit_rate_scale;
        public Int32 cpb_size_scale;
        public Int32[] bit_rate_value_minus1;
        public Int32[] cpb_size_value_minus1;
        public Int32[] cbr_flag;
        public Int32 initial_cpb_removal_delay_length_minus1;
        public Int32 cpb_removal_delay_length_minus1;
        public Int32 dpb_output_delay_length_minus1;
        public Int32 time_offset_length;
    }
}
