using System;
using System.CodeDom.Compiler;
using Gardalor.Core.Listeners;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;
using AutoVPRSPlugin.Core.Serialization;

namespace AutoVPRSPlugin
{
  /// <summary>
  /// Common base for barrier open and close command events; it adds no fields of its own.
  /// </summary>
  [Serializable]
  public abstract class CmdBarrierEvent : RawEvent
  {
    protected CmdBarrierEvent() : base()
    {
    }
  }
}
