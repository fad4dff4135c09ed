/*
 * Classifies HEVC NAL unit types into groups by comparing enum values. Most checks use ranges that
 * depend on the enum's numeric order, while the IDR and BLA checks compare exact values.
 * IsParameterSetOrSeiOrKnownNonVcl falls back to IsReservedOrUnspecifiedNonVcl, so reserved and
 * unspecified non-VCL types also count as known non-VCL.
 */
namespace Basic.Parsing.ContentLevel.HEVC
{
    static class HevcNaluTypeExtensions
    {
        public static bool IsVclIrapOrReserved(this HevcNaluType a)
        {
            // Relies on the enum's numeric order, with the lower bound inclusive and the upper bound
            // exclusive, so every value from NAL_BLA_W_LP up to but not including NAL_VPS matches.
            return a >= HevcNaluType.NAL_BLA_W_LP && a < HevcNaluType.NAL_VPS;
        }

        public static bool IsIdr(this HevcNaluType a)
        {
            return a == HevcNaluType.NAL_IDR_W_RADL || a == HevcNaluType.NAL_IDR_N_LP;
        }

        public static bool IsBla(this HevcNaluType a)
        {
            return a == HevcNaluType.NAL_BLA_W_RADL || a == HevcNaluType.NAL_BLA_W_LP || a == HevcNaluType.NAL_BLA_N_LP;
        }

        public static bool IsParameterSetOrSeiOrKnownNonVcl(this HevcNaluType a)
        {
            // Because && binds tighter than ||, this reads as the inclusive NAL_VPS to NAL_AUD
            // range, or either SEI type.
            if (a >= HevcNaluType.NAL_VPS && a <= HevcNaluType.NAL_AUD || a == HevcNaluType.NAL_SEI_PREFIX ||
                a == HevcNaluType.NAL_SEI_SUFFIX)
            {
                return true;
            }

            return IsReservedOrUnspecifiedNonVcl(a);
        }

        public static bool IsReservedOrUnspecifiedNonVcl(this HevcNaluType a)
        {
            // Both ranges include their end values, and any value in the gap between them returns
            // false.
            return a >= HevcNaluType.NAL_RSV_NVCL41 && a <= HevcNaluType.NAL_RSV_NVCL44 ||
                   a >= HevcNaluType.NAL_UNSPEC48 && a <= HevcNaluType.NAL_UNSPEC55;
        }

        public static bool IsCodedSlice(this HevcNaluType a)
        {
            // This matches every value up to and including NAL_RASL_R, plus the inclusive
            // NAL_BLA_W_LP to NAL_CRA range. Values after NAL_RASL_R but before NAL_BLA_W_LP
            // return false, and so do values after NAL_CRA.
            return a <= HevcNaluType.NAL_RASL_R || a >= HevcNaluType.NAL_BLA_W_LP && a <= HevcNaluType.NAL_CRA;
        }
    }
}
