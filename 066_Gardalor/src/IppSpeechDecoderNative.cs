/*
 * P/Invoke bindings to the native ippSpeechDecoder library, all using the cdecl calling
 * convention. The decoder and encoder follow the same pattern. An init call returns an opaque
 * native handle. A getframe call takes that handle with an unmanaged input pointer and byte
 * length, returns output as a pointer and a length through out parameters, and returns an int
 * status. A finalize call takes the handle at the end.
 */
using System;
using System.Runtime.InteropServices;

using Gardalor.Decoders.PlatformInvoke;
using Gardalor.Frames.Sound;

public static class IppSpeechDecoderNative
{
    /// <summary>
    /// The name has no extension, so the runtime adds the platform's library suffix when it loads
    /// the file.
    /// </summary>
    private const string DllName = "ippSpeechDecoder";

    /// <summary>
    /// Unlike encoder_init, decoder_init also takes an int flags argument.
    /// </summary>
    [DllImport(DllName, EntryPoint = "decoder_init", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr decoder_init(GStandart standard, int rate, int flags, GBitOrder bitOrder);

    [DllImport(DllName, EntryPoint = "decoder_getframe", CallingConvention = CallingConvention.Cdecl)]
    public static extern int decoder_getframe(IntPtr decoder, IntPtr input, int inputLength, out IntPtr output, out int outputLength);

    [DllImport(DllName, EntryPoint = "decoder_finalize", CallingConvention = CallingConvention.Cdecl)]
    public static extern int decoder_finalize(IntPtr decoder);

    [DllImport(DllName, EntryPoint = "encoder_init", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr encoder_init(GStandart standard, int rate, GBitOrder bitOrder);

    [DllImport(DllName, EntryPoint = "encoder_getframe", CallingConvention = CallingConvention.Cdecl)]
    public static extern int encoder_getframe(IntPtr encoder, IntPtr input, int inputLength, out IntPtr output, out int outputLength);

    [DllImport(DllName, EntryPoint = "encoder_finalize", CallingConvention = CallingConvention.Cdecl)]
    public static extern int encoder_finalize(IntPtr encoder);
}
