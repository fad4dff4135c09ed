/*
 * Converts a channel's event handlers, which map an event GUID to an ordered list of scenario
 * actions, to REST scenarios and back. Only events and actions that the shared mapper can
 * translate are shown or changed. Actions it cannot translate stay where they are in each list.
 * ModifySecChannel merges each incoming scenario into the matching handler list, then drops
 * handlers for mapped events that the request left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.Channels.Scenarios;

internal class ScenarioConverter
{
	readonly RestScenarioMapper _mapper = new RestScenarioMapper();

	public List<RestScenario> ToRestScenarios(SecChannel secChannel)
	{
		List<RestScenario> restScenarios = new List<RestScenario>();

		// Event handlers the mapper cannot turn into a REST event type are left out of the result.
		foreach (var pair in secChannel.EventHandlers)
		{
			RestScenarioEventType? scenarioEventType = _mapper.ToEventType(pair.Key);
			if (scenarioEventType == null)
				continue;

			var restScenario = CreateRestScenario(scenarioEventType.Value, pair.Value);
			restScenarios.Add(restScenario);
		}

		return restScenarios;
	}

	public void ModifySecChannel(SecChannel secChannel, List<RestScenario> restScenarios)
	{
		foreach (var restScenario in restScenarios)
		{
			ModifySecChannelByRestScenario(secChannel, restScenario);
		}
		// ToList takes a snapshot so entries can be removed while iterating. A handler is removed
		// only if its event maps to a REST type that no incoming scenario names. Unmapped handlers
		// are always kept.
		foreach (var pair in secChannel.EventHandlers.ToList().Where(pair => _mapper.ToEventType(pair.Key) != null
			&& restScenarios.All(restScenario => restScenario.EventType != _mapper.ToEventType(pair.Key))))
		{
			secChannel.EventHandlers.Remove(pair.Key);
		}
	}

	private void ModifySecChannelByRestScenario(SecChannel secChannel, RestScenario restScenario)
	{
		var scenarioEventType = _mapper.ToEventGuid(restScenario.EventType);
		if (scenarioEventType == null)
			return;

		// Creates an empty handler list on first use so the merge always has a list to work on.
		if (secChannel.EventHandlers.ToList().Where(pair => pair.Key == scenarioEventType.Value).Any() == false)
		{
			secChannel.EventHandlers.Add(scenarioEventType.Value, new List<Gardalor.Scenario.ScenarioAction>());
		}

		var scenarioActions = secChannel.EventHandlers.First(pair => pair.Key == scenarioEventType.Value).Value;

		// Null actions count as an empty list, which leads RemoveOutdatedScenarios to strip every
		// supported action from the handler.
		var restScenarioActions = restScenario.Actions ?? new List<RestScenarioAction>();
		UpdateScenarios(secChannel.Id, scenarioActions, restScenarioActions);
	}

	private RestScenario CreateRestScenario(RestScenarioEventType scenarioEventType,
		List<Gardalor.Scenario.ScenarioAction> scenaryActions)
	{
		// Actions the mapper cannot represent are dropped, so a REST scenario lists only the
		// supported subsequence of the handler.
		var restScenarioActions = scenaryActions.Select(_mapper.FindRestScenarioAction).Where(restScenarioAction
			=> restScenarioAction != null).ToList();
		return new RestScenario()
		{
			EventType = scenarioEventType,
			Actions = restScenarioActions
		};
	}

	private void UpdateScenarios(Guid channelId, List<Gardalor.Scenario.ScenarioAction> scenarioActions,
		List<RestScenarioAction> restScenarioActions)
	{
		// Lines up the supported actions with the incoming list by position. The supported
		// subsequence is rebuilt on each pass because the list changes. If the types match, the
		// action is replaced in place; otherwise the new one is inserted after supported action
		// i-1, or at the front. Example: [A:X, U(unsupported), B:Y] with incoming [X', Z']. Step 0
		// replaces A, giving [X', U, B]. Step 1 sees Y≠Z and inserts after X', giving [X', Z', U,
		// B]. The trim then removes B.
		for (var i = 0; i < restScenarioActions.Count; i++)
		{
			var actionsSupported = scenarioActions.Where(action
				=> _mapper.FindRestScenarioAction(action) != null).ToList();
			RestScenarioAction restScenarioAction = restScenarioActions[i];
			Gardalor.Scenario.ScenarioAction scenarioAction
				= _mapper.CreateScenarioAction(channelId, restScenarioAction);

			// Past the end of the supported actions this gives null, which does not equal a set
			// action type, so the new action is inserted.
			RestScenarioActionType? supportedActionType = FindSupportedActionType(actionsSupported, i);

			if (supportedActionType != restScenarioAction.ActionType)
			{
				if (i == 0)
				{
					scenarioActions.Insert(0, scenarioAction);
				}
				else
				{
					Gardalor.Scenario.ScenarioAction prevAction = actionsSupported[i - 1];
					var prevIndex = scenarioActions.FindIndex(action => action == prevAction);
					scenarioActions.Insert(prevIndex + 1, scenarioAction);
				}
			}
			else
			{
				Gardalor.Scenario.ScenarioAction curAction = actionsSupported[i];
				var curIndex = scenarioActions.FindIndex(action => action == curAction);
				scenarioActions.RemoveAt(curIndex);
				scenarioActions.Insert(curIndex, scenarioAction);
			}
		}

		RemoveOutdatedScenarios(scenarioActions, restScenarioActions);
	}

	private RestScenarioActionType? FindSupportedActionType(List<Gardalor.Scenario.ScenarioAction> actionsSupported,
		int actionsSupportedIndex)
	{
		// Guards the index, since the incoming list can be longer than the supported actions.
		if (actionsSupportedIndex >= actionsSupported.Count)
			return null;

		return _mapper.FindRestScenarioAction(actionsSupported[actionsSupportedIndex])?.ActionType;
	}

	private void RemoveOutdatedScenarios(List<Gardalor.Scenario.ScenarioAction> scenarioActions,
		List<RestScenarioAction> restScenarioActions)
	{
		// Removes the last supported action until the supported count equals the incoming count.
		// After the merge, the surplus supported actions sit at the end of the supported
		// subsequence, and unsupported actions are never removed.
		while (restScenarioActions.Count < scenarioActions.Where(action
				=> _mapper.FindRestScenarioAction(action) != null)
			.ToList()
			.Count)
		{
			scenarioActions.Remove(scenarioActions.Where(action =>
					_mapper.FindRestScenarioAction(action) != null)
				.ToList().Last());
		}
	}
}
