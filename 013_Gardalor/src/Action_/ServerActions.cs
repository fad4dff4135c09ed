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
    [System.Runtime.InteropServices.Guid("F7E1824B-A25D-484D-B187-06D4DD81F897")]
    public class EnableRecAction : ServerAction
    {
        /// <summary>An action of the user's making (the configurator sets its initiator).</summary>
        public EnableRecAction()
        {
        }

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
    [System.Runtime.InteropServices.Guid("2EBC32E1-0491-4C0B-B44F-A431076FD24D")]
    public class DisableRecAction : ServerAction
    {
        /// <summary>An action of the user's making (the configurator sets its initiator).</summary>
        public DisableRecAction()
        {
        }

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
    [System.Runtime.InteropServices.Guid("D111F5D4-9CA9-4221-9F3A-8DC156EC5592")]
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
    [System.Runtime.InteropServices.Guid("53A44B16-37F6-4E61-A117-204A671492E4")]
    public class SetCameraOutputAction : ServerAction
    {
        public int PortID { get; set; }

        public int Value { get; set; }

        public override string Description
        {
            get { return "Set camera output"; }
        }
    }

    /// <summary>Adds the event to the events log (the default action of a doorphone's call events).</summary>
    [Serializable]
    public class AddToEventsLogAction : ServerAction
    {
        public override string Description
        {
            get { return "Add to events log"; }
        }
    }

    /// <summary>Raises an alarm on the channel.</summary>
    [Serializable]
    [System.Runtime.InteropServices.Guid("56CC80A6-2A02-4756-8400-954DD2938B47")]
    public class GenerateAlarmAction : ServerAction
    {
        public override string Description
        {
            get { return "Generate alarm"; }
        }
    }
}
