/*
 * Provides a hand-run test entry point for the HLS writing pieces, and a logger that writes every
 * message to one shared HLS log with a prefix. DebugTest picks one test by number and builds the
 * objects it needs, mostly with null or empty arguments. Only the first case passes real paths,
 * which it marshals to native ANSI strings for a native call.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;
using TalroRel.Hls.FFmpeg;
using TalroRel.Hls.FFmpeg.Interop;

namespace TalroRel.Hls
{
    [Obsolete("24.10.2014", false)]
    class DebugTestHlsWriter
    {
        /// <summary>
        /// args must hold at least two entries: the input path, then the output path. i selects the
        /// test, and any value outside 1 to 5 does nothing. Case 4 always receives an empty byte
        /// array.
        /// </summary>
        internal static void DebugTest(string[] args, int i = 1)
        {
            var inputFilePath = args[0];
            var outputFilePath = args[1];
            var inputFileArray = new Byte[0];
            switch (i)
            {
                case 1:
                    var callback = new HlsResultTest();
                    var storage = new Utils.HlsTimeStampStorage(30.0);
                    // The fabric gets a result callback and a timestamp store, and its native
                    // pointer then goes to the native side together with both paths.
                    var fabric = new CustomIoFabric(callback, outputFilePath, storage);
                    TestInternalFfmpegApi(inputFilePath, outputFilePath, fabric);
                    break;
                case 2:
                    TestCustomIoFabric();
                    break;
                case 3:
                    TestCutomIoMemoryStreamWriter();
                    break;
                case 4:
                    TestCustomIoMemoryReader(inputFileArray);
                    break;
                case 5:
                    TestCustomIoFileStreamReader(inputFilePath);
                    break;

            }

        }

        private static void TestCustomIoMemoryReader(byte[] inputFileArray)
        {
            using (var reader = new CustomMemoryReader(IntPtr.Zero, null, inputFileArray, string.Empty))
            {
                reader.SelfTestRead();
            }
        }

        private static void TestCustomIoFileStreamReader(string inputFilePath)
        {
            using (var reader = new CustomIoFileStream(IntPtr.Zero, null, 0, inputFilePath, string.Empty))
            {
                reader.SelfTestRead();
            }
        }

        private static void TestCutomIoMemoryStreamWriter()
        {
            using (var writer = new CustomIoMemoryWriter(IntPtr.Zero, null, string.Empty, IoType.Misc))
            {
                writer.SelfTestWrite();
            }
        }

        private static void TestCustomIoFabric()
        {
            using (var fabric = new CustomIoFabric(null, "balabla.m3u8", null))
            {
                fabric.TestFabric();
            }
        }

        private static void TestInternalFfmpegApi(string inputFilePath, string outputFilePath, CustomIoFabric fabric)
        {
            // Each pointer starts at IntPtr.Zero and has its own finally block, so the input
            // string is released even when allocating or passing the output string throws.
            var inputPathPtr = IntPtr.Zero;

            try
            {
                inputPathPtr = Marshal.StringToHGlobalAnsi(inputFilePath);
                var outputPathPtr = IntPtr.Zero;
                try
                {
                    outputPathPtr = Marshal.StringToHGlobalAnsi(outputFilePath);

                    Testff.SetAnsiString(fabric.GetCustomIoFabricPtr(), inputPathPtr, outputPathPtr);
                }
                finally
                {
                    Marshal.FreeHGlobal(outputPathPtr);
                }
            }
            finally
            {
                
                Marshal.FreeHGlobal(inputPathPtr);
            }
        }
    }
    
    class HlsLogger
    {
        /// <summary>
        /// Read once when the type is initialized, so a later change to the system log setting does
        /// not affect DebugLogInfo.
        /// </summary>
        public static readonly bool NeedDeepLog = SysLog.IsSystemLogEnabled();
        static readonly IMcLogger HlsRequestLogger = SysLog.GetLogger("HlsWork");

        public string LogPrefix { get; set; }

        public void LogInfo(string format, params object[] args)
        {
            // The prefix goes on its own line above the formatted text; string.Format throws if
            // format refers to more arguments than were passed.
            HlsRequestLogger.LogInfo(LogPrefix + Environment.NewLine + string.Format(format, args));
        }

        public void DebugLogInfo(string format, params object[] args)
        {
            if (NeedDeepLog)
                LogInfo(format, args);
        }

        internal static void LogException(Exception ex, string info)
        {
            HlsRequestLogger.LogException(ex, info);
        }
    }
}
