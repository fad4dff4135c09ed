/*
 * Classifies HEVC NAL unit types; the range checks rely on the enum's declared numeric order, so
 * renumbering HevcNaluType changes their results.
 */
using Basic.Parsing.ContentLevel.HEVC;

internal static class HevcNaluTypeExtensions
{
    public static bool IsIrapOrReservedRange(this HevcNaluType a)
        => a >= HevcNaluType.NAL_BLA_W_LP && a <= HevcNaluType.NAL_VPS;

    public static bool IsIdr(this HevcNaluType a)
        => a == HevcNaluType.NAL_IDR_W_RADL
        || a == HevcNaluType.NAL_IDR_N_LP;

    public static bool IsBla(this HevcNaluType a)
        => a == HevcNaluType.NAL_BLA_W_RADL
        || a == HevcNaluType.NAL_BLA_W_LP
        || a == HevcNaluType.NAL_BLA_N_LP;

    public static bool IsNonVclRelevant(this HevcNaluType a)
        => a >= HevcNaluType.NAL_VPS && a <= HevcNaluType.NAL_AUD
        || a == HevcNaluType.NAL_SEI_PREFIX
        || a == HevcNaluType.NAL_SEI_SUFFIX
        || a.IsReservedNonVcl();

    public static bool IsReservedNonVcl(this HevcNaluType a)
        => a >= HevcNaluType.NAL_RSV_NVCL41 && a <= HevcNaluType.NAL_RSV_NVCL44
        || a >= HevcNaluType.NAL_UNSPEC48 && a <= HevcNaluType.NAL_UNSPEC55;

    public static bool IsCoreVclPicture(this HevcNaluType a)
        => a <= HevcNaluType.NAL_RASL_R
        || a >= HevcNaluType.NAL_BLA_W_LP && a <= HevcNaluType.NAL_CRA_NUT;
}
