/*
 * Updates the server by running the installer that matches the server installer pattern. A failure
 * is logged in full and rethrown, and the completion message is logged either way.
 */
using UpdaterCommon;
using UpdaterCommon.Updaters;

namespace ZendeBex.Updaters
{
    public class ServerUpdater : CommonUpdater
    {
        public ServerUpdater(string[] args, IProcessService processService) : base(args, processService)
        {

        }

        private void StartServerInstaller()
        {
            // The argument string is empty, so the installer gets no switches.
            StartInstaller("*server *installer*.exe", "");
        }

        public override void Update()
        {
            UpdateServer();
        }

        private void UpdateServer()
        {
            // запускаем инсталлятор
            WriteToLog("Стартуем инсталлятор.");
            try
            {
                StartServerInstaller();
                WriteToLog("Инсталлятор успешно отработал.");
            }
            catch (System.Exception ex)
            {
                WriteToLog("Инсталлятор не отработал. См. ошибку в логе ниже.");
                WriteToLog(ex.ToString());
                throw;
            }
            finally
            {
                WriteToLog("Обновление завершено.");
            }
        }

    }
}
