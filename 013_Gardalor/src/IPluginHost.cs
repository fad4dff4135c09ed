/*
 * The host a plugin receives: it hands out log managers, a JSON converter, a localization manager,
 * app info and a factory for further services, and takes registrations of plugin types. Each
 * Register method takes a System.Type rather than an instance; RegisterRTVisualizer,
 * RegisterMenuItem and RegisterSearchProvider also take lists of required plugin Guids.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Events;
using Gardalor.GUI.Reports;
using Gardalor.InputControllers;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Localization;

namespace Gardalor
{
    public interface IPluginHost : IService
    {
        IMcLogMgr GetLogManager();
        IJsonConverter GetJsonConverter();
        IMcLogMgr GetCamerasLogManager();
        ILocalizationManager GetLocalizationManager();
        /// <summary>
        /// CreatePluginHostFabric returns IPluginHostFactory, the source of byte memory managers,
        /// file transaction managers, TCP client factories and plugin config data services.
        /// </summary>
        IPluginHostFactory CreatePluginHostFabric();
        IPluginAppInfo GetAppInfo();


        //Регистрация дополнительных типов водеокамер, совместимсых с протоколом
        void RegisterDevType(DevType_RegInfo regInfo);
        void RegisterMediaStreamInfo(MediaStream_RegInfo regInfo);


        //Регистрация  подключаемых модулей для SearchVideo
        void RegisterMotionDetector(Type mdType);
        void RegisterRTVisualizer(Type visualizerType, List<Guid> requiredPluginIDs);
        void RegisterIndexator(Type indexatorType);
        void RegisterIndex(Type indexType);
        void RegisterTracker(Type trackerType);
        void RegisterAnalyst(Type analystType);
        void RegisterEventProcessor(Type eventProcessorType);


        void RegisterExternalEvent(Type eventType);
        void RegisterExternalAction(Type actionType);


        void RegisterMenuItem(Type menuItemType, List<Guid> requiredPluginIDs);
        void RegisterInputControllerService(Type serviceType);


        void RegisterSearchProvider(Type searchProviderType, List<Guid> reqPlugins);


        void RegisterCameraFieldOfViewPictureProvider(Type cameraFovPictureProviderType);

        void RegisterAnalystClient(Type analystClient);
    }
}
