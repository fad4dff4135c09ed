/*
 * Runs one image-decoding session between processes. Compressed frames arrive on a named reading
 * shared buffer, pass through a native JPEG decoder, and leave on a named writing buffer. Run
 * opens both buffers, creates the native decoder and starts a background thread. Dispose stops
 * that thread first and only then releases the buffers and the decoder, since the thread uses all
 * of them. The decoder state lives in one struct field that Run, the thread and Dispose each pass
 * by reference to the native entry points. Each output frame is an 8-byte width/height header
 * followed by pixel data sized by AllocInternalBuffer.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using EvtaVel.CrossProcessSync;
using ElvoVan.Common;

namespace EvtaVel.Session
{
    public class DominationSession : SessionBase
    {
        /// <summary>
        /// Colour-space codes exchanged with the native decoder; the numeric values are sent as
        /// they stand, so they must not be renumbered.
        /// </summary>
        public enum JColorSpace
        {
            JcsUnknown = 0,	/* error/unspecified */
            JcsGrayscale = 1,	/* monochrome */
            JcsRgb = 2,	/* red/green/blue */
            JcsYuvh2V2 = 3,
            JcsYuvh2V1 = 4,
            JcsIyuv = 5
        };

        /// <summary>
        /// Mirrors the native decoder's parameter block and is passed by reference to every entry
        /// point, so field order and types must stay as declared. The pointer fields are valid only
        /// while the managed arrays they point into are pinned in DecoderFunc.
        /// </summary>
        public struct DomCx12DecompressStruct
        {
            private int cinfo;

            public unsafe void* input_buf;

            public int datasize;

            public unsafe void* output_buf;

            public int image_width;
            public int image_height;
            public JColorSpace jpeg_color_space;

            public JColorSpace out_color_space;

            public double output_gamma;

            public sbyte brightness;
            public sbyte contrast;

            public int output_width;
            public int output_height;
            private byte smooth;

            public unsafe int* gistogram;

            public unsafe byte* motionGraph;
        } ;

        #region Constants

        /// <summary>
        /// Neutral picture adjustments written into the decoder parameters before every frame.
        /// </summary>
        private const sbyte ContrastDefault = 0;
        private const sbyte BrightnessDefault = 0;

        private const double GammaDefault = 1.0;

        #endregion

        #region Variables
        private Thread _decoderThread;
        private readonly IMcLogger _logger;

        /// <summary>
        /// Capacities of the input and output shared buffers, 2 MiB and 3 MiB. A 1920x1080 YUV h2v2
        /// frame needs 3,110,408 bytes with its header, which fits under the output limit.
        /// </summary>
        private const int MaxInputBufferSize = 2097152;
        private const int MaxOutputBufferSize = 3145728;

        private SharedBuffer<byte[]> _inputSharedFrameBuffer;
        private SharedBuffer<byte[]> _outputSharedFrameBuffer;

        private Guid _sessionId;

        /// <summary>
        /// Native decoder state, created in Run and freed in Dispose. It is kept as a field so
        /// values the native code writes, such as image width and height after ReadHeader, stay
        /// visible to the managed side.
        /// </summary>
        private DomCx12DecompressStruct _decompressInfo;
        private const string JpegLibName = "jpeglib.dll";

        [DllImport(JpegLibName, EntryPoint = "j_create")]
        private static extern int CreateDecoder(ref DomCx12DecompressStruct decompressInfo);

        [DllImport(JpegLibName, EntryPoint = "j_free")]
        private static extern int FreeDecoder(ref DomCx12DecompressStruct decompressInfo);

        [DllImport(JpegLibName, EntryPoint = "j_header")]
        private static extern int ReadHeader(ref DomCx12DecompressStruct decompressInfo);

        [DllImport(JpegLibName, EntryPoint = "j_output")]
        private static extern int DecodeToOutput(ref DomCx12DecompressStruct decompressInfo);

        /// <summary>
        /// Reused output frame; it only grows, so after a larger frame it can be longer than the
        /// current frame needs.
        /// </summary>
        private byte[] _outputBuffer;
        #endregion

        #region Supported methods

        /// <summary>
        /// Only records the id and gets the logger; buffers, decoder and thread are created later
        /// by Run.
        /// </summary>
        public DominationSession(Guid id)
        {
            _sessionId = id;
            CynobexLogMgr.CreateLogger("DominationErrors");
            _logger = CynobexLogMgr.GetLogger("DominationErrors");
        }

        /// <summary>
        /// Decoder thread body: blocks for the next compressed frame, decodes it and publishes the
        /// result, one frame per loop.
        /// </summary>
        private unsafe void DecoderFunc()
        {
            try
            {
                while (true)
                {
                    byte[] jpgFrame;
                    // Returns the number of bytes received, which becomes datasize. This blocking
                    // read sits outside the inner try, so an interrupt or abort here reaches the
                    // outer handlers and ends the thread.
                    int buffi = _inputSharedFrameBuffer.ReadBytes(out jpgFrame, -1);

                    try
                    {
                        // Pinning keeps the array from moving while the native decoder holds its
                        // address in input_buf.
                        fixed (void* jpgFrameptr = jpgFrame)
                        {
                            _decompressInfo.input_buf = jpgFrameptr;
                            _decompressInfo.datasize = buffi;

                            // Parses the frame header so image_width and image_height are filled
                            // before the output buffer is sized.
                            if (ReadHeader(ref _decompressInfo) < 0)
                            {
                                throw new Exception("5BE496C1-07B4-479D-8D90-04787D6DCAB9");
                            }

                            int outWidth = _decompressInfo.image_width;
                            int outHeight = _decompressInfo.image_height;

                            // Sizes for YUV h2v2 because that is the colour space requested from
                            // the decoder below. A non-positive size or arithmetic overflow throws
                            // and is logged by the per-frame handler.
                            AllocInternalBuffer(outWidth, outHeight, JColorSpace.JcsYuvh2V2);

                            // Stores width then height as 4-byte integers in native byte order at
                            // offsets 0 and 4. For example, 640x480 gives 80 02 00 00 then E0 01
                            // 00 00 on a little-endian machine.
                            byte[] o1 = BitConverter.GetBytes(outWidth);
                            Buffer.BlockCopy(o1, 0, _outputBuffer, 0, o1.Length);
                            o1 = BitConverter.GetBytes(outHeight);
                            Buffer.BlockCopy(o1, 0, _outputBuffer, o1.Length, o1.Length);


                            fixed (void* outBufPtr = _outputBuffer)
                            {
                                // The decoder writes pixels after the 8-byte header, so the header
                                // is not overwritten.
                                _decompressInfo.output_buf = (byte*) outBufPtr + 2 * sizeof (Int32);
                                _decompressInfo.out_color_space = JColorSpace.JcsYuvh2V2;
							
                                _decompressInfo.brightness = BrightnessDefault;
                                _decompressInfo.contrast = ContrastDefault;
                                _decompressInfo.output_gamma = GammaDefault;
						
                                _decompressInfo.gistogram = null;

                                // Unlike ReadHeader, where only a negative result fails, any
                                // non-zero result counts as failure here.
                                if (DecodeToOutput(ref _decompressInfo) != 0)
                                {
                                    throw new Exception("7EAA4DBC-5907-4B39-9A9C-9201F4892A31");
                                }
                            }
                        }

                        // Sends the whole array length, which after a larger earlier frame
                        // includes bytes beyond the current frame.
                        _outputSharedFrameBuffer.WriteBytes(_outputBuffer, 0, _outputBuffer.Length, 15000);
                    }
                    catch (ThreadInterruptedException)
                    {
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // Any other failure for one frame is logged and the loop moves on to the
                        // next frame. An abort caught above is re-raised by the runtime at the end
                        // of its catch block, so it still leaves the loop.
                        _logger.LogInfoException(ex, "5DFE4214-E34C-4777-93C2-3DDC55DE0D3D");
                    }
                }
            }
            catch (ThreadInterruptedException)
            {
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Failures outside per-frame processing are logged and end the thread.
                _logger.LogException(ex, "B41FC099-DB87-47D9-8D7B-188D1207BCF6");
            }
        }

        /// <summary>
        /// The _r buffer carries input to this session and _w carries its output. Both names are
        /// derived from the session id in N format (32 hex digits, no hyphens).
        /// </summary>
        public override void Run()
        {
            _inputSharedFrameBuffer = new SharedBuffer<byte[]>(
                "McInvokeSession_" + _sessionId.ToString("N") + "_r",
                SharedBufferDirection.Reading,
                MaxInputBufferSize);
            _outputSharedFrameBuffer =
                new SharedBuffer<byte[]>(
                    "McInvokeSession_" + _sessionId.ToString("N") + "_w",
                    SharedBufferDirection.Writing,
                    MaxOutputBufferSize);

            // The decoder must exist before the thread starts, because the thread's first
            // ReadHeader uses it. A failure throws before any thread is created, leaving the
            // opened buffers for Dispose.
            if (CreateDecoder(ref _decompressInfo) < 0)
            {
                throw new Exception("Ошибка создания декодера");
            }

            // Background, so it does not keep the process alive.
            _decoderThread = new Thread(DecoderFunc, GardalorCommon.ThreadStackSize) { IsBackground = true };
            _decoderThread.Start();
        }

        #endregion

        /// <summary>
        /// The thread and buffer fields are checked and nulled, so a second call skips them.
        /// </summary>
        public override void Dispose()
        {
            if (_decoderThread != null)
            {
                GardalorCommon.SleepInterruptAndAbort(_decoderThread);

                // If the join times out, the failure is only logged and cleanup of the buffers and
                // decoder continues anyway.
                if (!_decoderThread.Join(15000))
                {
                    _logger.LogError("Не удалось уничтожить поток сессии");
                }
                _decoderThread = null;
            }

            if (_inputSharedFrameBuffer != null)
            {
                _inputSharedFrameBuffer.Dispose();
                _inputSharedFrameBuffer = null;
            }

            if (_outputSharedFrameBuffer != null)
            {
                _outputSharedFrameBuffer.Dispose();
                _outputSharedFrameBuffer = null;
            }

            try
            {
                // A negative result is turned into an exception and logged here, so Dispose does
                // not throw for a failed release.
                if (FreeDecoder(ref _decompressInfo) < 0)
                {
                    throw new Exception("Ошибка освобождения декодера");
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "ZB9DCB69-AZ09-454E-867E-4718C2B89775");
            }
            _outputBuffer = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Ensures _outputBuffer holds an 8-byte header plus one frame of the given colour space,
        /// reallocating only when the current array is too small.
        /// </summary>
        private void AllocInternalBuffer(int width, int height, JColorSpace colorSpace)
        {
            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width");
            }
            if (height <= 0)
            {
                throw new ArgumentOutOfRangeException("height");
            }

            // Checked so that an oversized width*height throws OverflowException instead of
            // wrapping to a small size.
            checked
            {
                int size = width * height;

                if (colorSpace == JColorSpace.JcsRgb)
                {
                    // Four bytes per pixel.
                    size = size * 4;
                }
                else if (colorSpace == JColorSpace.JcsYuvh2V2  || colorSpace == JColorSpace.JcsIyuv)
                {
                    // 1.5 bytes per pixel: a full-size luma plane plus two chroma planes at a
                    // quarter size each. 640x480 gives 307200 + 153600 = 460800 bytes.
                    size = size + size / 2;
                }
                else if (colorSpace == JColorSpace.JcsYuvh2V1)
                {
                    // Two bytes per pixel, matching chroma halved horizontally only.
                    size = size * 2;
                }
                else if (colorSpace == JColorSpace.JcsGrayscale)
                {
                    
                }
                else
                {
                    // Unknown or unspecified colour spaces fall back to four bytes per pixel;
                    // grayscale above keeps one byte per pixel.
                    size = size * 4;
                }

                // Adds room for the width and height header; 640x480 YUV h2v2 totals 460808 bytes.
                int totalSize = size + 2 * sizeof(Int32);

                if (_outputBuffer == null || _outputBuffer.Length < totalSize)
                {
                    _outputBuffer = new byte[totalSize];
                }
            }
        }

    }
}
