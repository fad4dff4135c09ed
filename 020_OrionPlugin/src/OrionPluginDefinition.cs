using System;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

namespace OrionPlugin
{
    /// <summary>
    /// Initialize assigns CynobexLogMgr.LogMgr and FileTransactionManager.TransactionManager; log calls
    /// before that are dropped, and OrionEventProcessor's file load waits for the latter.
    /// </summary>
    public class OrionPluginDefinition : IPlugin
    {
        /// <summary>
        /// Интерфейсный уникальный идентификатор плагина
        /// </summary>
        public Guid Id
        {
            // Same GUID as the Guid attribute of OrionRecognizedEvent.
            get { return new Guid("17EE3457-8FC2-4C0F-B133-EF11D0C4F38C"); }
        }

        /// <summary>
        /// Название плагина
        /// </summary>
        public string Name
        {
            get { return "Event Processor"; }
        }

        /// <summary>
        /// Именование производителя
        /// </summary>
        public string Manufacturer
        {
            get { return "Event Processor"; }
        }
        
        /// <summary>
        /// Вызывается один раз при инициализации плагина
        /// </summary>
        public void Initialize(IPluginHost host)
        {
            host.RegisterEventProcessor(typeof(OrionEventProcessor));
            host.RegisterExternalEvent(typeof(OrionRecognizedEvent));
            var logManger = host.GetLogManager();
            logManger.CreateLogger("ErrorOrion");
            CynobexLogMgr.LogMgr = logManger.GetLogger("ErrorOrion");
            FileTransactionManager.TransactionManager = host.CreatePluginHostFabric().CreateFileTransactionManager();
        }
    }
}
