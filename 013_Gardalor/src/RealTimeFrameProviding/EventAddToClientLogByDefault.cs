/*
 * Marker class attribute derived from ActionByDefault that carries no data of its own.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class EventAddToClientLogByDefault : ActionByDefault
    {
    }
}
