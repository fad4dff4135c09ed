/*
 * A Message that also carries a settable IsIncoming flag.
 */
namespace Configurator.OtrsMessenger
{
    public class LogMessage: Message
    {
        public bool IsIncoming { get; set; }
    }
}
