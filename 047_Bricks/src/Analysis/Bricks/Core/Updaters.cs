namespace Analysis.Bricks
{
	/// <summary>
	/// Background model: each processed frame updates the model and the result is the current
	/// background image.
	/// </summary>
	public abstract class Background : Processor<BackgroundSettings, PairRecord, HandlePointer>
	{
		private SafeData<HandlePointer> _result;

		/// <summary>
		/// Processes a frame and keeps its result for GetResult; the previous result is freed.
		/// </summary>
		public void Update(SafeData<PairRecord> data)
		{
			var result = Process(data);
			DisposeResult(_result);
			_result = result;
		}

		/// <summary>The result of the last Update; valid until the next one.</summary>
		public SafeData<HandlePointer> GetResult()
		{
			return _result;
		}

		protected unsafe override SafeData<HandlePointer> ConvertResult(HandleWrapper* resptr)
		{
			return new SafeBackgroundResult(*(HandlePointer*)resptr);
		}
	}

	/// <summary>
	/// Running average of float images; the result is the current averaged image.
	/// </summary>
	public abstract class FloatImageUpdater<TOptions> : Processor<TOptions, DescriptorRecord, MatrixRecord>
		where TOptions : unmanaged
	{
		protected unsafe override SafeData<MatrixRecord> ConvertResult(HandleWrapper* resptr)
		{
			return new SafeFloatImage(*((ReferenceRecord*)resptr)->Reference);
		}
	}
}
