/*
 * Bundles, per analyst, the plugin tool set with a remote face database provider and a database
 * presenter, and turns archive lookups into images for display. The static Create builds the
 * provider from the analyst and channel id first, then asks the presenter service for an instance
 * bound to that provider. FindCroppedPhotoAsync tries the archive first and falls back to a
 * placeholder. The result reports which of the two it returned.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Gardalor;
using FaceRecognition.Client.FaceDatabase;

namespace FaceRecognition.Client.Common
{
    internal class FaceContext : IFaceContext
    {
        /// <summary>
        /// One downloader instance, shared by every context.
        /// </summary>
        private readonly CroppedPhotoDownloader _croppedPhotoDownloader = CroppedPhotoDownloader.Instance;

        public Guid AnalystId { get; }

        public IPluginClientToolSet PluginToolSet { get; }

        public IFaceDatabaseRemoteProvider RemoteProvider { get; }
        public IFaceDatabasePresenter DatabasePresenter { get; }

        private FaceContext(Guid analystId, IPluginClientToolSet pluginToolSet, IFaceDatabaseRemoteProvider remoteProvider,
            IFaceDatabasePresenter databasePresenter)
        {
            AnalystId = analystId;
            PluginToolSet = pluginToolSet;
            RemoteProvider = remoteProvider;
            DatabasePresenter = databasePresenter;
        }

        /// <summary>
        /// The constructor is private, so Create is the only way to get a context. channelIdOrEmpty
        /// is passed to the provider unchanged.
        /// </summary>
        public static IFaceContext Create(Guid analystId, IPluginClientToolSet pluginToolSet, Guid channelIdOrEmpty)
        {
            var remoteProvider = new FaceDatabaseRemoteProvider(analystId, pluginToolSet, channelIdOrEmpty);
            var databasePresenter = FaceDatabasePresenter.GetService(pluginToolSet, analystId, remoteProvider);

            return new FaceContext(analystId, pluginToolSet, remoteProvider, databasePresenter);
        }

        /// <summary>
        /// Узнает, есть ли видеопоток для данной записи в архиве и пытается сформировать изображение:
        /// если была - обрезанный кадр с этого места, если нет - заставку с надписью, что архива нет.
        /// </summary>
        public async Task<BitmapFrameWithType> FindCroppedPhotoAsync(Guid srcId, DateTime time, CropRect cropRect, 
            bool useDarkTextIfNoArchive=false, double itemHeight=0)
        {
            // ConfigureAwait(true) resumes on the captured context, so the placeholder below is
            // also built there. A null result is taken to mean there is no archive frame.
            var bitmapFrame = await _croppedPhotoDownloader.FindCroppedPhotoAsync(PluginToolSet, srcId, time, cropRect).ConfigureAwait(true);
            if (bitmapFrame != null)
            {
                return new BitmapFrameWithType(true, bitmapFrame);
            }
            // useDarkTextIfNoArchive and itemHeight only shape this placeholder. itemHeight
            // defaults to 0.
            var bitmapFrameByDefault = _croppedPhotoDownloader.GetNoArchivePhoto(useDarkTextIfNoArchive, itemHeight);
            return new BitmapFrameWithType(false, bitmapFrameByDefault);
        }
    }


    /// <summary>
    /// Pairs a frame with a flag: true for a cropped archive frame, false for the no-archive
    /// placeholder.
    /// </summary>
    public class BitmapFrameWithType
    {
        public System.Windows.Media.Imaging.BitmapFrame BitmapFrame { get; }
        public bool IsArchiveFrame { get; }

        public BitmapFrameWithType(bool isArchiveFrame, System.Windows.Media.Imaging.BitmapFrame bitmapFrame)
        {
            IsArchiveFrame = isArchiveFrame;
            BitmapFrame = bitmapFrame;
        }
    }
}
