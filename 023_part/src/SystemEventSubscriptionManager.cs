/*
 * Sends core events to the server and keeps system-event subscriptions for the workstation. System
 * events go out through the system events channel; other events become a GenerateEventCommand on
 * the real-time camera channel for the event's channel id. Subscriptions are keyed by subscriber
 * id, and _subscriberIds records each id registered on the channel. Every public subscribe first
 * removes any earlier subscription with the same id, so an id holds at most one. List changes and
 * channel subscribe calls happen under _syncRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public class SystemEventSubscriptionManager : ISystemEventSubscriptionManager
{
    readonly IRtChannelsController _rtChannelsController;

    readonly IRealTimeSystemEventsChannel _systemEventsChannel;
    /// <summary>
    /// Lets UnsubscribeAll release every registered id and lets the internal unsubscribe skip ids
    /// the channel never received.
    /// </summary>
    readonly List<Guid> _subscriberIds = new List<Guid>();

    /// <summary>
    /// The private helpers below take no lock themselves and rely on the public callers holding
    /// this one.
    /// </summary>
    readonly object _syncRoot = new object();

    public SystemEventSubscriptionManager(IRtChannelsController rtChannelsController, ClientRealTimeSystemEventsChannel clientRealTimeSystemEventsChannel)
    {
        if (rtChannelsController == null)
            throw new ArgumentNullException(nameof(rtChannelsController));
		if (clientRealTimeSystemEventsChannel == null)
            throw new ArgumentNullException(nameof(clientRealTimeSystemEventsChannel));
		
        _rtChannelsController = rtChannelsController;
		_systemEventsChannel = clientRealTimeSystemEventsChannel;
    }
	
	public void GenerateCoreEventOnServer(CoreEvent coreEvent)
	{
		if (coreEvent.IsSystemEvent)
		{
			lock(_syncRoot)
			{
				_systemEventsChannel.GenerateSystemEventOnServer(coreEvent);
			}
		}
		else
		{
			var realTimeCameraChannel = _rtChannelsController.GetRealTimeCameraChannel(coreEvent.ChannelId);
			// When no camera channel exists for the id, the ?. skips the call and the event is not
			// sent.
			realTimeCameraChannel?.ExecCommand(new GenerateEventCommand(coreEvent), true);
		}
	}

    #region Методы подписки/отписки событий внутри рабочей станции

    /// <summary>
    /// Отписаться от события рабочей станции
    /// </summary>
    /// <param name="subscriberId">id подписки</param>
	public void UnsubscribeSystemEvent(Guid subscriberId)
	{
		lock(_syncRoot)
		{
			UnsubscribeSystemEventInternal(subscriberId);	
		}
	}

	/// <summary>
	/// Подписаться на конкретное системное событие
	/// </summary>
	/// <param name="subscriberId">id подписки</param>
	/// <param name="systemEventType">Отслеживаемое системное событие</param>
	/// <param name="handler">Обработчик системного события</param>
	public void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler)
	{
		if (systemEventType == null)
			throw new ArgumentNullException(nameof(systemEventType));

		if (handler == null)
			throw new ArgumentNullException(nameof(handler));

		lock(_syncRoot)
		{
			// A second call with the same id replaces the old handler instead of adding another,
			// e.g. subscribing id A to type X and then to type Y leaves only Y.
			UnsubscribeSystemEventInternal(subscriberId);
			SubscribeSystemEventInternal(subscriberId, systemEventType, handler);	
		}	
	}

    /// <summary>
    /// Подписаться на все системные события
    /// </summary>
    /// <param name="subscriberId">id подписки</param>
    /// <param name="handler">Обработчик системного события</param>
    public void SubscribeSystemEvent(Guid subscriberId, NewChannelEventEventHandler handler)
    {
		if (handler == null)
			throw new ArgumentNullException(nameof(handler));

		lock(_syncRoot)
		{
			UnsubscribeSystemEventInternal(subscriberId);
			SubscribeAllSystemEventInternal(subscriberId, handler);	
		}
    }

	/// <summary>
	/// Отмена всех подписок на системные события
	/// (при поломке канала передачи событий)
	/// </summary>
	public void UnsubscribeAll()
	{
		lock(_syncRoot)
		{
			// The list is only read inside the loop and cleared afterwards, since changing a
			// List<T> while enumerating it throws.
			foreach (var subscriberId in _subscriberIds)
			{
				_systemEventsChannel.UnsubscribeEvents(subscriberId);
			}
			_subscriberIds.Clear();
		}
	}

	void UnsubscribeSystemEventInternal(Guid subscriberId)
	{
		// An unknown id returns without calling the channel, so unsubscribing twice does nothing
		// the second time.
		if (!_subscriberIds.Contains(subscriberId))
			return;

		_systemEventsChannel.UnsubscribeEvents(subscriberId);
		_subscriberIds.Remove(subscriberId);
	}

	void SubscribeSystemEventInternal(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler)
	{
		// The filter holds just the Guid from Type.GUID of the given event type.
		_systemEventsChannel.SubscribeEvents(subscriberId, new SystemEventsSubscriber(SelectedItems<Guid>.CreateSelective(systemEventType.GUID), handler));
		_subscriberIds.Add(subscriberId);
	}

	void SubscribeAllSystemEventInternal(Guid subscriberId, NewChannelEventEventHandler handler)
	{
		// CreateAll builds a filter with no single type, so this handler is set up for every
		// system event.
		_systemEventsChannel.SubscribeEvents(subscriberId, new SystemEventsSubscriber(SelectedItems<Guid>.CreateAll(), handler));
		_subscriberIds.Add(subscriberId);
	}

    #endregion
}
