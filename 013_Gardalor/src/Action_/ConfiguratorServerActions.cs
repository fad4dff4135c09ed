using System;

namespace Gardalor.Action_
{
    /// <summary>Sends the event as a push notice to the mobile apps of the users whose group may receive them (UserGroup.CanReceiveMobilePush).</summary>
    [Serializable]
    public class MobilePushServiceAction : ServerAction
    {
        public override string Description
        {
            get { return "Mobile push"; }
        }
    }

    /// <summary>Holds the scenario's next actions back; it is never repeated (its repeat interval stays 0).</summary>
    [Serializable]
    public class PauseAction : ServerAction
    {
        public override string Description
        {
            get { return "Pause"; }
        }
    }
}
