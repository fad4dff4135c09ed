using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.IpDevices.Registration;
using Localization;

namespace Backend.Tests.Plugins15
{
    /// <summary>
    /// The host side that a plug-in meets at Initialize: it keeps what the plug-in registers, by
    /// kind, and hands out a log manager that keeps the lines written to it.
    /// </summary>
    public class TestPluginHost : IPluginHost
    {
        public readonly Dictionary<string, List<Type>> Registered = new Dictionary<string, List<Type>>();
        public readonly TestLogManager Logs = new TestLogManager();
        public IPluginHostFactory Factory;

        public List<Type> Of(string kind)
        {
            List<Type> list;
            return Registered.TryGetValue(kind, out list) ? list : new List<Type>();
        }

        private void Add(string kind, Type type)
        {
            if (!Registered.ContainsKey(kind))
                Registered[kind] = new List<Type>();
            Registered[kind].Add(type);
        }

        public IMcLogMgr GetLogManager() { return Logs; }
        public IJsonConverter GetJsonConverter() { throw new NotSupportedException(); }
        public IMcLogMgr GetCamerasLogManager() { return Logs; }
        public ILocalizationManager GetLocalizationManager() { throw new NotSupportedException(); }
        public IPluginHostFactory CreatePluginHostFabric() { return Factory; }
        public IPluginAppInfo GetAppInfo() { throw new NotSupportedException(); }
        public void RegisterDevType(DevType_RegInfo regInfo) { throw new NotSupportedException(); }
        public void RegisterMediaStreamInfo(MediaStream_RegInfo regInfo) { throw new NotSupportedException(); }
        public void RegisterMotionDetector(Type mdType) { Add("MotionDetector", mdType); }
        public void RegisterRTVisualizer(Type visualizerType, List<Guid> requiredPluginIDs) { Add("RTVisualizer", visualizerType); }
        public void RegisterIndexator(Type indexatorType) { Add("Indexator", indexatorType); }
        public void RegisterIndex(Type indexType) { Add("Index", indexType); }
        public void RegisterTracker(Type trackerType) { Add("Tracker", trackerType); }
        public void RegisterAnalyst(Type analystType) { Add("Analyst", analystType); }
        public void RegisterEventProcessor(Type eventProcessorType) { Add("EventProcessor", eventProcessorType); }
        public void RegisterExternalEvent(Type eventType) { Add("ExternalEvent", eventType); }
        public void RegisterExternalAction(Type actionType) { Add("ExternalAction", actionType); }
        public void RegisterMenuItem(Type menuItemType, List<Guid> requiredPluginIDs) { Add("MenuItem", menuItemType); }
        public void RegisterInputControllerService(Type serviceType) { Add("InputControllerService", serviceType); }
        public void RegisterSearchProvider(Type searchProviderType, List<Guid> reqPlugins) { Add("SearchProvider", searchProviderType); }
        public void RegisterCameraFieldOfViewPictureProvider(Type cameraFovPictureProviderType) { Add("FieldOfViewPictureProvider", cameraFovPictureProviderType); }
        public void RegisterAnalystClient(Type analystClient) { Add("AnalystClient", analystClient); }
    }

    public static class Waiting
    {
        /// <summary>Waits up to 15 s for the condition, then asserts it.</summary>
        public static void For(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
                System.Threading.Thread.Sleep(50);
            Xunit.Assert.True(condition());
        }
    }

    public static class StandIn
    {
        /// <summary>Starts the stand-in program stubs/name (built beside the tests' configuration) under mono, its output read by the caller.</summary>
        public static System.Diagnostics.Process Start(string name, string arguments)
        {
            var dir = new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!System.IO.Directory.Exists(System.IO.Path.Combine(dir.FullName, "stubs")))
                dir = dir.Parent;
            var config = AppDomain.CurrentDomain.BaseDirectory.Contains("Release") ? "Release" : "Debug";
            var exe = System.IO.Path.Combine(dir.FullName, "stubs", name, "bin", config, "net48", name + ".exe");
            return System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false, RedirectStandardOutput = true });
        }
    }

    /// <summary>One log manager whose loggers all write into Lines.</summary>
    public class TestLogManager : IMcLogMgr, IMcLogger
    {
        public readonly List<string> Lines = new List<string>();

        private void Add(string line) { lock (Lines) Lines.Add(line); }

        public string Name { get { return "test"; } }
        public void LogInfo(string info) { Add("INFO " + info); }
        public void LogException(Exception e, string info) { Add("EXCEPTION " + info + ": " + e.Message); }
        public void LogError(string info) { Add("ERROR " + info); }
        public void LogDebug(string info) { Add("DEBUG " + info); }
        public void LogDebugException(string info) { Add("DEBUG " + info); }
        public void LogDebugException(Exception e, string info) { Add("DEBUG " + info + ": " + e.Message); }
        public void LogInfoException(Exception ex, string info) { Add("INFO " + info + ": " + ex.Message); }
        public void CreateLogger(string name, string pattern) { }
        public void CreateLogger(string name) { }
        public IMcLogger GetLogger(string name) { return this; }
    }
}
