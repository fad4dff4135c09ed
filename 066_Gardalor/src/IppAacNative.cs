/// <summary>
/// Declares Cdecl P/Invoke bindings to a native AAC library, with separate decoder and encoder
/// entry points. decoder_init and encoder_init return an nint handle, and the getframe and finalize
/// calls take an nint of that kind as their first argument. Results come back as int values, while
/// output data is passed back as native pointers and sizes through out parameters, so no managed
/// array is ever filled by these calls.
/// </summary>
public static class IppAacNative
{
    /// <summary>
    /// A bare name without an extension; the runtime applies the platform's file suffix and search
    /// rules when it resolves the library on the first call.
    /// </summary>
    const string LibraryName = "ippAACDecoder";

    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "decoder_init", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern nint decoder_init(Gardalor.Sound.AACFormat format);

    /// <summary>
    /// Returns void, so this call reports no status to the caller.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "decoder_config_to_format", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern void decoder_config_to_format(Gardalor.Sound.AACFormat format, int configData);

    /// <summary>
    /// Takes no decoder handle. It reads inSize bytes at inBuffer and writes outOffset and outSize,
    /// next to an int result.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "decoder_parse_rtp", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int decoder_parse_rtp(nint inBuffer, int inSize, out int outOffset, out int outSize, Gardalor.Sound.AACSDPFields aacSdp);

    /// <summary>
    /// outBuffer receives a native pointer rather than a managed array, so callers read outSize
    /// bytes through that pointer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "decoder_getframe", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int decoder_getframe(nint decoder, nint inBuffer, int inSize, out nint outBuffer, out int outSize);

    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "decoder_finalize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int decoder_finalize(nint decoder);

    /// <summary>
    /// encoder_getframe takes no input length, so inFramesize from this call is the only size the
    /// caller gets for that input.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "encoder_init", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern nint encoder_init(Gardalor.Sound.AACFormat format, out int inFramesize);

    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "encoder_getframe", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int encoder_getframe(nint encoder, nint inBuffer, out nint outBuffer, out int outSize);

    [System.Runtime.InteropServices.DllImport(LibraryName, EntryPoint = "encoder_finalize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int encoder_finalize(nint encoder);
}
