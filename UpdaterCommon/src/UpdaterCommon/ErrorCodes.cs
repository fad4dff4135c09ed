namespace UpdaterCommon
{
    public static class ErrorCodes
    {
        /// <summary>
        /// Exit codes of the updater. The server turns them into its update errors (0 none, 1 unknown, 4 install
        /// failed, 5 revert failed, 8 not revertable, 9 package invalid, 10 service start failed), and 3 keeps its
        /// number from CallevelGorizontUpdateExitCodes, so the numbers must stay.
        /// </summary>
        public enum ExitCode
        {
            Ok = 0,
            ErrorUnknown = 1,
            ErrorWaitTimeExpired = 3,
            ErrorInstall = 4,
            ErrorRevert = 5,
            ErrorServerNotRevertable = 8,
            ErrorUpdatePackageInvalid = 9,
            ErrorServiceStart = 10
        }
    }
}
