using Basic.Parsing.ContentLevel.HEVC;

/// <summary>
/// Classifies HEVC NAL unit types by comparing enum values, so each range check depends on
/// HevcNaluType's declaration order.
/// </summary>
internal static class NaluTypeExtensions
{
    /// <summary>
    /// Both bounds are inclusive, and every type declared between them matches.
    /// </summary>
    public static bool IsIrapOrVpsRange(this HevcNaluType a) => a >= HevcNaluType.NAL_BLA_W_LP && a <= HevcNaluType.NAL_VPS;

    public static bool IsIdr(this HevcNaluType a) => a == HevcNaluType.NAL_IDR_W_RADL || a == HevcNaluType.NAL_IDR_N_LP;

    public static bool IsBla(this HevcNaluType a) => a == HevcNaluType.NAL_BLA_W_RADL || a == HevcNaluType.NAL_BLA_W_LP || a == HevcNaluType.NAL_BLA_N_LP;

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this matches the range, either SEI type, or a reserved
    /// type.
    /// </summary>
    public static bool IsNonVclUnit(this HevcNaluType a) => a >= HevcNaluType.NAL_VPS && a <= HevcNaluType.NAL_ACCESS_UNIT_DELIMITER || a == HevcNaluType.NAL_SEI_PREFIX || a == HevcNaluType.NAL_SEI_SUFFIX || IsReservedNonVcl(a);

    public static bool IsReservedNonVcl(this HevcNaluType a) => a >= HevcNaluType.NAL_RESERVED_VCL41 && a <= HevcNaluType.NAL_RESERVED_VCL44 || a >= HevcNaluType.NAL_UNSPEC48 && a <= HevcNaluType.NAL_UNSPEC55;

    /// <summary>
    /// Matches every type declared at or before RASL_R, plus the BLA_W_LP to CRA_NUT range.
    /// </summary>
    public static bool IsKnownSliceType(this HevcNaluType a) => a <= HevcNaluType.NAL_RASL_R || a >= HevcNaluType.NAL_BLA_W_LP && a <= HevcNaluType.NAL_CRA_NUT;
}
