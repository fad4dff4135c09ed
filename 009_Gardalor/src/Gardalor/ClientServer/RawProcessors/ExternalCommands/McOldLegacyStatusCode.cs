/*
 * Status codes for external commands; Success is zero, the default value.
 */
namespace Gardalor.ClientServer.RawProcessors.ExternalCommands
{
    public enum McOldLegacyStatusCode
    {
        Success, 
        UnknownCommand, 
        BadRequest, 
        InternalError,
        ClientNotFound,
    }
}
