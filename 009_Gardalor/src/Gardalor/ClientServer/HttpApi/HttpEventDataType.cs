namespace Gardalor.ClientServer.HttpApi
{
	/// <summary>
	/// Типы данных, возвращаемых события.
	/// </summary>
	public enum HttpEventDataType
	{
		/// <summary>
		/// Примитивный тип, не требующий преобразований при формировании ответа.
		/// </summary>
		Primitive,

		/// <summary>
		/// Дата/время.
		/// </summary>
		DateTime,

		/// <summary>
		/// Текст переменной длины.
		/// </summary>
		VarChar,

		/// <summary>
		/// Тип, содержащий бинарные данные.
		/// </summary>
		Blob,

		/// <summary>
		/// Строка.
		/// </summary>
		String,

		/// <summary>
		/// Guid.
		/// </summary>
		Guid,

		/// <summary>
		/// Коллекция перечисления.
		/// </summary>
		EnumCollection,

		/// <summary>
		/// Отметка времени события.
		/// </summary>
		TimeStamp,

		/// <summary>
		/// Тип данных не определён.
		/// </summary>
		Unknow,
	}
}
