using System;
using System.Runtime.InteropServices;

namespace Gardalor.GUI.Sound
{
    // The system's wave-in / wave-out structures (WAVEFORMATEX for 16-bit PCM, WAVEHDR), shared by the microphone's
    // sender (OutputSoundTransmitter) and the viewers' sound player (LiveSoundPlayer).

    [StructLayout(LayoutKind.Sequential)]
    internal struct WaveFormat
    {
        public short FormatTag;
        public short Channels;
        public int SamplesPerSec;
        public int AvgBytesPerSec;
        public short BlockAlign;
        public short BitsPerSample;
        public short Size;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct WaveHeader
    {
        public IntPtr Data;
        public int BufferLength;
        public int BytesRecorded;
        public IntPtr User;
        public int Flags;
        public int Loops;
        public IntPtr Next;
        public IntPtr Reserved;
    }
}
