using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using FaceRecognition.Common;
using FaceRecognition.Settings;

/// <summary>
/// Сервис распознавания лиц на основе библиотеки 3DiVi
/// </summary>
internal class FaceRecognitionService : IFaceRecognitionService, IDisposable
{
	/// <summary>
	/// Общий для всех экземпляров сервис библиотеки 3DiVi
	/// </summary>
	private static ThreeDiViService _service;

	/// <summary>
	/// Конфигурация
	/// </summary>
	private FaceSettings _settings;

	/// <summary>
	/// Папка с конфигурационными файлами
	/// </summary>
	private string _configDirectory;

	/// <summary>
	/// Файл, указывающий на расположение библиотеки 3divi
	/// </summary>
	private string _libraryPath;

	/// <summary>
	/// Счётчик для изменяющихся параметров (минимальный и максимальный размер лица), добавляемый к имени конфигурационного файла.
	/// Необходим для предотвращения блокировки файлов в процессе записи.
	/// </summary>
	private static int _configCounter;

	/// <summary>
	/// Признак того, что экземпляр захватил общий сервис
	/// </summary>
	private bool _acquired;

	/// <summary>
	/// Признак доступности модуля
	/// </summary>
	private readonly bool _isAvailable = true;

	/// <summary>
	/// Объект для синхронизации доступа к конфигурационным файлам
	/// </summary>
	private readonly object _configLock = new object();

	/// <summary>
	/// Начальная часть имени конфигурационных файлов
	/// </summary>
	private readonly string _configPrefix = "tmp_config";

	/// <summary>
	/// Ограничения ширины изображения. По умолчанию размер 640 на 480
	/// </summary>
	private int _frameWidth = 640;

	/// <summary>
	/// Ограничения высоты изображения. По умолчанию размер 640 на 480
	/// </summary>
	private int _frameHeight = 480;

	/// <summary>
	/// Признак доступности модуля
	/// </summary>
	public bool IsAvailable()
	{
		return _isAvailable;
	}

	/// <summary>
	/// Создает детектор лиц
	/// </summary>
	public IFaceDetector CreateDetector()
	{
		return new DefaultFaceDetector();
	}

	/// <summary>
	/// Создает объект для сравнения признаков лиц
	/// </summary>
	public IFaceMatcher CreateMatcher()
	{
		return new FaceMatcher();
	}

	/// <summary>
	/// Создает индекс лиц с конфигурацией, соответствующей текущим настройкам
	/// </summary>
	public IFaceIndex CreateIndex()
	{
		// Each index gets its own newly written configuration file.
		return new FaceIndex(CreateConfigFile());
	}

	/// <summary>
	/// Загружает библиотеку, содержащую модуль для поиска лиц
	/// </summary>
	/// <param name="libraryDirectory">Папка со всеми необходимыми библиотеками</param>
	/// <param name="settings">Настройки</param>
	public void ApplySettings(string libraryDirectory, FaceSettings settings)
	{
		_settings = settings;
		// The static lock ensures the shared service is created only once. Paths passed in later
		// calls do not replace the ones it was built with.
		lock (StaticLock)
		{
			_libraryPath = Path.Combine(libraryDirectory, "bin", "facerec.dll");
			_configDirectory = Path.Combine(libraryDirectory, "conf", "facerec");
			if (_service == null)
			{
				_service = new ThreeDiViService(_libraryPath, _configDirectory);
			}
		}
		// Every instance acquires the shared service here and releases it in Dispose, so the two
		// calls must stay paired.
		_service.Acquire();
		_acquired = true;

		var directory = new DirectoryInfo(_configDirectory);
		// Removes every file whose name starts with the prefix, including ones written earlier
		// under other counter values.
		foreach (var file in directory.GetFiles())
		{
			if (file.Name.StartsWith(_configPrefix))
			{
				file.Delete();
			}
		}
	}

	/// <summary>
	/// Устанавливает ограничения ширины и высоты изображения
	/// </summary>
	public void SetFrameSize(int width, int height)
	{
		// The values are not validated and only affect configuration files created after this
		// call.
		_frameWidth = width;
		_frameHeight = height;
	}

	/// <summary>
	/// Освобождает внутренние ресурсы
	/// </summary>
	public void Dispose()
	{
		if (_acquired)
		{
			_acquired = false;
			_service?.Release();
		}
	}

	/// <summary>
	/// Создает конфигурационные файлы для указанной конфигурации
	/// </summary>
	/// <returns>Имя нового файла</returns>
	private string CreateConfigFile()
	{
		var defaultConfig = Path.Combine(_configDirectory, "common_capturer4.xml");
		// The template is checked outside the lock, so a missing file throws before the counter
		// changes.
		if (!File.Exists(defaultConfig))
		{
			throw new FileNotFoundException("Файл конфигурации для модуля лиц 3DiVi не найден.");
		}

		lock (_configLock)
		{
			// Each call gets a new file name, so a file that is already written and in use is
			// never rewritten.
			var configNumber = Interlocked.Increment(ref _configCounter);
			var doc = XDocument.Load(defaultConfig);

			var minsize = doc.Root.Element("min_size");
			if (minsize != null)
			{
				// The minimum face size is a fraction of the shorter frame side, truncated toward
				// zero. For example, 0.1 × min(640, 480) = 48.
				minsize.Value = ((int) (_settings.ChannelSettings.MinFaceSize * Math.Min(_frameWidth, _frameHeight))).ToString();
			}

			var maxsize = doc.Root.Element("max_size");
			if (maxsize != null)
			{
				// The maximum face size is a fraction of the longer frame side. For example, 0.5 ×
				// max(640, 480) = 320.
				maxsize.Value = ((int) (_settings.ChannelSettings.MaxFaceSize * Math.Max(_frameWidth, _frameHeight))).ToString();
			}

			var fileName = string.Format("{0}{1}.xml", _configPrefix, configNumber);
			// UTF8Encoding(false) writes the file without a byte order mark.
			using (var xmlTextWriter = new XmlTextWriter(Path.Combine(_configDirectory, fileName), new UTF8Encoding(false)))
			{
				doc.Save(xmlTextWriter);
			}

			return fileName;
		}
	}

	/// <summary>
	/// Объект для синхронизации доступа к статичным объектам
	/// </summary>
	private static readonly object StaticLock = new object();
}
