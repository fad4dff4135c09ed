/*
 * Returns the current ServerSettings to a caller who has the configure right or passes the
 * superuser check. _ValidateRequestSafe performs that check. On failure it runs the anti-flood
 * check for wrong logins and returns an access-denied exception. Once validated, the first
 * _PrepareDataForSending call queues the settings taken from ServerContext and marks the work as
 * done.
 */
using System;
using Gardalor.Common;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class ServerSettingsRequestProcessor : StreamedRequestProcessor<ServerSettingsRequest, ServerSettings>
    #region Variables

    {
        private readonly IAuthorizator _authorizator;

        private DataQueue<ServerSettings> _queue;

        /// <summary>
        /// Set after the settings are queued, so _WorkDone becomes true only once the single item
        /// is ready.
        /// </summary>
        private bool _workDone;

        #endregion //Variables
            #region Methods

        public ServerSettingsRequestProcessor(IAuthorizator authorizator)
        {
            _queue = new DataQueue<ServerSettings>(1, false, false);
            _authorizator = authorizator;
            queueReader = _queue;
            MaxSentObjects = 1;
        }

        public override string ToString()
        {
            return "ServerSettingsRequestProcessor";
        }

        protected override void _Initialize(ServerSettingsRequest request)
        {
        }

        protected override void _PrepareDataForSending(ServerSettingsRequest request)
        {
            _queue.Enqueue(global::ServerContext.ServerSettings);

            _workDone = true;
        }

        protected override bool _WorkDone { get { return _workDone; } }

        protected override void _Release()
        {
            _queue = null;
        }

        protected override Exception _ValidateRequestSafe(ServerSettingsRequest request)
        {
            // Either permission is enough on its own, and the superuser check runs only when the
            // configure check fails.
            if (_authorizator.CanConfigure(request.AuthInfo) || _authorizator.AuthenticateSuperUser(request.AuthInfo))
            {
                return null;
            }

            // Runs before the access-denied exception is returned, so every failed authorization
            // goes through anti-flood accounting.
            CheckAntiFloodWhenIncorrectLoginOrPassword();
            return new ServerAccessDeniedException(GetType().Name);
        }

              #endregion //Methods
    }
}
