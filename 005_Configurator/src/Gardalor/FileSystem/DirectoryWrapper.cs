using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Gardalor.FileSystem
{
	/// <summary>
	/// Wraps a DirectoryInfo so callers work through IDirectoryWrapper instead of the static .NET
	/// directory APIs.
	/// </summary>
	internal class DirectoryWrapper : IDirectoryWrapper
	{
		private readonly DirectoryInfo _directoryInfo;

		/// <summary>
		/// Exists is cached by DirectoryInfo when first read, so it can be stale after Create or
		/// Delete through this wrapper.
		/// </summary>
		public bool IsExist => _directoryInfo.Exists;
		public string Name => _directoryInfo.Name;
		public string FullPath => _directoryInfo.FullName;

		private DirectoryWrapper(DirectoryInfo directoryInfo)
		{
			this._directoryInfo = directoryInfo;
		}

		/// <summary>
		/// Базовый конструктор. Инициализирует объект-обертку для директории.
		/// </summary>
		/// <param name="directoryPath">Путь к директории.</param>
		public DirectoryWrapper(string directoryPath) : this(new DirectoryInfo(directoryPath))
		{
		}

		/// <summary>
		/// Получить список файлов.
		/// </summary>
		public IFileWrapper[] GetFiles()
		{
			return GetFileWrappers(GetFilesPath());
		}

		/// <summary>
		/// Получить список файлов с фильтром.
		/// </summary>
		/// <param name="filter">
		/// Фильтр.
		/// https://docs.microsoft.com/en-us/dotnet/api/system.io.directoryinfo.getfiles
		/// </param>
		public IFileWrapper[] GetFiles(string filter)
		{
			return GetFileWrappers(GetFilesPath(filter));
		}

        /// <summary>
		/// Получить список имен файлов.
		/// </summary>
		public string[] GetFilesPath()
        {
            // Lists only the top level of the directory, not subdirectories, and throws if the
            // directory does not exist.
            return Directory.GetFiles(FullPath);
        }

        /// <summary>
		/// Получить список имен файлов с фильтром.
		/// </summary>
        /// <param name="filter">
		/// Фильтр.
		/// https://docs.microsoft.com/en-us/dotnet/api/system.io.directoryinfo.getfiles
		/// </param>
        public string[] GetFilesPath(string filter)
        {
            // The filter uses Directory.GetFiles wildcard rules, so "*.xml" matches file names
            // such as "a.xml".
            return Directory.GetFiles(FullPath, filter);
        }

        /// <summary>
		/// Создать файл.
		/// Актуально, когда нужно использовать IFileWrapper, понятие которого IoC надо использовать для замены
		/// классов из библиотеки .NET, в данный момент существующий файл использовать не получится.
		/// </summary>
		/// <param name="fileName">Имя файла.</param>
		/// <param name="content">Содержимое файла.</param>
		public IFileWrapper CreateFile(string fileName, string content)
		{
			// A rooted fileName replaces the directory part in Path.Combine, so the file may be
			// written outside this directory.
			var filePath = Path.Combine(_directoryInfo.FullName, fileName);
			// Overwrites any existing file with the same name.
			File.WriteAllText(filePath, content);
			return new FileWrapper(filePath);
		}

        /// <summary>
		/// Получить файл из директории.
		/// </summary>
		/// <param name="fileName">Имя файла.</param>
		public IFileWrapper GetFile(string fileName)
		{
			var filePath = Path.Combine(_directoryInfo.FullName, fileName);
			// The file is not created or checked here; IsExist on the result says whether it is
			// there.
			return new FileWrapper(filePath);
		}

		/// <summary>
		/// Очистить директорию.
		/// </summary>
		public void Clear()
		{
			// Every file gets a delete attempt even when earlier deletes fail, and the failures
			// are collected for the throw below.
			IList<Exception> exceptions = ActionRunner.RunForEach(GetFilesPath(), File.Delete);

			if (exceptions.Count > 0)
			{
				// Subdirectories are left in place, and the directory itself is kept.
				throw new AggregateException("Произошли ошибки во время чистки папки.", exceptions);
			}
		}

		/// <summary>
		/// Удалить директорию.
		/// </summary>
		public void Delete()
		{
            // Recursive delete removes all contents, and it throws if the directory is missing.
            Directory.Delete(FullPath, true);
        }

		/// <summary>
		/// Попытаться очистить директорию.
		/// </summary>
		/// <returns>Успешность операции.</returns>
		public bool TryClear()
		{
			return ActionRunner.TryRun(Clear);
		}

		/// <summary>
		/// Попытаться удалить директорию.
		/// </summary>
		/// <returns>Успешность операции.</returns>
		public bool TryDelete()
		{
			return ActionRunner.TryRun(Delete);
		}

		/// <summary>
		/// Создать Директорию.
		/// </summary>
		public void Create()
		{
			// Does nothing if the directory already exists, and creates any missing parent
			// folders.
			Directory.CreateDirectory(FullPath);
		}

		/// <summary>
		/// Попытаться создать директорию.
		/// </summary>
		/// <returns>Успешность операции.</returns>
		public bool TryCreate()
		{
			return ActionRunner.TryRun(Create);
		}

		/// <summary>
		/// Создать список файлов по указанным путям.
		/// Обертка для кода в классе DirectoryWrapper.GetFiles().
		/// </summary>
		private static IFileWrapper[] GetFileWrappers(IEnumerable<string> filePaths)
		{
			// Builds the array eagerly, so later file system changes do not alter the result.
			return filePaths.Select(s => new FileWrapper(s)).ToArray();
		}
	}
}
