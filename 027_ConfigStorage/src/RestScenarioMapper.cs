/*
 * Converts channel scenarios between the stored form and the REST form. Event types map to and
 * from fixed GUID identifiers through a matching pair of lookups, and an unknown value in either
 * direction gives null. A stored action becomes a type tag plus a JSON body, chosen by matching
 * the action's runtime class. An incoming REST action goes the other way: its body is deserialized
 * into the params class that the tag selects, and that object's ToAction builds the stored action.
 */
using System;
using System.Collections.Generic;
using Gardalor.Action_;
using Gardalor.Scenario;
using ConfigStorage.Rest.Objects.Channels.Scenarios;
using Newtonsoft.Json;

class RestScenarioMapper {
	/// <summary>
	/// Fixed event identifiers. Each one must appear in both ToEventType and ToEventGuid so that
	/// the two lookups round-trip.
	/// </summary>
	private static readonly Guid SCENARIO_EVENT_ID_MOTION_START_FACT      = new Guid("00000000-0000-0000-0000-000000000033");
	private static readonly Guid SCENARIO_EVENT_ID_MOTION_START           = new Guid("eb0bb455-b85f-4ac4-851f-f30a11797579");
	private static readonly Guid SCENARIO_EVENT_ID_MOTION_END             = new Guid("e4b1f78d-35d6-4092-9fd8-72e66de82e01");
	private static readonly Guid SCENARIO_EVENT_ID_CAM_CONN_LOST          = new Guid("e37ac864-824f-4848-bc25-7dc87fb145c7");
	private static readonly Guid SCENARIO_EVENT_ID_CAM_CONN_ESTABLISHED   = new Guid("8ee14b08-fc12-4b0f-a11b-3c859d4f4848");
	private static readonly Guid SCENARIO_EVENT_ID_CAM_NO_CONNECTION      = new Guid("ec94ad4b-6df0-4cd7-b2f7-9b4eff7e6413");
	private static readonly Guid SCENARIO_EVENT_ID_CAM_INPUT              = new Guid("b19168ea-f3bb-473d-96b8-e82d278b3e7e");
	private static readonly Guid SCENARIO_EVENT_ID_USER_ALARM             = new Guid("8B5110F3-57D9-48F5-B3A2-EC698C9CFF8D");

	/// <summary>
	/// Compares the ID against each known identifier in turn. An unrecognised GUID returns null
	/// rather than throwing.
	/// </summary>
	public RestScenarioEventType? ToEventType(Guid eventId) {
		if (eventId.Equals(SCENARIO_EVENT_ID_MOTION_START_FACT))        { return RestScenarioEventType.MotionFact; }
		if (eventId.Equals(SCENARIO_EVENT_ID_MOTION_START))             { return RestScenarioEventType.MotionBegin; }
		if (eventId.Equals(SCENARIO_EVENT_ID_MOTION_END))	            { return RestScenarioEventType.MotionEnd; }
		if (eventId.Equals(SCENARIO_EVENT_ID_CAM_CONN_LOST))            { return RestScenarioEventType.CameraLostConnection; }
		if (eventId.Equals(SCENARIO_EVENT_ID_CAM_CONN_ESTABLISHED))     { return RestScenarioEventType.CameraEstablishConnection; }
		if (eventId.Equals(SCENARIO_EVENT_ID_CAM_NO_CONNECTION))        { return RestScenarioEventType.CameraNoConnection; }
		if (eventId.Equals(SCENARIO_EVENT_ID_CAM_INPUT))                { return RestScenarioEventType.CameraInput; }
		if (eventId.Equals(SCENARIO_EVENT_ID_USER_ALARM))               { return RestScenarioEventType.UserAlarm; }
		return null;
	}
	/// <summary>
	/// Each of the eight event types has a case; any other enum value falls through to null.
	/// </summary>
	public Guid? ToEventGuid(RestScenarioEventType eventType) {
		switch (eventType) {
			case RestScenarioEventType.MotionFact:                 return SCENARIO_EVENT_ID_MOTION_START_FACT;
			case RestScenarioEventType.MotionBegin:                return SCENARIO_EVENT_ID_MOTION_START;
			case RestScenarioEventType.MotionEnd:                  return SCENARIO_EVENT_ID_MOTION_END;
			case RestScenarioEventType.CameraLostConnection:       return SCENARIO_EVENT_ID_CAM_CONN_LOST;
			case RestScenarioEventType.CameraEstablishConnection:  return SCENARIO_EVENT_ID_CAM_CONN_ESTABLISHED;
			case RestScenarioEventType.CameraNoConnection:         return SCENARIO_EVENT_ID_CAM_NO_CONNECTION;
			case RestScenarioEventType.CameraInput:                return SCENARIO_EVENT_ID_CAM_INPUT;
			case RestScenarioEventType.UserAlarm:                  return SCENARIO_EVENT_ID_USER_ALARM;
		}
		return null;
	}
	/// <summary>
	/// Returns null when the action kind has no REST form. The body holds only the params object,
	/// which includes RepeatIntervalMs and the type-specific fields, and the type tag is stored
	/// beside it.
	/// </summary>
	public RestScenarioAction FindRestScenarioAction(ScenarioAction scenarioAction) {
		var restActionParams = FindRestActionParams(scenarioAction);
		if (restActionParams == null) {
			return null;
		}
		var actionBodyJson = JsonConvert.SerializeObject(restActionParams);
		return new RestScenarioAction() {
			ActionType = restActionParams.GetScenarioActionType(),
			ActionBodyJson = actionBodyJson
		};
	}
	/// <summary>
	/// Binds the new action to a single channel, which is both its owner and the only entry in
	/// ChannelIdList. An unknown action type throws NotSupportedException from the deserializer.
	/// </summary>
	public ScenarioAction CreateScenarioAction(Guid channelId, RestScenarioAction restScenarioAction) {
		var restActionParams = DeserializeRestActionParams(restScenarioAction);
		return new ScenarioAction() {
			OwnerChannelId  = channelId,
			ChannelIdList   = new List<Guid>() { channelId },
			Action          = restActionParams.ToAction(),
			RepeatIntervalMs = restActionParams.RepeatIntervalMs
		};
	}
	
	/// <summary>
	/// Tests the action against each supported class by runtime type and copies its fields, plus
	/// the shared RepeatIntervalMs, into the matching params class. For example, a SendEmailAction
	/// yields RestSendingEmailActionParams with AdressFrom copied to EmailFrom. A subclass matches
	/// its base class's branch, and any other class returns null.
	/// </summary>
	private RestActionParams FindRestActionParams(ScenarioAction scenarioAction) {
		var enableRecordingAction = scenarioAction.Action as EnableRecAction;
		if (enableRecordingAction != null) {
			return new RestArchiveRecordingOnActionParams() {
				RepeatIntervalMs	= scenarioAction.RepeatIntervalMs,
				RecordingDurationMs = enableRecordingAction.TimeInterval
			};
		}
		// Recording off and alarm generation carry no fields beyond the repeat interval.
		if (scenarioAction.Action is DisableRecAction) {
			return new RestArchiveRecordingOffActionParams() {
				RepeatIntervalMs	= scenarioAction.RepeatIntervalMs
			};
		}
		var sendMailAction = scenarioAction.Action as SendEmailAction;
		if (sendMailAction != null) {
			return new RestSendingEmailActionParams() {
				RepeatIntervalMs		= scenarioAction.RepeatIntervalMs,
				EmailFrom				= sendMailAction.AdressFrom,
				EmailTo					= sendMailAction.AdressTo,
				EmailBody				= sendMailAction.MailMessage,
				FrameAttachmentEnabled	= sendMailAction.AttachFrame,
				EmailServerIndex		= sendMailAction.ServerIndex
			};
		}
		var setCameraOutputAction = scenarioAction.Action as SetCameraOutputAction;
		if (setCameraOutputAction != null) {
			return new RestExecutingCameraOutputActionParams() {
				RepeatIntervalMs		= scenarioAction.RepeatIntervalMs,
				OutputNumber			= setCameraOutputAction.PortID,
				OutputValue				= setCameraOutputAction.Value
			};
		}
		if (scenarioAction.Action is GenerateAlarmAction) {
			return new RestAlarmGenerationActionParams() {
				RepeatIntervalMs		= scenarioAction.RepeatIntervalMs
			};
		}
		return null;
	}
	/// <summary>
	/// Mirrors the branches of FindRestActionParams. A new action kind needs a case here and a
	/// branch there; otherwise it throws here or is dropped as null there.
	/// </summary>
	private static RestActionParams DeserializeRestActionParams(RestScenarioAction restScenarioAction) {
		switch(restScenarioAction.ActionType) {
			case RestScenarioActionType.ArchiveRecordingOn:			return JsonConvert.DeserializeObject<RestArchiveRecordingOnActionParams>(restScenarioAction.ActionBodyJson);
			case RestScenarioActionType.ArchiveRecordingOff:		return JsonConvert.DeserializeObject<RestArchiveRecordingOffActionParams>(restScenarioAction.ActionBodyJson);
			case RestScenarioActionType.SendingEmail:				return JsonConvert.DeserializeObject<RestSendingEmailActionParams>(restScenarioAction.ActionBodyJson);
			case RestScenarioActionType.ExecutingCameraOutput:		return JsonConvert.DeserializeObject<RestExecutingCameraOutputActionParams>(restScenarioAction.ActionBodyJson);
			case RestScenarioActionType.AlarmGeneration:			return JsonConvert.DeserializeObject<RestAlarmGenerationActionParams>(restScenarioAction.ActionBodyJson);
		}
		throw new NotSupportedException();
	}
}
