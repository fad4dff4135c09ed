using System.Collections.Generic;
using System.IO;

using Gardalor;
using Gardalor.FileSystem;
using Gardalor.Server;

namespace Configurator.ServerUpdate
{
	/// <summary>
	/// Represents the class to manage all stored update packages.
	/// </summary>
	class UpdatePackagesHolder
	{
		/// <summary>
		/// At most one package per server type; holding a new one replaces the old.
		/// </summary>
		private readonly Dictionary<ServerType, IFileWrapper> _holdedPackages;

		public UpdatePackagesHolder()
		{
			_holdedPackages = new Dictionary<ServerType, IFileWrapper>();
		}

		/// <summary>
		/// Clears already existing update packages.
		/// </summary>
		public void ClearAllPackages()
		{
			_holdedPackages.Clear();
		}

		/// <summary>
		/// Determines whether the update package already exists for the specified <paramref name="serverType"/>.
		/// </summary>
		/// <param name="serverType">
		/// The server type to consult.
		/// </param>
		/// <returns>
		/// true if the update package already exists; otherwise, false.
		/// </returns>
		public bool IsPackageExists(ServerType serverType)
		{
			return _holdedPackages.ContainsKey(serverType);
		}

		/// <summary>
		/// Gets the update packet file for the specified <paramref name="serverType"/>.
		/// </summary>
		/// <param name="serverType">
		/// The server type to get the update package.
		/// </param>
		/// <returns>
		/// The update packet file.
		/// </returns>
		public IFileWrapper GetPackage(ServerType serverType)
		{
			if (!_holdedPackages.ContainsKey(serverType))
			{
				throw new KeyNotFoundException(string.Format("Отсутствует пакет обновления для данного типа сервера. Тип сервера: {0}", serverType));
			}

			return _holdedPackages[serverType];
		}

		/// <summary>
		/// Holds the specified update packet file for the particular <paramref name="serverType"/>".
		/// </summary>
		/// <param name="packageFile">
		/// The update packet file to hold.
		/// </param>
		/// <param name="serverType">
		/// The server type.
		/// </param>
		public void HoldPackage(IFileWrapper packageFile, ServerType serverType)
		{
			// The file must exist at the time it is held; a file removed later is not detected
			// here.
			if (! packageFile.IsExist)
			{
				throw new FileNotFoundException(string.Format("Невозможно запомнить пакет обновления. Файл не найден: {0}", packageFile.FullPath));
			}

			if (_holdedPackages.ContainsKey(serverType))
			{
				_holdedPackages.Remove(serverType);
			}

			_holdedPackages.Add(serverType, packageFile);
		}
	}
}
