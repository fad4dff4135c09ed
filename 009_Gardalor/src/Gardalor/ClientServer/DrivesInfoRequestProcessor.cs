using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// The drives of the server machine that the archive may use (fixed and network drives that are ready, sizes in MB),
    /// which the server settings editor lists with the archive's drive settings; configurators and superusers only.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class DrivesInfoRequestProcessor : SingleObjectRequestProcessor<DrivesInfoRequest, List<ArchiveDriveInfo>>
    {
        private const long BytesInMegabyte = 1024 * 1024;

        private readonly IAuthorizator _authorizator;

        public DrivesInfoRequestProcessor(IAuthorizator authorizator)
        {
            _authorizator = authorizator;
        }

        protected override Exception _ValidateRequestSafe(DrivesInfoRequest request)
        {
            if (_authorizator.CanConfigure(request.AuthInfo) || _authorizator.AuthenticateSuperUser(request.AuthInfo))
                return null;
            return new ServerAccessDeniedException(GetType().Name);
        }

        protected override List<ArchiveDriveInfo> ProcessAndGetResult(DrivesInfoRequest request)
        {
            return DriveInfo.GetDrives()
                .Where(d => (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Network) && d.IsReady)
                .Select(d => new ArchiveDriveInfo
                {
                    Name = d.Name,
                    TotalSize = (int)(d.TotalSize / BytesInMegabyte),
                    FreeSpace = (int)(d.AvailableFreeSpace / BytesInMegabyte),
                    DriveType = d.DriveType
                })
                .ToList();
        }
    }
}
