/*
 * Describes the plugin to its host; Id returns the same GUID as the class attribute. Initialize
 * creates a named logger, stores it in LogManager.LogMgr so the static logging methods work, and
 * then registers FaceDetectedNotifyEvent as an external event.
 */
using System;
using System.Runtime.InteropServices;

using Gardalor;

using FaceRecognition.Events;

namespace FaceRecognition
{
    [Guid("504C9D9B-259E-498C-B4D4-D3B55BCC76DD")]
    public class PluginDefinition :  IPlugin
    {
        public Guid Id
        {
            get { return new Guid("504C9D9B-259E-498C-B4D4-D3B55BCC76DD"); }
        }

        public string Name
        {
            get { return "FaceRecognition.Common"; }
        }

        public string Manufacturer
        {
            get { return "MelneDor"; }
        }

        public void Initialize(IPluginHost host)
        {
            IMcLogMgr logMgr = host.GetLogManager();
            logMgr.CreateLogger("ErrorFaceVACS");
            LogManager.LogMgr = logMgr.GetLogger("ErrorFaceVACS");

            host.RegisterExternalEvent(typeof(FaceDetectedNotifyEvent));
        }
    }
}
