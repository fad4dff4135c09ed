using System;
using Gardalor.Config;
using Gardalor.ConfigProviding;

namespace Gardalor.ClientServer
{
    /// <summary>Whether the login may configure the system (the configurator asks it before installing a licence). Answer: true.</summary>
    [Serializable]
    public class CheckCanConfigureCommand : ServerRequest
    {
        public CheckCanConfigureCommand(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>Refuses a login that may not configure the system (ConfigStorageAuthException); the licence need not be there.</summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class CheckCanConfigureCommandProcessor : SingleObjectRequestProcessor<CheckCanConfigureCommand, bool>
    {
        private readonly IAuthorizator _authorizator;

        public CheckCanConfigureCommandProcessor(IAuthorizator authorizator)
        {
            _authorizator = authorizator;
        }

        protected override bool ProcessAndGetResult(CheckCanConfigureCommand request)
        {
            if (!_authorizator.CanConfigure(request.AuthInfo))
                throw new ConfigStorageAuthException("The user " + (request.AuthInfo == null ? null : request.AuthInfo.UserName) + " may not configure the system");
            return true;
        }
    }
}
