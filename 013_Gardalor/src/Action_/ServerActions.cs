using System;

namespace Gardalor
{
    /// <summary>Who started or stopped a channel's recording.</summary>
    [Serializable]
    public enum RecordInitiatorTypes
    {
        User,
        Programm,
        Scenario,
        ScenarioAction,
        Task,
        ByTrigger,
        VmdBysm
    }
}

namespace Gardalor.Action_
{
    /// <summary>The base of the server's own scenario actions: they need no plug-in host and no settings to be complete.</summary>
    [Serializable]
    public abstract class ServerAction : IAction
    {
        public virtual void Initialize(IActionHost host)
        {
        }

        public bool IsConfigurated
        {
            get { return true; }
        }

        public abstract string Description { get; }

        public bool IsChannelIndependent
        {
            get { return false; }
        }
    }

    /// <summary>Starts recording the channel for TimeInterval milliseconds.</summary>
    [Serializable]
    public class EnableRecAction : ServerAction
    {
        public EnableRecAction(RecordInitiatorTypes initiator)
        {
            Initiator = initiator;
        }

        public RecordInitiatorTypes Initiator { get; set; }

        public int TimeInterval { get; set; }

        public override string Description
        {
            get { return "Start recording"; }
        }
    }

    /// <summary>Stops recording the channel.</summary>
    [Serializable]
    public class DisableRecAction : ServerAction
    {
        public DisableRecAction(RecordInitiatorTypes initiator)
        {
            Initiator = initiator;
        }

        public RecordInitiatorTypes Initiator { get; set; }

        public override string Description
        {
            get { return "Stop recording"; }
        }
    }

    /// <summary>Sends a mail through the mail server of index ServerIndex (of the server's settings), with the event's frame if AttachFrame.</summary>
    [Serializable]
    public class SendEmailAction : ServerAction
    {
        public int ServerIndex { get; set; }

        public string AdressFrom { get; set; }

        public string AdressTo { get; set; }

        public string MailMessage { get; set; }

        public bool AttachFrame { get; set; }

        public override string Description
        {
            get { return "Send e-mail"; }
        }
    }

    /// <summary>Sets the camera's output PortID to Value.</summary>
    [Serializable]
    public class SetCameraOutputAction : ServerAction
    {
        public int PortID { get; set; }

        public int Value { get; set; }

        public override string Description
        {
            get { return "Set camera output"; }
        }
    }

    /// <summary>Raises an alarm on the channel.</summary>
    [Serializable]
    public class GenerateAlarmAction : ServerAction
    {
        public override string Description
        {
            get { return "Generate alarm"; }
        }
    }
}
