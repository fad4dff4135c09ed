/*
 * Abstract serializable base shared by the barrier open and close command events.
 */
using System;
using System.CodeDom.Compiler;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace AutoVPRSPlugin
{
  [Serializable]
  public abstract class CmdBarrierEvent : RawEvent
  {
    protected CmdBarrierEvent() : base()
    {
    }
  }
}
