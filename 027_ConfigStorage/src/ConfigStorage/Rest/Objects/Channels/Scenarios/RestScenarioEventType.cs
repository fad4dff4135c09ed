/*
 * Names eight scenario event types, numbered 0 to 7 in declaration order, so inserting a member
 * shifts every later value.
 */
using Gardalor.Config;
using Newtonsoft.Json;

namespace ConfigStorage.Rest.Objects.Channels.Scenarios
{
    enum RestScenarioEventType
    {
        MotionFact,
        MotionBegin,
        MotionEnd,
        CameraLostConnection,
        CameraEstablishConnection,
        CameraNoConnection,
        CameraInput,
        UserAlarm,
    }
}
