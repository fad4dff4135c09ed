/*
 * Abstract session contract: start with Run, release everything with Dispose.
 */
using System;

namespace EvtaVel.Session
{
    public abstract class SessionBase : IDisposable
    {
        public abstract void Run();
        public abstract void Dispose();
    }
}
