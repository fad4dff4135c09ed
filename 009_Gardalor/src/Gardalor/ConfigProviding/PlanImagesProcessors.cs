using System;
using System.IO;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests;

namespace Gardalor.ConfigProviding
{
    // The images of the system's plans, which the configurator's apply saves on the server (ConfigProvider.SavePlan) and
    // the plans editor loads back (ConfigProvider.GetPlan, GetNonExistedPlans): a file per image id in the server's
    // Config/Plans folder.

    /// <summary>Keeps a plan's image (the users who may configure).</summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = true, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class SavePlanRequestProcessor : SingleObjectRequestProcessor<SavePlanRequest, bool>
    {
        private readonly IAuthorizator _authorizator;

        public SavePlanRequestProcessor(IAuthorizator authorizator)
        {
            _authorizator = authorizator;
        }

        protected override bool ProcessAndGetResult(SavePlanRequest request)
        {
            StorageAccess.CheckCanConfigure(_authorizator, request.AuthInfo);
            if (request.Image == null)
                throw new ConfigProviderNullableException("image");
            Directory.CreateDirectory(ConfigPaths.GetPlansImagesDirectory());
            File.WriteAllBytes(Path.Combine(ConfigPaths.GetPlansImagesDirectory(), request.ImageId.ToString()), request.Image);
            return true;
        }
    }

    /// <summary>A plan's image, empty when the server has none of that id (any user of the system).</summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = true, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class GetPlanRequestProcessor : SingleObjectRequestProcessor<GetPlanRequest, byte[]>
    {
        private readonly IAuthorizator _authorizator;

        public GetPlanRequestProcessor(IAuthorizator authorizator)
        {
            _authorizator = authorizator;
        }

        protected override byte[] ProcessAndGetResult(GetPlanRequest request)
        {
            if (!_authorizator.AuthenticateSuperUser(request.AuthInfo) && _authorizator.TryGetAuthenticatedUser(request.AuthInfo) == null)
                throw new ConfigProviderAuthException("Wrong login or password");
            var path = Path.Combine(ConfigPaths.GetPlansImagesDirectory(), request.ImageId.ToString());
            return File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }
    }
}
