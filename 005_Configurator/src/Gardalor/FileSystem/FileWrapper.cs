using System.IO;

namespace Gardalor.FileSystem
{
	/// <summary>
	/// Wraps a FileInfo so callers work through IFileWrapper instead of the static File APIs.
	/// </summary>
	internal sealed class FileWrapper : IFileWrapper
	{
		private readonly FileInfo _fileInfo;

	    public string Name => _fileInfo.Name;
		public string FullPath => _fileInfo.FullName;
		/// <summary>
		/// Includes the leading dot, for example ".xml" for "a.xml", and is empty when there is no
		/// extension.
		/// </summary>
		public string Extension => Path.GetExtension(FullPath);
		/// <summary>
		/// FileInfo caches existence when first read, so this can be stale after Delete or
		/// WriteAllText.
		/// </summary>
		public bool IsExist => _fileInfo.Exists;


		private FileWrapper(FileInfo fileInfo)
		{
			this._fileInfo = fileInfo;
		}

		/// <summary>
		/// Инициализация через конструктор.
		/// </summary>
		/// <param name="filePath">Путь к файлу.</param>
		public FileWrapper(string filePath) : this(new FileInfo(filePath))
		{
		}

        /// <summary>
		/// Удаление файла.
		/// </summary>
		public void Delete()
		{
            // File.Delete does not throw when the file is already missing.
            File.Delete(FullPath);
        }
        
        /// <summary>
        /// Попытаться удалить файл.
        /// </summary>
        /// <returns>Успешность операции.</returns>
        public bool TryDelete()
        {
	        return ActionRunner.TryRun(Delete);
        }

		/// <summary>
		/// Записать в файл.
		/// </summary>
		/// <param name="content">Содержимое файла.</param>
		public void WriteAllText(string content)
		{
			// Creates the file or overwrites it completely.
			File.WriteAllText(FullPath, content);
        }

		/// <summary>
		/// Прочитать все строки из файла.
		/// </summary>
		public string[] ReadAllLines()
		{
			return File.ReadAllLines(FullPath);
		}

		/// <summary>
		/// Создать поток для чтения из файла.
		/// </summary>
		public Stream CreateStreamForRead()
		{
			// The caller owns the returned stream and must dispose it; this throws if the file is
			// missing.
			return File.Open(this._fileInfo.FullName, FileMode.Open, FileAccess.Read);
		}
	}
}
