using System;

namespace Gardalor.Action_
{
    /// <summary>Sends the event as a push notice to the mobile apps of the users whose group may receive them (UserGroup.CanReceiveMobilePush).</summary>
    [Serializable]
    [System.Runtime.InteropServices.Guid("5A686DC7-8132-49CE-B809-AA8794C5B445")]
    public class MobilePushServiceAction : ServerAction
    {
        public override string Description
        {
            get { return "Mobile push"; }
        }
    }

    /// <summary>Holds the scenario's next actions back; it is never repeated (its repeat interval stays 0).</summary>
    [Serializable]
    [System.Runtime.InteropServices.Guid("5EF9FB22-F890-416E-BD89-817D91E7BEFA")]
    public class PauseAction : ServerAction
    {
        public override string Description
        {
            get { return "Pause"; }
        }
    }
}
