/*
 * Handles a request to unblock the server. The processor needs no authentication, only a licence,
 * and after unblocking it schedules a restart of the application.
 */
namespace Gardalor.ClientServer
{
    /// <summary>
    /// Разблокировка сервера.
    /// </summary>
    [RequestProcessorRegInfo(
        NeedAuth = false, NeedConfig = false, NeedLicense = true, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    public class UnblockServerRequestProcessor
        : RequestProcessor<UnblockServerRequest>
    {
        private readonly AppTerminator _appTerminator;

        #region Constructors & Destructor

        public UnblockServerRequestProcessor(AppTerminator appTerminator)
        {
            _appTerminator = appTerminator;
        }
        #endregion

        public override string ToString()
        {
            return "UnblockServerRequestProcessor";
        }

        protected override void ProcessRequestInternal(
            UnblockServerRequest request)
        {
            ProcessLogger.Logger.LogInfo("Разблокировка сервера: запущено.");
            ServerContext.UnblockServer();
            ProcessLogger.Logger.LogInfo("Разблокировка сервера: перезапускаем программу.");

            // The restart is scheduled only after the unblock call has returned; 12 is passed as
            // the delay and the text as the reason.
            _appTerminator.RestartApplicationWithDelay(12, "unblock server");
        }
    }
}
