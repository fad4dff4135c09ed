/*
 * Abstract base for class attributes, allowed at most once per class and inherited by subclasses.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public abstract class ActionByDefault : Attribute { }
}
