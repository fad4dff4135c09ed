/*
 * Holds the update state shared by all servers, plus per-server update info and per-server
 * download progress. GetOneServerUpdateStatus combines the shared upload state and version with
 * one server's info and progress into a OneServerUpdateStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ServerUpdate;

namespace Configurator.ServerUpdate
{
    internal class OneServerUpdateStatus
    {
        public UpdateUploadStates UpdateUploadState { get; set; }

        public string UploadedUpdateVersion { get; set; }

        public ServerUpdateInfo ServerUpdateInfo { get; set; }

        public int UpdateProgress { get; set; }
    }

    internal class OverallUpdateStatus
    {
        public UpdateUploadStates UpdateUploadState { get; set; }

        public string UploadedUpdateVersion { get; set; }

        /// <summary>When the uploaded update's packages were made (MinValue while none is uploaded).</summary>
        public DateTime UploadedUpdateDate { get; set; }

        public IEnumerable<ServerUpdateInfo> ServersUpdateInfo { get; set; }

        public Dictionary<Guid, int> DownloadUpdateProgress { get; set; }

        public int UpdateUploadProgress { get; set; }

        /// <summary>
        /// Returns null for a server id not found in ServersUpdateInfo. ServersUpdateInfo and
        /// DownloadUpdateProgress must both be set before the call. A server without an entry in
        /// DownloadUpdateProgress gets UpdateProgress 0.
        /// </summary>
        public OneServerUpdateStatus GetOneServerUpdateStatus(Guid serverId)
        {
            var serverUpdateInfo = ServersUpdateInfo.FirstOrDefault(info => info.ServerId == serverId);
            if (serverUpdateInfo == null)
            {
                return null;
            }
            var updateProgress = DownloadUpdateProgress.ContainsKey(serverId) ? DownloadUpdateProgress[serverId] : 0;
            return new OneServerUpdateStatus
                   {
                       UpdateUploadState = UpdateUploadState,
                       UploadedUpdateVersion = UploadedUpdateVersion,
                       ServerUpdateInfo = serverUpdateInfo,
                       UpdateProgress = updateProgress
                   };
        }
    }
}
