/// <summary>
/// Classifies HEVC NAL unit types with extension methods that compare enum members, so each range
/// test depends on the enum following H.265 nal_unit_type numbering; IsRetainedNalType builds on
/// IsReservedOrUnspecifiedNonVcl.
/// </summary>
internal static class HevcNaluTypeExtensions
{
    public static bool IsIrapOrVps(this Basic.Parsing.ContentLevel.HEVC.HevcNaluType naluType)
    {
        // Under H.265 numbering this spans 16 to 32, so reserved types 22 to 31 also pass along
        // with VPS.
        return naluType >= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_BLA_W_LP && naluType <= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_VPS;
    }

    public static bool IsIdr(this Basic.Parsing.ContentLevel.HEVC.HevcNaluType naluType)
    {
        return naluType == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_IDR_W_RADL || naluType == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_IDR_N_LP;
    }

    public static bool IsBla(this Basic.Parsing.ContentLevel.HEVC.HevcNaluType naluType)
    {
        return naluType == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_BLA_W_RADL || naluType == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_BLA_W_LP || naluType == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_BLA_N_LP;
    }

    public static bool IsRetainedNalType(this Basic.Parsing.ContentLevel.HEVC.HevcNaluType naluType)
    {
        // VPS, SPS, PPS and AUD (32 to 35) plus both SEI kinds pass, while end-of-sequence,
        // end-of-bitstream and filler data (36 to 38) return false.
        if (naluType >= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_VPS && naluType <= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_AUD
            || naluType == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_SEI_PREFIX || naluType == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_SEI_SUFFIX)
            return true;
        return naluType.IsReservedOrUnspecifiedNonVcl();
    }

    public static bool IsReservedOrUnspecifiedNonVcl(this Basic.Parsing.ContentLevel.HEVC.HevcNaluType naluType)
    {
        // Reserved 45 to 47 are not matched.
        return naluType >= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_RESERVED_NVCL41 && naluType <= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_RESERVED_NVCL44
            || naluType >= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_UNSPEC48_NVCL && naluType <= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_UNSPEC55_NVCL;
    }

    public static bool IsDecodableSlice(this Basic.Parsing.ContentLevel.HEVC.HevcNaluType naluType)
    {
        // Accepts types 0 to 9 and 16 to 21, leaving out reserved VCL types 10 to 15.
        return (naluType <= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_RASL_R)
            || (naluType >= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_BLA_W_LP && naluType <= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_CRA_NUT);
    }
}
