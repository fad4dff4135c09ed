using Dalledor.Verify;
using Recar2.Algorithms;

namespace Recar2.Core
{
	/// <summary>
	/// Состав параметров для создания ProcessUnit
	/// </summary>
	internal sealed class ProcessUnitInitParameters
	{
		/// <summary>
		/// Источник данных
		/// </summary>
		public IVideoChannel VideoChannel { get; }

		/// <summary>
		/// Один из узлов, участвующих в распознавании. Используется для сохранения и передачи статистики
		/// </summary>
		public DecisionHelper DecisionHelper { get; set; }

		/// <summary>
		/// Провайдер моделей
		/// </summary>
		public IModelProvider ModelProvider { get; set; }

		/// <summary>
		/// Провайдер весовых функций стран
		/// </summary>
		public IStencilWeightsProvider StencilWeightsProvider { get; set; }

		/// <summary>
		/// Конфигурация процессорного модуля
		/// </summary>
		public ProcessUnitConfiguration Configuration { get; set; }

		/// <summary>
		/// Параметры управления структурой процессорного модуля
		/// </summary>
		public ProcessRfmUnitFlags Flags { get; set; }

		/// <summary>
		/// Возвращает флаг, установлен ли данный флаг
		/// </summary>
		/// <param name="flag"></param>
		/// <returns></returns>
		public bool HasFlag(ProcessRfmUnitFlags flag)
		{
			// True only when every bit of the flag is set; a zero flag always gives true.
			return (Flags & flag) == flag;
		}

		/// <summary>
		/// Создает экземпляр структуры
		/// </summary>
		/// <param name="videoChannel">Источник данных</param>
		public ProcessUnitInitParameters(IVideoChannel videoChannel)
		{
			// The video channel is the only required value; the other properties may be left null.
			Argument.IsNotNull(videoChannel, nameof(videoChannel));
			VideoChannel = videoChannel;
		}
	}
}
