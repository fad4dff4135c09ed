/*
 * Static wrapper around one shared IMcLogger: each method forwards the message at its level and
 * swallows any exception, including the one thrown while LogMgr is still unassigned, so a logging
 * call never fails its caller.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

namespace OrionPlugin
{
    public static class CynobexLogMgr
    {
        /// <summary>
        /// Assigned once by OrionPluginDefinition.Initialize; messages logged before that are
        /// dropped.
        /// </summary>
        public static IMcLogger LogMgr;
        public static void LogError(string info)
        {
            try
            {
                LogMgr.LogError(info);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        
        public static void LogDebug(string info)
        {
            try
            {
                LogMgr.LogDebug(info);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        
        public static void LogInfo(string info)
        {
            try
            {
                LogMgr.LogInfo(info);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
