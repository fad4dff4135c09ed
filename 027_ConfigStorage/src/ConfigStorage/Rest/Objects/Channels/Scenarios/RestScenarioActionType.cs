/*
 * Names five scenario action types, numbered 0 to 4 in declaration order.
 */
using Gardalor.Config;
using Newtonsoft.Json;

namespace ConfigStorage.Rest.Objects.Channels.Scenarios
{
    enum RestScenarioActionType
    {
        ArchiveRecordingOn,
        ArchiveRecordingOff,
        SendingEmail,
        ExecutingCameraOutput,
        AlarmGeneration,
    }
}
