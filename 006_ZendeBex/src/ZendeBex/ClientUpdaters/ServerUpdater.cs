/*
 * Runs the one server installer matching "*server *installer*.exe" in the updater's folder,
 * logging and rethrowing any failure. UpdateClient only exists to satisfy Updater and forwards to
 * UpdateServer.
 */
using System;

namespace ZendeBex.ClientUpdaters
{
    class ServerUpdater : Updater
    {
        public ServerUpdater(string[] args)
            : base(args)
        {
        }

        private void StartServerInstaller()
        {
            StartInstaller(Updater.ServerInstallerNameRe);
        }

        public override void UpdateClient()
        {
            UpdateServer();
        }

        private void UpdateServer()
        {


            WriteToLog("Стартуем инсталлятор.");

            try
            {
                StartServerInstaller();
                WriteToLog("Инсталлятор успешно отработал.");
            }
            catch (Exception e)
            {
                WriteToLog("Инсталлятор не отработал. См. ошибку в логе ниже.");
                WriteToLog(e.ToString());
                throw;
            }
            finally
            {
                // Written whether the installer succeeded or threw.
                WriteToLog("Обновление заевршено.");
            }
        }
    }
}
