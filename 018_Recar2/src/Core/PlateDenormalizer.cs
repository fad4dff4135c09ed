using System.Collections.Generic;
using System.Linq;
using Recar2.Algorithms;
using Dalledor.Verify;

namespace Recar2.Core
{
	/// <summary>
	/// Класс содержит функционал денормализации распознанных с использованием кириллической модели номеров
	/// для целей представления детектированного номера в виде, принятом для странового ансамбля
	/// </summary>
	internal sealed class PlateDenormalizer
	{
		#region Constructors: PlateDenormalizer

		private readonly IModelProvider _modelProvider;

		/// <summary>
		/// Convenience constructor to initialize the <see cref="PlateDenormalizer"/> class.
		/// </summary>
		/// <param name="modelProvider">The source of models</param>
		public PlateDenormalizer(IModelProvider modelProvider)
		{
			Argument.IsNotNull(modelProvider, nameof(modelProvider));
			_modelProvider = modelProvider;
		}
		#endregion

		#region Public: ConvertToCyrillic

		/// <summary>
		/// Процедура, конвертирующая распознанные номера в номера, принятыя в стране распознавания
		/// </summary>
		/// <param name="plate"></param>
		/// <returns></returns>		
		public Plate ConvertToCyrillic(Plate plate)
		{
			// The model is the first one that owns the plate's stencil; if no model owns it, the
			// plate is returned unchanged.
			var model = _modelProvider.PlateModels.FirstOrDefault(m => m.Stencils.Any(s => s.Id == plate.Stencil));

			// Only the model with id "ru" is converted; plates from other models pass through as
			// they are.
			if (model?.Id == "ru")
			{
				var convertedNumber = ConvertPlateNumber(plate.Number);
				return new Plate(convertedNumber, plate.Stencil, plate.Bounds);
			}
			return plate;
		}

		/// <summary>
		/// Заменяет строку латинского номера на строку кириллического номера
		/// </summary>
		/// <param name="plateNumber">Латинский номер</param>
		/// <returns>Кириллический номер</returns>
		private static string ConvertPlateNumber(string plateNumber)
		{
			// The output has the same length as the input, one character for each character.
			char[] symbols = new char[plateNumber.Length];

			for (int i = 0; i < symbols.Length; i++)
			{
				symbols[i] = ConvertSymbol(plateNumber[i]);
			}

			return new string(symbols);
		}

		/// <summary>
		/// Заменяет латинский символ номера на кириллический, если такая замена необходима
		/// </summary>
		/// <param name="symbol">Латинский символ</param>
		/// <returns>Кириллический символ или исходный латинский символ</returns>
		private static char ConvertSymbol(char symbol)
		{
			// Digits and letters not in the table are kept as they are.
			return ConversionTable.TryGetValue(symbol, out var value) ? value : symbol;
		}
		#endregion

		#region Shared: ConversionTable

		/// <summary>
		/// Таблица конвертированных латинских букв в кириллические символы
		/// </summary>
		private static readonly Dictionary<char, char> ConversionTable = new Dictionary<char, char>
		{
			['A'] = 'а',
			['B'] = 'в',
			['E'] = 'е',
			['K'] = 'к',
			['M'] = 'м',
			['H'] = 'н',
			['O'] = 'о',
			['P'] = 'р',
			['C'] = 'с',
			['T'] = 'т',
			['Y'] = 'у',
			['X'] = 'х',
		};
		#endregion
	}
}
