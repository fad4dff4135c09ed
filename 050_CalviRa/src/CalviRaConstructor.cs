/*
 * Wires up the playback window. Construct pulls services from the locator, publishes the video
 * viewer's init parameters as a singleton and builds the frame extractor. Run creates and shows
 * the player window from the stored fields. Release disposes the decoded-video provider creator.
 * Construct must run before Run, because Run hands over fields that only Construct assigns;
 * without it the window would receive null references. The same channels config reader goes both
 * into the viewer init parameters and into the window.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.ConfigAcquiring;
using Gardalor.GUI;
using Gardalor.GUI.Common;
using Gardalor.GUI.DecodedVideo;

namespace CalviRa
{
	/// <summary>
	/// Конструктор плеера
	/// </summary>
	internal class CalviRaConstructor : IConstructor
	{
		#region Fields

		/// <summary>
		/// A new window is created on each Run call; this field keeps the reference to the one
		/// shown.
		/// </summary>
		private PlayerWindow _window;
		/// <summary>
		/// Создатель провайдера для получения декодированного видео.
		/// </summary>
		private DecodedVideoProviderCreator _decodedVideoProviderCreator;
		/// <summary>
		/// Экстрактор кадров
		/// </summary>
		private VideoFrameExtractor _videoFrameExtractor;
		/// <summary>
		/// Хранилище файлов
		/// </summary>
		private IMcmFilesStorage _mcmFileStorage;
		private McmArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
		private IArchiveIntervalsProvider _archiveIntervalsProvider;

		/// <summary>
		/// Читалка конфигов из файлов
		/// </summary>
		private readonly ChannelsConfigReader _channelsConfigReader = new ChannelsConfigReader(CommonConfigHolder.EmptyConfigHolder);

		private readonly IMultiServerConfigReader _multiServerConfigReader = new MultiServerConfigReader(CommonConfigHolder.EmptyConfigHolder);

		#endregion Fields

		/// <summary>
		/// Конструирует плеер
		/// </summary>
		public void Construct(IServiceLocator serviceLocator)
		{
			// The creator is kept in a field because Release disposes it later; the decoded-video
			// provider it hands out is used only inside this method.
			_decodedVideoProviderCreator = serviceLocator.GetService<DecodedVideoProviderCreator>();
			_mcmFileStorage = serviceLocator.GetService<IMcmFilesStorage>();
			_archiveFramesReceiverFabric = serviceLocator.GetService<McmArchiveFramesReceiverFabric>();

			var decodedVideoProvider = _decodedVideoProviderCreator.GetDecodedVideoProvider();
			var viewportManager = serviceLocator.GetService<IGlobalRenderService>();
			var channelsDelayHolder = serviceLocator.GetService<IChannelsDelayHolder>();
			var frameDecodingService = serviceLocator.GetService<IMcmFrameDecodingService>();
			var channelsSoundAmplifierService = serviceLocator.GetService<IChannelsSoundAmplifierService>();
			_archiveIntervalsProvider = serviceLocator.GetService<IArchiveIntervalsProvider>();
			// The init parameters are registered through a static singleton, so viewers created
			// later by the window can read these services without receiving them directly; the
			// slots passed as null are left unset here.
			VideoViewerInitParamsDependencyInjector.InitSingleton(new VideoViewerInitParamsDependencyInjector(frameDecodingService, _channelsConfigReader, decodedVideoProvider, channelsSoundAmplifierService, channelsDelayHolder, viewportManager, null, _archiveIntervalsProvider, null, null, null));
			_videoFrameExtractor = new VideoFrameExtractor(frameDecodingService);
		}

		/// <summary>
		/// Запускает окно плеера
		/// </summary>
		/// <param name="appTerminator"></param>
		public void Run(IApplicationTerminator appTerminator)
		{			
			// Every argument except the terminator comes from a field, set either in Construct or
			// at field initialisation.
			_window = new PlayerWindow(_mcmFileStorage, _archiveIntervalsProvider, _videoFrameExtractor, _archiveFramesReceiverFabric, appTerminator, _channelsConfigReader, _multiServerConfigReader);
			Logger.LogCalviRaAction("StartMcmPlayer");
			_window.Show();
		}

		/// <summary>
		/// Освободить все ресурсы
		/// </summary>
		public void Release()
		{
			// The null-conditional call skips disposal when Construct never ran and the field is
			// still null.
			_decodedVideoProviderCreator?.Dispose();
		}
	}
}
