/// <summary>
/// Classifies HEVC NAL unit types as IDR, BLA, IRAP-range, VCL or non-VCL through extension
/// methods. The range checks compare enum values directly, so they rely on the members being
/// declared in ascending numeric order.
/// </summary>
static class NaluTypeExtensions
{
    public static bool IsInIrapRange(this Basic.Parsing.ContentLevel.HEVC.HevcNaluType a)
    {
        // Inclusive at both ends: every value from NAL_BLA_W_LP through NAL_VPS matches, including
        // NAL_VPS itself.
        return a >= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_BLA_W_LP && a <= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_VPS;
    }

    public static bool IsIdr(this Basic.Parsing.ContentLevel.HEVC.HevcNaluType a)
    {
        // Only the two IDR members match; BLA types are handled separately by IsBla.
        return
            a == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_IDR_W_RADL ||
            a == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_IDR_N_LP;
    }

    public static bool IsBla(this Basic.Parsing.ContentLevel.HEVC.HevcNaluType a)
    {
        return
            a == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_BLA_W_RADL ||
            a == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_BLA_W_LP ||
            a == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_BLA_N_LP;
    }
    public static bool IsNonVcl(this Basic.Parsing.ContentLevel.HEVC.HevcNaluType a)
    {
        return
            (a >= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_VPS && a <= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_AUD) ||
            (a == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_SEI_PREFIX || a == Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_SEI_SUFFIX) ||
            a.IsReservedOrUnspecified();
    }
    public static bool IsReservedOrUnspecified(this Basic.Parsing.ContentLevel.HEVC.HevcNaluType a)
    {
        return
            (a >= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_RSV_NVCL41 && a <= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_RSV_NVCL44) ||
            (a >= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_UNSPEC48 && a <= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_UNSPEC55);
    }
    public static bool IsVcl(this Basic.Parsing.ContentLevel.HEVC.HevcNaluType a)
    {
        return
            (a <= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_RASL_R) ||
            (a >= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_BLA_W_LP && a <= Basic.Parsing.ContentLevel.HEVC.HevcNaluType.NAL_CRA_NUT);
    }
}
