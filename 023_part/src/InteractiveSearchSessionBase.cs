/*
 * Runs an interactive search across linked channels. StartSearch turns the chosen frame-part items
 * and channels into InteractiveSearchParams, stops any earlier task, then starts a SearchTask
 * supplied by the subclass. Each channel's time window is narrowed by channel delays taken from a
 * plan index, which is built once in the constructor. Found parts come back through
 * OnFramePartFound, which records their links and raises FramePartFound, while ActiveChanged keeps
 * SearchDone current. Links collected during one search are reported through LinksCollected when
 * the next search starts, and are then cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Common.CommonObjectModel;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.Search;
using Gardalor.Server.CameraArchiveSearchService.View;

public abstract class InteractiveSearchSessionBase : SearchBase
{
	private DateTime _fromTime;

	private DateTime _toTime;

	/// <summary>
	/// Linked-channel map read from settings; it is passed to every search task and flattened by
	/// GetLinkedChannels.
	/// </summary>
	private readonly Dictionary<Guid, List<Guid>> _linkedChannels;

	private SearchTask _searchTask;

	private bool _searchDone;

	private PlanIndex _planIndex;

	private readonly IEnumerable<Plan> _plans;

	private readonly SystemFabricAnalyser _systemFabricAnalyser;

	/// <summary>
	/// Stays null until the first StartSearch that has a LinksCollected subscriber; until then
	/// OnFramePartFound records nothing.
	/// </summary>
	private List<FramePartLink> _collectedLinks;

	public event LinksCollectedHandler LinksCollected;

	public event Action<SearchItem> FramePartFound;

	public event ActiveChangedHandler ActiveChanged;

	public DateTime FromTime
	{
		get
		{
			return _fromTime;
		}
		set
		{
			_fromTime = value;
		}
	}

	public DateTime ToTime
	{
		get
		{
			return _toTime;
		}
		set
		{
			_toTime = value;
		}
	}

	public bool SearchDone
	{
		get
		{
			return _searchDone;
		}
	}

	/// <summary>
	/// Each get wraps a fresh result of the subclass's GetSourceFramePart, so repeated reads return
	/// different instances.
	/// </summary>
	public SearchItem SourceItem
	{
		get
		{
			return new FramePartItem(GetSourceFramePart());
		}
	}

	/// <summary>
	/// Returns null when the feature-gate call returns false, so callers must handle a null handle.
	/// </summary>
	public ISearchHandle CreateHandle(SearchItem item)
	{
		if (!FeatureGate._k4CCiEJrRCuuwBUKiiJe5c3EnnAA())
		{
			return null;
		}
		return new SearchHandle(FramePartItem.ToFramePart(item));
	}

	/// <summary>
	/// Concatenates the value lists of every key in dictionary order; keys are not included and
	/// duplicates are kept.
	/// </summary>
	public List<Guid> GetLinkedChannels()
	{
		List<Guid> linkedChannels = new List<Guid>();
		foreach (KeyValuePair<Guid, List<Guid>> pair in _linkedChannels)
		{
			linkedChannels.AddRange(pair.Value);
		}
		return linkedChannels;
	}

	public virtual bool StartSearch(DateTime from, DateTime to, List<SearchItem> items, List<Guid> channels)
	{
		InteractiveSearchParams searchParams = BuildSearchParams(items.Select<SearchItem, FramePartWithReqId>(FramePartItem.ToFramePart).ToList<FramePartWithReqId>(), channels, from, to);
		return StartSearch(searchParams, items);
	}

	/// <summary>
	/// The order matters: links from the previous search are reported before the old task is
	/// stopped and the new one starts, and SearchDone is reset before Start can raise
	/// ActiveChanged. The method always returns true.
	/// </summary>
	private bool StartSearch(InteractiveSearchParams searchParams, List<SearchItem> items)
	{
		if (LinksCollected != null)
		{
			ReportCollectedLinks(items);
		}
		StopSearch();
		_searchDone = false;
		FromTime = ((SearchParams)searchParams).fromTime;
		ToTime = ((SearchParams)searchParams).toTime;
		// Passing the event's current delegate captures its subscribers at this moment, including
		// OnActiveChanged from the constructor; handlers added later do not reach this task.
		_searchTask = CreateSearchTask(searchParams, new Action<FramePartWithReqId>(OnFramePartFound), ActiveChanged, _linkedChannels);
		_searchTask.Start();
		return true;
	}

	/// <summary>
	/// Safe to call repeatedly, because the task is cleared after it is stopped.
	/// </summary>
	public void StopSearch()
	{
		if (_searchTask != null)
		{
			_searchTask.Stop();
			_searchTask = null;
		}
	}

	protected virtual void OnActiveChanged(bool done)
	{
		_searchDone = done;
	}

	/// <summary>
	/// Throws on any null argument. OnActiveChanged is subscribed here so that SearchDone follows
	/// every task this session starts.
	/// </summary>
	protected InteractiveSearchSessionBase(IEnumerable<Plan> plans, SystemFabricAnalyser analyseSystemFabric, SearchSettings settings)
	{
		if (plans == null)
		{
			throw new ArgumentNullException("plans");
		}
		if (analyseSystemFabric == null)
		{
			throw new ArgumentNullException("analyseSystemFabric");
		}
		if (settings == null)
		{
			throw new ArgumentNullException("settings");
		}
		_plans = plans;
		_systemFabricAnalyser = analyseSystemFabric;
		_linkedChannels = settings.GetLinkedChannels();
		InitializePlanIndex();
		_searchDone = false;
		ActiveChanged += new ActiveChangedHandler(OnActiveChanged);
	}

	/// <summary>
	/// Parts with a null link are still forwarded to FramePartFound, but are not recorded for
	/// LinksCollected.
	/// </summary>
	protected void OnFramePartFound(FramePartWithReqId framePart)
	{
		if (_collectedLinks != null && framePart != null && framePart.Link != null)
		{
			_collectedLinks.Add(framePart.Link);
		}
		// The handler is copied to a local so that an unsubscribe between the check and the call
		// cannot cause a null invocation.
		Action<SearchItem> handler = FramePartFound;
		if (handler != null)
		{
			handler(new FramePartItem(framePart));
		}
	}

	private static InteractiveSearchParams CreateDefaultSearchParams(DateTime from, DateTime to)
	{
		// Normalised rectangle that covers the whole frame.
		Rect videoBoundaries = new Rect(0.0, 0.0, 1.0, 1.0);
		return new InteractiveSearchParams(FramePartType.Src, from, to, videoBoundaries, 0.0, 1.0, 0.0, 1.0, 10000, default(double?), default(double?), true, true, null, null);
	}

	/// <summary>
	/// Creates one entry per channel over the full from..to range, then moves one channel to the
	/// front. frameParts must not be empty, because frameParts[0] is read when no part falls inside
	/// the window.
	/// </summary>
	protected List<InteractiveSearchChannelParams> BuildChannelParams(DateTime from, DateTime to, List<FramePartWithReqId> frameParts, List<Guid> channels)
	{
		List<InteractiveSearchChannelParams> channelParams = (from channel in channels
			select new InteractiveSearchChannelParams
			{
				Channel = channel,
				FromTime = @from,
				ToTime = to
			}).ToList<InteractiveSearchChannelParams>();
		// Both window bounds move earlier by the same margin, so the window keeps its length but
		// is shifted back in time.
		DateTime windowStart = from - TimeMargins._II92emqdUpXH3pxCxuDQz33WZVW;
		DateTime windowEnd = to - TimeMargins._II92emqdUpXH3pxCxuDQz33WZVW;
		List<FramePartWithReqId> inWindow = FilterByTime(frameParts, windowStart, windowEnd);
		// Takes the last match in list order, not the latest timestamp. If nothing is in the
		// window, it falls back to the channel of the first part.
		Guid firstChannel = inWindow.Count != 0 ? inWindow[inWindow.Count - 1].Link.srcid : frameParts[0].Link.srcid;
		for (int i = 0; i < channelParams.Count; i++)
		{
			InteractiveSearchChannelParams interactiveSearchChannelParams = channelParams[i];
			// Only the first match is moved to index 0, with the same full range. If the chosen
			// channel is not in the list, the order stays as it is.
			if (interactiveSearchChannelParams.Channel.Equals(firstChannel))
			{
				channelParams.RemoveAt(i);
				channelParams.Insert(0, new InteractiveSearchChannelParams
				{
					Channel = firstChannel,
					FromTime = from,
					ToTime = to
				});
				break;
			}
		}
		return channelParams;
	}

	protected List<FramePartWithReqId> FilterByTime(List<FramePartWithReqId> frameParts, DateTime after, DateTime before)
	{
		List<FramePartWithReqId> filtered = new List<FramePartWithReqId>();
		for (int i = 0; i < frameParts.Count; i++)
		{
			FramePartWithReqId framePartWithReqId = frameParts[i];
			// Both bounds are exclusive, so a part stamped exactly at after or before is dropped.
			if (framePartWithReqId.Link.timestmp > after && framePartWithReqId.Link.timestmp < before)
			{
				filtered.Add(framePartWithReqId);
			}
		}
		return filtered;
	}

	protected InteractiveSearchParams BuildSearchParams(List<FramePartWithReqId> frameParts, List<Guid> channels, DateTime from, DateTime to)
	{
		// The flags are set after the subclass builds the indexer params, so they override
		// whatever the subclass chose. Channel entries are built first and then narrowed.
		InteractiveSearchParams interactiveSearchParams = CreateDefaultSearchParams(from, to);
		interactiveSearchParams.IndexatorParams = CreateIndexatorParams(frameParts);
		interactiveSearchParams.IndexatorParams.StrongSearch = true;
		interactiveSearchParams.IndexatorParams.IsInterCameraSearch = true;
		List<InteractiveSearchChannelParams> channelParams = BuildChannelParams(from, to, frameParts, channels);
		AdjustChannelTimes(from, to, channelParams, frameParts);
		interactiveSearchParams.ChannelParams = channelParams;
		return interactiveSearchParams;
	}

	protected abstract FramePartWithReqId GetSourceFramePart();

	protected abstract SearchTask CreateSearchTask(InteractiveSearchParams searchParams, Action<FramePartWithReqId> onFound, ActiveChangedHandler onActiveChanged, Dictionary<Guid, List<Guid>> linkedChannels);

	protected abstract IndexatorSearchParams CreateIndexatorParams(List<FramePartWithReqId> frameParts);

	private void InitializePlanIndex()
	{
		_planIndex = null;
		// plans is checked in the constructor, so the index is always built here.
		if (_plans == null)
		{
			return;
		}
		_planIndex = _systemFabricAnalyser.CreatePlanIndex();
		_planIndex.Initialize(_plans.ToList<Plan>());
	}

	/// <summary>
	/// The list is left untouched when there is no plan index or no input. Otherwise the ranges are
	/// narrowed from the nearest links and re-sorted by FromTime, which replaces the front
	/// placement made by BuildChannelParams. List.Sort is unstable, so channels with equal FromTime
	/// may swap places.
	/// </summary>
	private void AdjustChannelTimes(DateTime from, DateTime to, List<InteractiveSearchChannelParams> channelParams, List<FramePartWithReqId> frameParts)
	{
		if (_planIndex == null)
		{
			return;
		}
		if (channelParams == null || channelParams.Count == 0 || frameParts == null || frameParts.Count == 0)
		{
			return;
		}
		DateTime nextTime;
		DateTime prevTime;
		Guid sID;
		Guid eID;
		// sID and eID receive the next and previous link channels. From-times are anchored on the
		// previous link and to-times on the next link.
		FindNearestLinks(from, to, frameParts, out nextTime, out prevTime, out sID, out eID);
		AdjustFromTimes(from, prevTime, channelParams, eID);
		AdjustToTimes(nextTime, to, channelParams, sID);
		if (channelParams.Count > 0)
		{
			channelParams.Sort((InteractiveSearchChannelParams first, InteractiveSearchChannelParams second) => first.FromTime.CompareTo(second.FromTime));
		}
	}

	/// <summary>
	/// prevTime is the latest part at or before from, and nextTime is the earliest part at or after
	/// to. Example: parts at 10:00 on A, 10:05 on B and 10:20 on C, with from 10:06 and to 10:15,
	/// give prev 10:05 on B and next 10:20 on C. When nothing matches, the time stays at MinValue
	/// or MaxValue and the channel is the first part's.
	/// </summary>
	private static void FindNearestLinks(DateTime from, DateTime to, List<FramePartWithReqId> frameParts, out DateTime nextTime, out DateTime prevTime, out Guid nextChannel, out Guid prevChannel)
	{
		prevChannel = frameParts[0].Link.srcid;
		prevTime = DateTime.MinValue;
		foreach (FramePartWithReqId part in frameParts)
		{
			if (part.Link.timestmp > prevTime && part.Link.timestmp <= from)
			{
				prevTime = part.Link.timestmp;
				prevChannel = part.Link.srcid;
			}
		}
		nextChannel = frameParts[0].Link.srcid;
		nextTime = DateTime.MaxValue;
		foreach (FramePartWithReqId part in frameParts)
		{
			if (part.Link.timestmp < nextTime && part.Link.timestmp >= to)
			{
				nextTime = part.Link.timestmp;
				nextChannel = part.Link.srcid;
			}
		}
	}

	/// <summary>
	/// FromTime becomes the later of from and linkTime + delay, and only for channels that have a
	/// delay entry. Example: a link at 10:05 with a 2 min delay and from at 10:06 gives 10:07.
	/// </summary>
	private void AdjustFromTimes(DateTime from, DateTime linkTime, List<InteractiveSearchChannelParams> channelParams, Guid channelId)
	{
		SortedList<Guid, TimeSpan> delays = _planIndex.GetChannelDelays(channelId, linkTime);
		for (int i = 0; i < channelParams.Count; i++)
		{
			InteractiveSearchChannelParams interactiveSearchChannelParams = channelParams[i];
			Guid channel = interactiveSearchChannelParams.Channel;
			TimeSpan delay;
			if (delays.TryGetValue(channel, out delay))
			{
				if (from > linkTime + delay)
				{
					interactiveSearchChannelParams.FromTime = from;
				}
				else
				{
					interactiveSearchChannelParams.FromTime = linkTime + delay;
				}
			}
			// Writing the element back keeps the list updated even if the element type is a value
			// type.
			channelParams[i] = interactiveSearchChannelParams;
		}
	}

	/// <summary>
	/// ToTime becomes the earlier of to and linkTime - delay. Example: a link at 10:20 with an 8
	/// min delay and to at 10:15 gives 10:12, while a 3 min delay would give 10:17, which is capped
	/// to 10:15.
	/// </summary>
	private void AdjustToTimes(DateTime linkTime, DateTime to, List<InteractiveSearchChannelParams> channelParams, Guid channelId)
	{
		SortedList<Guid, TimeSpan> delays = _planIndex.GetChannelDelays(channelId, linkTime);
		for (int i = 0; i < channelParams.Count; i++)
		{
			InteractiveSearchChannelParams interactiveSearchChannelParams = channelParams[i];
			Guid channel = interactiveSearchChannelParams.Channel;
			TimeSpan delay;
			if (delays.TryGetValue(channel, out delay))
			{
				if (linkTime - delay > to)
				{
					interactiveSearchChannelParams.ToTime = to;
				}
				else
				{
					interactiveSearchChannelParams.ToTime = linkTime - delay;
				}
			}
			channelParams[i] = interactiveSearchChannelParams;
		}
	}

	/// <summary>
	/// Reports only when there is a subscriber, links were collected and items is not empty. Both
	/// the source item and every entry in items are expected to be FramePartItem. The list is then
	/// cleared, or created on the first call, which starts link collection for the coming search.
	/// </summary>
	private void ReportCollectedLinks(List<SearchItem> items)
	{
		if (LinksCollected != null && _collectedLinks != null && _collectedLinks.Count > 0 && items != null && items.Count > 0)
		{
			List<FramePartLink> itemLinks = (from item in items
				select (item as FramePartItem).FramePart.Link).ToList<FramePartLink>();
			LinksCollected((SourceItem as FramePartItem).FramePart.Link, _collectedLinks, itemLinks);
		}
		if (_collectedLinks != null)
		{
			_collectedLinks.Clear();
			return;
		}
		_collectedLinks = new List<FramePartLink>();
	}
}
