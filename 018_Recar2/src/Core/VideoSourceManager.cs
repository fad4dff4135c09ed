using System;
using System.Collections.Generic;
using System.Linq;

using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Diagnostics.Logs;
using Dalledor.Localization;
using Dalledor.Storage;
using Dalledor.Video;

using Recar2.Algorithms;
using Recar2.Core.Properties;

namespace Recar2.Core
{
	/// <summary>
	/// Информация, характеризующая конкретный источник видеоданных.
	/// </summary>
	public sealed class VideoSourceInfo
	{
		/// <summary>
		/// Получает провайдер видеоисточника.
		/// </summary>
		public IVideoSourceProvider Provider { get; }

		/// <summary>
		/// The name, description and category are held as string sources rather than strings, so
		/// localized values are read again on each access.
		/// </summary>
		private IStringSource DisplayNameSource { get; }

		private IStringSource DescriptionSource { get; }

		private IStringSource CategoryNameSource { get; }

		/// <summary>
		/// Получает читаемое наименование видеоисточника.
		/// </summary>
		public string DisplayName => DisplayNameSource.Value;

		/// <summary>
		/// Получает наименование категории.
		/// </summary>
		public string CategoryName => CategoryNameSource.Value;

		/// <summary>
		/// Получает описание видеоисточника.
		/// </summary>
		public string Description => DescriptionSource.Value;

		internal StreamCaptureMethodMetadata StreamCaptureMethodMetadata { get; }

		/// <summary>
		/// Получает значение, указывающее, является ли видеоисточник продвинутым.
		/// </summary>
		public bool IsAdvanced { get; }


		/// <summary>
		/// Создает новый объект класса <see cref="VideoSourceInfo"/>.
		/// </summary>
		/// <param name="provider">Провайдер видеоисточника.</param>
		/// <param name="displayName">Отображаемое имя видеоисточника.</param>
		/// <param name="categoryName">Имя категории.</param>
		/// <param name="isAdvanced">Значение, указывающее, является ли видеоисточник продвинутым.</param>
		[Obsolete]
		public VideoSourceInfo(IVideoSourceProvider provider, string displayName = null, string categoryName = null, bool isAdvanced = false)
		{
			// This overload wraps plain strings. It leaves StreamCaptureMethodMetadata null, and
			// the category is null when none is given.
			Verify.Argument.IsNotNull(provider, "provider");

			Provider = provider;
			IsAdvanced = isAdvanced;
			DisplayNameSource = displayName != null ? new ConstantString(displayName) : new ConstantString(provider.Name);
			DescriptionSource = new ConstantString(Provider.Description);
			CategoryNameSource = new ConstantString(categoryName);
		}

		/// <summary>
		/// Создает новый объект класса <see cref="VideoSourceInfo"/>.
		/// </summary>
		/// <param name="provider">Провайдер видеоисточника.</param>
		/// <param name="metadata">Метаданные.</param>
		public VideoSourceInfo(IVideoSourceProvider provider, VideoSourceProviderMetadata metadata)
		{
			Verify.Argument.IsNotNull(provider, "provider");
			Verify.Argument.IsNotNull(metadata, "metadata");

			Provider = provider;
			IsAdvanced = metadata.IsAdvanced;
			// Each string source missing from the metadata falls back to the provider's own Name
			// or Description. A missing category falls back to a null constant.
			DisplayNameSource = metadata.DisplayNameSource ?? new ConstantString(provider.Name);
			DescriptionSource = metadata.DescriptionSource ?? new ConstantString(provider.Description);
			CategoryNameSource = metadata.CategoryNameSource ?? new ConstantString(null);
			StreamCaptureMethodMetadata = metadata.StreamCaptureMethodMetadata;
		}

		/// <summary>
		/// Возвращает строковое представление экземпляра <see cref="VideoSourceInfo"/>.
		/// </summary>
		/// <returns>Строковое представление экземпляра <see cref="VideoSourceInfo"/>.</returns>
		public override string ToString()
		{
			return string.Format("{0} : {1}", Provider.GetType().Name, DisplayName);
		}
	}

	/// <summary>
	/// Предоставляет доступ к источникам видеоданных.
	/// </summary>
	public sealed class VideoSourceManager : IDisposable
	{
		/// <summary>
		/// Failures of individual providers during Dispose are logged here rather than thrown.
		/// </summary>
		private static readonly ILog Log = LogManager.GetLog(typeof(VideoSourceManager));

		private readonly LinkedList<VideoSourceInfo> _videoSourcesInfo;

		/// <summary>
		/// The static constructor runs before any instance is created. Locale data from this
		/// assembly is therefore loaded before CreateDefaultVideoSource builds its localized name
		/// and description.
		/// </summary>
		static VideoSourceManager()
		{
			Locales.LoadFromAssembly(typeof(VideoSourceManager).Assembly);
		}

		/// <summary>
		/// Получает информацию о доступных видеоисточниках.
		/// </summary>
		public IEnumerable<VideoSourceInfo> VideoSources => _videoSourcesInfo.OrderBy(vsi => vsi.DisplayName);

		/// <summary>
		/// Получает видеоисточник, не содержащий данных.
		/// </summary>
		public VideoSourceInfo DefaultVideoSource { get; }

		/// <summary>
		/// Получает значение, указывающее, уничтожен ли данный экземпляр <see cref="VideoSourceManager"/>.
		/// </summary>
		public bool IsDisposed { get; private set; }

		internal VideoSourceManager()
		{
			_videoSourcesInfo = new LinkedList<VideoSourceInfo>();
			// The "no video" source is always registered first, and is present even if no other
			// provider is ever added.
			_videoSourcesInfo.AddLast(DefaultVideoSource = CreateDefaultVideoSource());
		}

		/// <summary>
		/// Освобождает ресурсы, связанные с текущим экземпляром <see cref="VideoSourceManager"/>.
		/// </summary>
		public void Dispose()
		{
			if (!IsDisposed)
			{
				// Each provider is disposed on its own. A non-critical exception from one is
				// logged and the rest are still disposed.
				foreach (var disposable in _videoSourcesInfo.Select(info => info.Provider).OfType<IDisposable>())
				{
					try
					{
						disposable.Dispose();
					}
					catch (Exception ex) when (!ex.IsCritical())
					{
						Log.Error($"{disposable.GetType().Name}.Dispose() failed.", ex);
					}
				}

				// This flag is set only after the loop finishes. A critical exception escaping the
				// loop leaves the manager not marked as disposed.
				IsDisposed = true;
			}
		}

		/// <summary>
		/// Регистрирует источник видеоданных пользовательского типа.
		/// </summary>
		/// <param name="provider">Провайдер видеоисточника.</param>
		/// <param name="displayName">Читаемое наименование видеоисточника.</param>
		/// <param name="categoryName">Наименование категории.</param>
		/// <param name="advanced">Значение, указывающее, является ли видеоисточник продвинутым.</param>
		[Obsolete("Use RegisterVideoSourceProvider(IVideoSourceProvider provider, VideoSourceProviderMetadata metadata = null)")]
		public void RegisterVideoSourceProvider(IVideoSourceProvider provider, string displayName = null, string categoryName = null, bool advanced = false)
		{
			Verify.Argument.IsNotNull(provider, "provider");
			Verify.State.IsNotDisposed(this, IsDisposed);

			_videoSourcesInfo.AddLast(new VideoSourceInfo(provider, displayName, categoryName, advanced));
		}

		/// <summary>
		/// Регистрирует источник видеоданных пользовательского типа.
		/// </summary>
		/// <param name="provider">Провайдер видеоисточника.</param>
		/// <param name="metadata">Метаданные.</param>
		public void RegisterVideoSourceProvider(IVideoSourceProvider provider, VideoSourceProviderMetadata metadata = null)
		{
			Verify.Argument.IsNotNull(provider, "provider");
			Verify.State.IsNotDisposed(this, IsDisposed);

			// Without metadata, the display name and description come from the provider, and
			// IsAdvanced stays false.
			if (metadata == null)
				metadata = VideoSourceProviderMetadata.FromVideoSourceProvider(provider);

			_videoSourcesInfo.AddLast(new VideoSourceInfo(provider, metadata));
		}

		/// <summary>
		/// Возвращает провайдер видеоисточника определенного типа. 
		/// </summary>
		/// <param name="typeName">Имя типа провайдера видеоисточника.</param>
		/// <returns>Провайдер видеоисточника определенного типа. Если не найден, возвращается значение NULL.</returns>
		public VideoSourceInfo GetVideoSourceProvider(string typeName)
		{
			// The match uses only the short type name and ignores case. The first registered match
			// wins, and the result is null when nothing matches.
			return _videoSourcesInfo.FirstOrDefault(info => info.Provider.GetType().Name.Equals(typeName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Возвращает провайдер видеоисточника определенного типа.
		/// </summary>
		/// <typeparam name="T">Тип провайдера видеоисточника.</typeparam>
		/// <returns>Провайдер видеоисточника определенного типа. Если не найден, возвращается значение NULL.</returns>
		public VideoSourceInfo GetVideoSourceProvider<T>() where T : IVideoSourceProvider
		{
			// This also matches subclasses of T, so the first registered provider assignable to T
			// is returned.
			return _videoSourcesInfo.FirstOrDefault(info => info.Provider is T);
		}

		/// <summary>
		/// Сохраняет конфигурацию.
		/// </summary>
		/// <param name="writer">Сохранитель конфигурации.</param>
		public void SaveConfiguration(IObjectStorageWriter writer)
		{
			Verify.Argument.IsNotNull(writer, "writer");
			Verify.State.IsNotDisposed(this, IsDisposed);

			foreach (var info in _videoSourcesInfo)
			{
				var videoSource = info.Provider;
				var configuration = videoSource.TryGetConfiguration();
				// Providers with no configuration, or with no global part, write nothing.
				if (configuration != null && configuration.HasGlobalConfiguration)
				{
					// Each section is named by the provider's type name. LoadConfiguration looks
					// up the same name, so renaming a provider type orphans its saved settings.
					var childWriter = writer.BeginChildObject(videoSource.GetType().Name);
					configuration.SaveGlobalConfiguration(childWriter);
					writer.EndChildObject(childWriter);
				}
			}
		}

		/// <summary>
		/// Загружает конфигурацию.
		/// </summary>
		/// <param name="reader">Загрузчик конфигурации.</param>
		public void LoadConfiguration(IObjectStorageReader reader)
		{
			Verify.Argument.IsNotNull(reader, "reader");
			Verify.State.IsNotDisposed(this, IsDisposed);

			foreach (var info in _videoSourcesInfo)
			{
				var videoSource = info.Provider;
				var configuration = videoSource.TryGetConfiguration();
				if (configuration != null && configuration.HasGlobalConfiguration)
				{
					// When no section exists for a provider, its current configuration is left
					// unchanged.
					var childReader = reader.TryGetChildStorage(videoSource.GetType().Name);
					if (childReader != null)
						configuration.LoadGlobalConfiguration(childReader);
				}
			}
		}

		/// <summary>
		/// The default entry uses localized name and description sources keyed under the
		/// "Recar2.VideoSourceManager" scope, so its text follows the current language.
		/// </summary>
		private static VideoSourceInfo CreateDefaultVideoSource()
		{
			var localizationScope = new LocalizationScope("Recar2.VideoSourceManager");
			var defaultSource = new VideoSourceInfo(
				new NullVideoSourceInfo(),
				new VideoSourceProviderMetadata
				{
					DisplayNameSource = new LocalizedString(localizationScope + "NullVideoSourceName", null),
					DescriptionSource = new LocalizedString(localizationScope + "NullVideoSourceDescription", null)
				});

			return defaultSource;
		}
	}

	/// <summary>
	/// This provider creates neither a source nor a setup control and returns null for both.
	/// Callers must handle a null source when the default entry is selected.
	/// </summary>
	internal sealed class NullVideoSourceInfo : IVideoSourceProvider
	{
		public Dalledor.Setup.ISetupControl CreateSetupControl(IVideoSource source)
		{
			return null;
		}

		public IVideoSource CreateVideoSource()
		{
			return null;
		}

		public string Description => Resources.VIDEOSRC_NULL_DESC;

		public string Name => Resources.VIDEOSRC_NULL_NAME;

		public Type SourceType => typeof(object);
	}

	/// <summary>
	/// Метаданные провайдера видеоисточника.
	/// </summary>
	public class VideoSourceProviderMetadata
	{
		/// <summary>
		/// Возвращает объект класса <see cref="VideoSourceProviderMetadata"/> соответствующий
		/// переданному провайдеру видеоисточника.
		/// </summary>
		public static VideoSourceProviderMetadata FromVideoSourceProvider(IVideoSourceProvider videoSourceProvider)
		{
			// Only the name and description are filled in. The category, capture metadata and
			// IsAdvanced keep their default values.
			Verify.Argument.IsNotNull(videoSourceProvider, "videoSourceProvider");

			var metadata = new VideoSourceProviderMetadata
			{
				DisplayNameSource = new ConstantString(videoSourceProvider.Name),
				DescriptionSource = new ConstantString(videoSourceProvider.Description)
			};
			return metadata;
		}

		/// <summary>
		/// Получает или задает исходный объект читаемого наименования видеоисточника.
		/// </summary>
		public IStringSource DisplayNameSource { get; set; }

		/// <summary>
		/// Получает или задает исходный объект наименования категории.
		/// </summary>
		public IStringSource CategoryNameSource { get; set; }

		/// <summary>
		/// Получает или задает исходный объект описания видеоисточника.
		/// </summary>
		public IStringSource DescriptionSource { get; set; }

		/// <summary>
		/// Получает или задает метаданные стратегии захвата видетрафика.
		/// </summary>
		public StreamCaptureMethodMetadata StreamCaptureMethodMetadata { get; set; }

		/// <summary>
		/// Получает или задает значение, указывающее, является ли видеоисточник продвинутым.
		/// </summary>
		public bool IsAdvanced { get; set; }
	}
}
