using System;
using System.Threading.Tasks;
using Gardalor;
using FaceRecognition.Client.FaceDatabase;

namespace FaceRecognition.Client.Common
{
    /// <summary>
    /// What the face windows of one face analyst share: the client's tools, the face database on the
    /// server and its window, and the face pictures cut from the archive.
    /// </summary>
    internal interface IFaceContext
    {
        Guid AnalystId { get; }

        IPluginClientToolSet PluginToolSet { get; }

        IFaceDatabaseRemoteProvider RemoteProvider { get; }

        IFaceDatabasePresenter DatabasePresenter { get; }

        Task<BitmapFrameWithType> FindCroppedPhotoAsync(Guid srcId, DateTime time, CropRect cropRect,
            bool useDarkTextIfNoArchive = false, double itemHeight = 0);
    }
}
