/*
 * Declares a pluggable action that gets an IActionHost in Initialize, through which it reads
 * channel info and stores or fetches objects by Guid; ActionTarget separates server from client.
 */
using System;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    public enum ActionTarget
    {
        Server = 0,
        Client = 1
    }

    public delegate void GenerateEventDelegate(RawEvent externalEvent, bool generateAlarm);

    public interface IAction
    {
        void Initialize(IActionHost host);

        bool IsConfigurated { get; }
        string Description { get; }
        bool IsChannelIndependent { get; }
    }

    public interface IActionHost
    {
        RawChannelInfo GetChannelInfo();
        void SaveObject(Guid id, object obj);
        object GetObject(Guid id);
    }
}
