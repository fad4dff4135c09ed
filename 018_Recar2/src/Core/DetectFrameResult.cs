using Recar2.Algorithms;

namespace Recar2.Core
{
	/// <summary>
	/// Результат вызова <see cref="ProcessUnit.DetectFrame"/>
	/// </summary>
	internal readonly struct DetectFrameResult
	{
		/// <summary>
		/// Текущее состояние детектирования
		/// </summary>
		public DetectResult Result { get; }

		/// <summary>
		/// <c>true</c> если метод не выполнился из-за состояния гонки; иначе <c>false</c>
		/// </summary>
		public bool IsFailed { get; }

		/// <summary>
		/// Создает результат детектирования
		/// </summary>
		/// <param name="result">Текущее состояние детектирования</param>
		public DetectFrameResult(DetectResult result)
		{
			Result = result;
			// A default(DetectFrameResult) also has IsFailed false and Result set to the enum's
			// default value, which need not be NoResult.
			IsFailed = false;
		}

		/// <summary>
		/// Создает результат с установкой признака ошибки результата детектирования
		/// </summary>
		/// <param name="failed"><c>true</c> если метод не выполнился из-за состояния гонки; иначе <c>false</c></param>
		private DetectFrameResult(bool failed)
		{
			Result = DetectResult.NoResult;
			IsFailed = failed;
		}

		/// <summary>
		/// Экземпляр ошибки детектирования
		/// </summary>
		public static DetectFrameResult Failed => new DetectFrameResult(true);
	}
}
