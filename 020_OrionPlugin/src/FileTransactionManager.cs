/*
 * Holds the host's file transaction manager shared across the plugin's classes.
 */
using Gardalor;

namespace OrionPlugin
{
    public static class FileTransactionManager
    {
        public static IFileTransactionManager TransactionManager;
    }
}
