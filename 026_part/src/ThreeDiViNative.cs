using System;
using System.Runtime.InteropServices;

/// <summary>
/// Класс для взаимодействия с контейнером сторонних библиотек
/// </summary>
internal static class ThreeDiViNative
{
	/// <summary>
	/// Имя библиотечного контейнера
	/// </summary>
	private const string LibraryName = "ThreeDiVi.Invoke.dll";

	/// <summary>
	/// Инициализация необходимых для работы структур библиотеки 3divi и загрузка модуля обнаружения лиц
	/// </summary>
	/// <param name="p0">Расположение библиотеки</param>
	/// <param name="p1">Расположение конфигурационных файлов</param>
	/// <returns>Код ошибки</returns>
	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "threedivi_init_service")]
	public static extern uint InitService([MarshalAs(UnmanagedType.LPStr)] string p0, [MarshalAs(UnmanagedType.LPStr)] string p1);
	
	/// <summary>
	/// Удаление инициализированного сервиса
	/// </summary>
	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "threedivi_remove_service")]
	public static extern void RemoveService();

	/// <summary>
	/// Создание объекта Capturer для обнаружения лиц. Только после загрузки модуля лиц
	/// </summary>
	/// <param name="p0">Файл с конфигурацией лиц</param>
	/// <param name="p1">Указатель на Capturer</param>
	/// <returns>Код ошибки</returns>
	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "threedivi_create_capturer")]
	public static extern uint CreateCapturer([MarshalAs(UnmanagedType.LPStr)] string p0, out IntPtr p1);

	/// <summary>
	/// Поиск лиц на кадре
	/// </summary>
	/// <param name="p0">Указатель на объект Capturer</param>
	/// <param name="p1">Указатель на кадр</param>
	/// <param name="p4">Указатель на результат поиска лица</param>
	/// <param name="p5">Размер p4 в байтах</param>
	/// <returns>Код ошибки</returns>
	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "threedivi_analyse")]
	public static extern uint Analyse(IntPtr p0, IntPtr p1, [MarshalAs(UnmanagedType.I4)] int p2, [MarshalAs(UnmanagedType.I4)] int p3, out IntPtr p4, out int p5, bool p6);

	/// <summary>
	/// Освобождение экземпляра класса Capturer
	/// </summary>
	/// <param name="p0">Указатель на освобождаемый объект</param>
	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "threedivi_remove_capturer")]
	public static extern void RemoveCapturer(IntPtr p0);

	/// <summary>
	/// Освобождение индекса
	/// </summary>
	/// <param name="p0">Указатель на индекс</param>
	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "threedivi_remove_index")]
	public static extern void RemoveIndex(IntPtr p0);

	/// <summary>
	/// Загрузка индекса
	/// </summary>
	/// <param name="p2">Указатель на индекс</param>
	/// <returns>Код ошибки</returns>
	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "threedivi_load_index")]
	public static extern uint LoadIndex(IntPtr p0, [MarshalAs(UnmanagedType.I4)] int p1, out IntPtr p2);

	/// <summary>
	/// Конвертация индекса в бинарное состояние
	/// </summary>
	/// <param name="p0">Указатель на индекс</param>
	/// <param name="p1">Функция выделения памяти под бинарный индекс</param>
	/// <returns>Код ошибки</returns>
	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "threedivi_save_index")]
	public static extern uint SaveIndex(IntPtr p0, AllocationDelegate p1);

	/// <summary>
	/// Сравнение двух лиц
	/// </summary>
	/// <param name="p0">Указатель на первый индекс</param>
	/// <param name="p1">Указатель на второй индекс</param>
	/// <param name="p2">Результат сравнения</param>
	/// <returns>Код ошибки</returns>
	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "threedivi_compare_indexes")]
	public static extern uint CompareIndexes(IntPtr p0, IntPtr p1, out double p2);

	/// <summary>
	/// Выделение нативной памяти под бинарный индекс лица
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr AllocationDelegate(int size);
}
