using System;
using System.Runtime.InteropServices;

namespace Analysis.Bricks
{
	/// <summary>
	/// Entry points of the native Bricks library. Each Create* call builds a processor block from
	/// its option record; the other calls are shared by every block.
	/// </summary>
	internal static unsafe class NativeBridge
	{
		private const string Lib = NativeInterop.NativeLibraryName;

		[DllImport(Lib)] public static extern int CreateBackgroundModel(ref IntPtr handle, BackgroundSettings* options);
		[DllImport(Lib)] public static extern int CreateColorCalculator(ref IntPtr handle, MethodRecord* options);
		[DllImport(Lib)] public static extern int CreateContourCalculator(ref IntPtr handle, ApproximationSettings* options);
		[DllImport(Lib)] public static extern int CreateContourRateCalculator(ref IntPtr handle, ShapeMatchParams* options);
		[DllImport(Lib)] public static extern int CreateContourClusterer(ref IntPtr handle, ScoredValue* options);
		[DllImport(Lib)] public static extern int CreateContourIntersectionProcessor(ref IntPtr handle, IdentityHolder* options);
		[DllImport(Lib)] public static extern int CreateContourMaskProcessor(ref IntPtr handle, WeightedKey* options);
		[DllImport(Lib)] public static extern int CreateFastNlMeansDenoisingFilter(ref IntPtr handle, CoreWrapper* options);
		[DllImport(Lib)] public static extern int CreateImageAbsSubtractor(ref IntPtr handle, OperationType* options);
		[DllImport(Lib)] public static extern int CreateOpticalFlowLineProcessor(ref IntPtr handle, OpticalFlowLineInputData* options);
		[DllImport(Lib)] public static extern int CreateRectExtractor(ref IntPtr handle, ShortScore* options);
		[DllImport(Lib)] public static extern int CreateFloatImageUpdater(ref IntPtr handle, FloatImageUpdaterOptions* options);
		[DllImport(Lib)] public static extern int CreateHogSvmHumanClassifier(ref IntPtr handle, TripleScore* options);

		/// <summary>
		/// Runs the block on one input record; the result record stays allocated until ReleaseResult.
		/// </summary>
		[DllImport(Lib)] public static extern int Process(IntPtr handle, void* input, HandleWrapper** result);
		[DllImport(Lib)] public static extern void ReleaseResult(IntPtr handle, IntPtr result);
		[DllImport(Lib)] public static extern int GetState(IntPtr handle);
		[DllImport(Lib)] public static extern void Release(ref IntPtr handle);

		public static void Check(int code)
		{
			if (code != 0)
				throw new InvalidOperationException("Bricks native call failed with code " + code);
		}
	}
}
