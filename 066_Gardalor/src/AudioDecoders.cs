/*
 * Declares cdecl entry points into two native libraries: one decodes MP3, the other decodes and
 * encodes speech codecs. Each side follows one cycle. Init returns an opaque handle. Getframe is
 * called with that handle plus an input pointer and length, and reports its output through out
 * parameters. Finalize takes the handle back.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Decoders.PlatformInvoke;
using Gardalor.Frames.Sound;

/// <summary>MP3 декодер.</summary>
public static class IppMp3DecoderNative
{
    /// <summary>
    /// Base library name; the runtime maps it to a platform file when the first of these functions
    /// is called.
    /// </summary>
    private const string DllName = "ippMP3Decoder";

    [DllImport(DllName, EntryPoint = "decoder_init", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr decoder_init();

    /// <summary>
    /// outData arrives as a raw IntPtr, so callers copy outDataLength bytes themselves; this MP3
    /// variant also reports channel count, bits per sample and frequency.
    /// </summary>
    [DllImport(DllName, EntryPoint = "decoder_getframe", CallingConvention = CallingConvention.Cdecl)]
    public static extern int decoder_getframe(IntPtr handle, IntPtr data, int dataLength, out IntPtr outData, out int outDataLength, out int numChannels, out int bitsPerSample, out int frequency);

    [DllImport(DllName, EntryPoint = "decoder_finalize", CallingConvention = CallingConvention.Cdecl)]
    public static extern int decoder_finalize(IntPtr handle);
} //class IppMp3DecoderNative

/// <summary>G.7*** декодер.</summary>
public static class IppSpeechDecoderNative
{
    private const string DllName = "ippSpeechDecoder";

    [DllImport(DllName, EntryPoint = "decoder_init", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr decoder_init(GStandart type, int sample, int compression, GBitOrder bitOrder);

    [DllImport(DllName, EntryPoint = "decoder_getframe", CallingConvention = CallingConvention.Cdecl)]
    public static extern int decoder_getframe(IntPtr handle, IntPtr data, int dataLength, out IntPtr outData, out int outDataLength);

    [DllImport(DllName, EntryPoint = "decoder_finalize", CallingConvention = CallingConvention.Cdecl)]
    public static extern int decoder_finalize(IntPtr handle);


    [DllImport(DllName, EntryPoint = "encoder_init", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr encoder_init(GStandart type, int sample, GBitOrder bitOrder);

    [DllImport(DllName, EntryPoint = "encoder_getframe", CallingConvention = CallingConvention.Cdecl)]
    public static extern int encoder_getframe(IntPtr handle, IntPtr data, int dataLength, out IntPtr outData, out int outDataLength);

    [DllImport(DllName, EntryPoint = "encoder_finalize", CallingConvention = CallingConvention.Cdecl)]
    public static extern int encoder_finalize(IntPtr handle);
} //class IppSpeechDecoderNative
