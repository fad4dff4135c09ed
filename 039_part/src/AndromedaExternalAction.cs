using System;
using System.Runtime.InteropServices;
using Gardalor.Action_;
using Gardalor.RealTimeFrameProviding;

namespace Andromeda
{
    /// <summary>
    /// The action that the plug-in registers, in its plainest form: the repository holds its
    /// registration and its settings control (empty: the action has nothing to set) but nothing of
    /// what it does outside this program, so it is always configured, adds nothing to the action's
    /// name, and running it from a scenario has no effect of its own.
    /// </summary>
    [Serializable]
    [Guid("E7335EFE-C923-472B-8535-CA65FF506157")]
    public class AndromedaExternalAction : ExternalAction
    {
        public override bool IsConfigurated
        {
            get { return true; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override void Run(RawEvent rawEvent)
        {
        }
    }
}
