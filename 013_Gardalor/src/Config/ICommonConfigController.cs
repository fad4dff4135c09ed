using System;

namespace Gardalor.Config
{
    /// <summary>Keeps a program's configuration in step with its server's.</summary>
    public interface ICommonConfigController
    {
        /// <summary>The server's configuration changed in a way that the program must start anew with.</summary>
        event Action ConfigOnServerChangedCritical;

        /// <summary>Tells the controller that the server's configuration changed (raises ConfigOnServerChangedCritical).</summary>
        void OnConfigChangedCritical();
    }
}
