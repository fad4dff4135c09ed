using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using System.Runtime.Serialization;

namespace Gardalor.Archiving
{
	/// <summary>
	/// Raw frame pixels; Stride is the bytes per row, so Bytes is expected to span Height rows of
	/// Stride bytes each.
	/// </summary>
	[Serializable]
	public class ArchiveFoundVideoFrame
	{
		public readonly int Width;
		public readonly int Height;
		/// <summary>
		/// Длина строки данных
		/// </summary>
		public readonly int Stride;
		public readonly int Format;
		public readonly byte[] Bytes;
		/// <summary>
		/// Если отсутствует, то это старый формат архива и извлечение кадра нужно включить мышку в график
		/// </summary>
		public readonly DateTime? FrameTime;

		public ArchiveFoundVideoFrame(
			int width, int height, int stride, int format,
			byte[] bytes,
			DateTime? frameTime)
		{
			Width = width;
			Height = height;
			Stride = stride;
			Format = format;
			Bytes = bytes;
			FrameTime = frameTime;
		}
	}

	//повтор типа ArchiveTimeInfo, но т.к. ArchiveTimeInfo - не Serialized тип, а 
	// ArchiveDateTimeInterval уже сериализован и у клиента - логично добавить его и для VMS

	/// <summary>
	/// Класс, описывающий операции с интервалом в архиве.
	/// </summary>
	[Serializable]
	public class ArchiveDateTimeInterval : IEquatable<ArchiveDateTimeInterval>, IComparable<ArchiveDateTimeInterval>
	{
		[OptionalField]
		readonly DateTime _startArchiveDateTime;
		[OptionalField]
		readonly DateTime _endArchiveDateTime;
		[OptionalField]
		readonly Guid _channelId;

		public DateTime StartArchiveDateTime
		{
			get { return _startArchiveDateTime; }
		}

		public DateTime EndArchiveDateTime
		{
			get { return _endArchiveDateTime; }
		}

		public Guid ChannelId
		{
			get { return _channelId; }
		}

		public ArchiveDateTimeInterval(DateTime startArchiveDateTime, DateTime endArchiveDateTime, Guid channelId)
		{
			_startArchiveDateTime = startArchiveDateTime;
			_endArchiveDateTime = endArchiveDateTime;
			_channelId = channelId;
		}

		/// <summary>
		/// Overrides neither object.Equals nor GetHashCode, so hash collections and == still use
		/// reference identity.
		/// </summary>
		public bool Equals(ArchiveDateTimeInterval other)
		{
			if (other == null)
				return false;
			return _startArchiveDateTime.Date.Equals(other.StartArchiveDateTime.Date) &&
				   _endArchiveDateTime.Date.Equals(other.EndArchiveDateTime.Date) &&
				   _channelId.Equals(other.ChannelId);
		}

		/// <summary>
		/// Orders by start time, then end time; the channel is ignored and a null other throws.
		/// </summary>
		public int CompareTo(ArchiveDateTimeInterval other)
		{
			var start_time_comparing = _startArchiveDateTime.CompareTo(other.StartArchiveDateTime);
			if(start_time_comparing != 0)
				return start_time_comparing;
			return _endArchiveDateTime.CompareTo(other.EndArchiveDateTime);
		}

		/// <summary>
		/// Проверка на перекрытие дат данного интервала с интервалом, указанным в параметре
		/// <param name="other"></param>
		/// <returns> true - если данный интервал "захватывает" переданный интервал. В случае разделения интервалов на 1 день.</returns>
		/// </summary>
		public bool IsOverlapping(ArchiveDateTimeInterval other)
		{
			if (other == null)
				return false;

			var left_diff = (StartArchiveDateTime.Date - other.EndArchiveDateTime.Date).Days;
			var right_diff = (other.StartArchiveDateTime.Date - EndArchiveDateTime.Date).Days;
			return left_diff <= 1 && right_diff <= 1;
		}
	}

	/// <summary>
	/// Serializable search options; all SelectedItems arguments are required non-null, while times,
	/// comment and paging values are taken unchecked.
	/// </summary>
	[Serializable]
	public class FindUnifiedLogEventsOptions
	{
		public FindUnifiedLogEventsOptions(SelectedItemsStrict<Guid> selectedChannels,
			SelectedItems<EventCategories> selectedCategories, SelectedItemsStrict<Guid> selectedEventTypes,
			DateTime? startTime, DateTime? finishTime,
			SelectedItems<EventInitiatorTypes> selectedInitiatorTypes, SelectedItems<Guid> selectedInitiators,
			bool isSearchFromBegin, int offset, int limit, string comment, ArchiveTypes archiveType)

		{
			if (selectedChannels == null)
				throw new ArgumentNullException("selectedChannels");
			if (selectedCategories == null)
				throw new ArgumentNullException("selectedCategories");
			if (selectedInitiatorTypes == null)
				throw new ArgumentNullException("selectedInitiatorTypes");
			if (selectedInitiators == null)
				throw new ArgumentNullException("selectedInitiators");
			if (selectedEventTypes == null)
				throw new ArgumentNullException("selectedEventTypes");
			_startTime = startTime;
			_finishTime = finishTime;
			_selectedChannels = selectedChannels;
			_comment = comment;
			_selectedCategories = selectedCategories;
			_selectedInitiatorTypes = selectedInitiatorTypes;
			_selectedInitiators = selectedInitiators;
			_selectedEventTypes = selectedEventTypes;
			_isSearchFromBegin = isSearchFromBegin;
			_offset = offset;
			_limit = limit;
			_archiveType = archiveType;
		}

		/// <summary>
		/// Every field is optional so options saved before a field existed still load; such fields
		/// keep their default, so they may be null even though the constructor forbids it.
		/// </summary>
		[OptionalField]
		readonly SelectedItemsStrict<Guid> _selectedChannels;
		[OptionalField]
		readonly SelectedItems<EventCategories> _selectedCategories;
		[OptionalField]
		readonly DateTime? _startTime;
		[OptionalField]
		readonly DateTime? _finishTime;
		[OptionalField]
		readonly SelectedItems<EventInitiatorTypes> _selectedInitiatorTypes;
		[OptionalField]
		readonly SelectedItems<Guid> _selectedInitiators;
		[OptionalField] 
		private readonly SelectedItemsStrict<Guid> _selectedEventTypes;
		[OptionalField]
		readonly bool _isSearchFromBegin;
		[OptionalField]
		readonly int _offset;
		[OptionalField]
		readonly int _limit;
		[OptionalField]
		readonly string _comment;
		[OptionalField]
		private ArchiveTypes _archiveType;

		/// <summary>
		/// Выбранепные для поиска ID каналов.
		/// </summary>
		public SelectedItemsStrict<Guid> SelectedChannels
		{
			get { return _selectedChannels; }
		}

		/// <summary>
		/// Выбранные для поиска категории событий.
		/// </summary>
		public SelectedItems<EventCategories> SelectedCategories 
		{
			get 
			{
				return _selectedCategories;
			}
		}

		/// <summary>
		/// Искать события начиная с этого времени.
		/// </summary>
		public DateTime? StartTime
		{
			get { return _startTime; }
		}

		/// <summary>
		/// Искать события заканчивая этим временем.
		/// </summary>
		public DateTime? FinishTime
		{
			get { return _finishTime; }
		}

		/// <summary>
		/// Выбранные для поиска типы инициаторов событий.
		/// </summary>
		public SelectedItems<EventInitiatorTypes> SelectedInitiatorTypes
		{
			get { return _selectedInitiatorTypes; }
		}

		/// <summary>
		/// Выбранные для поиска инициаторы событий.
		/// </summary>
		public SelectedItems<Guid> SelectedInitiators
		{
			get { return _selectedInitiators; }
		}

		/// <summary>
		/// Выбранные для поиска типы событий.
		/// </summary>
		public SelectedItemsStrict<Guid> SelectedEventTypes
		{
			get { return _selectedEventTypes; }
		}

		/// <summary>
		/// true - искать события начиная с самого начала
		/// </summary>
		public bool IsSearchFromBegin
		{
			get { return _isSearchFromBegin; }
		}

		/// <summary>
		/// выдежка событий для пагинации
		/// </summary>
		public int Offset
		{
			get { return _offset; }
		}

		/// <summary>
		/// количество собитий для пагинации
		/// </summary>
		public int Limit
		{
			get { return _limit; }
		}

		/// <summary>
		/// строка-комментарий для отображения в списке поиска - с какими параметрами поиск выполнялся
		/// </summary>
		public string Comment
		{
			get { return _comment; }
		}

		/// <summary>
		/// Тип архива
		/// </summary>
		public ArchiveTypes ArchiveType
		{
			get { return _archiveType; }
		}

		/// <summary>
		/// A zero archive type means the field was absent in the saved data, so Main is substituted
		/// after loading.
		/// </summary>
		[OnDeserialized]
		void OnDeserializedMethod(StreamingContext context)
		{
			// Инициализируем поля, которые могут отсутствовать в сериализованном файле и быть проинциализированы в конструкторе по умолчанию.
			// Гарантируем возникшую валидность данных, которые могли быть загружены из старого файла.
			if (_archiveType == 0)
			{
				//инициализация значением для обратной совместимости. ArchiveType был добавлен в октябре 2013
				_archiveType = ArchiveTypes.Main;
			}
		}
	}

	/// <summary>
	/// Same rules as FindUnifiedLogEventsOptions, but only channels and categories are required;
	/// the event type id and query options may be empty or null.
	/// </summary>
	[Serializable]
	public class FindSpecialEventsOptions
	{
		public FindSpecialEventsOptions(SelectedItemsStrict<Guid> selectedChannels, Guid selectedEventTypeId,
			SelectedItems<EventCategories> selectedCategories, DateTime? startTime, DateTime? finishTime,
			bool isSearchFromBegin, int offset, int limit, string comment, ArchiveTypes archiveType, RawQueryOptions queryOptions)
		{
			if (selectedChannels == null)
				throw new ArgumentNullException("selectedChannels");
			if (selectedCategories == null)
				throw new ArgumentNullException("selectedCategories");
			_selectedChannels = selectedChannels;
			_selectedEventTypeId = selectedEventTypeId;
			_startTime = startTime;
			_finishTime = finishTime;
			_comment = comment;
			_selectedCategories = selectedCategories;
			_isSearchFromBegin = isSearchFromBegin;
			_offset = offset;
			_limit = limit;
			_archiveType = archiveType;
			_queryOptions = queryOptions;
		}

		[OptionalField]
		readonly SelectedItemsStrict<Guid> _selectedChannels;
		[OptionalField]
		readonly Guid _selectedEventTypeId;
		[OptionalField]
		readonly SelectedItems<EventCategories> _selectedCategories;
		[OptionalField]
		readonly DateTime? _startTime;
		[OptionalField]
		readonly DateTime? _finishTime;
		[OptionalField]
		readonly bool _isSearchFromBegin;
		[OptionalField]
		readonly int _offset;
		[OptionalField]
		readonly int _limit;
		[OptionalField]
		readonly string _comment;
		[OptionalField]
		private ArchiveTypes _archiveType;
		[OptionalField]
		readonly RawQueryOptions _queryOptions;

		/// <summary>
		/// Выбранепные для поиска ID каналов.
		/// </summary>
		public SelectedItemsStrict<Guid> SelectedChannels
		{
			get { return _selectedChannels; }
		}

		/// <summary>
		/// Выбранный для поиска ID события.
		/// </summary>
		public Guid SelectedEventTypeId
		{
			get { return _selectedEventTypeId; }
		}

		/// <summary>
		/// Выбранные для поиска категории событий.
		/// </summary>
		public SelectedItems<EventCategories> SelectedCategories 
		{
			get 
			{
				return _selectedCategories;
			}
		}

		/// <summary>
		/// Искать события начиная с этого времени.
		/// </summary>
		public DateTime? StartTime
		{
			get { return _startTime; }
		}

		/// <summary>
		/// Искать события заканчивая этим временем.
		/// </summary>
		public DateTime? FinishTime
		{
			get { return _finishTime; }
		}

		/// <summary>
		/// true - искать события начиная с самого начала
		/// </summary>
		public bool IsSearchFromBegin
		{
			get { return _isSearchFromBegin; }
		}

		/// <summary>
		/// выдежка событий для пагинации
		/// </summary>
		public int Offset
		{
			get { return _offset; }
		}

		/// <summary>
		/// количество собитий для пагинации
		/// </summary>
		public int Limit
		{
			get { return _limit; }
		}

		/// <summary>
		/// строка-комментарий для отображения в списке поиска -
		/// с какими параметрами поиск выполнялся
		/// </summary>
		public string Comment
		{
			get { return _comment; }
		}

		/// <summary>
		/// Тип архива
		/// </summary>
		public ArchiveTypes ArchiveType
		{
			get { return _archiveType; }
		}

		/// <summary>
		/// Опции запросов в БД.
		/// </summary>
		public RawQueryOptions QueryOptions
		{
			get { return _queryOptions; }
		}

		/// <summary>
		/// As in FindUnifiedLogEventsOptions, a zero archive type from older data becomes Main.
		/// </summary>
		[OnDeserialized]
		void OnDeserializedMethod(StreamingContext context)
		{
			// Инициализируем поля, которые могут отсутствовать в сериализованном файле и быть проинциализированы в конструкторе по умолчанию.
			// Гарантируем возникшую валидность данных, которые могли быть загружены из старого файла.
			if (_archiveType == 0)
			{
				//инициализация значением для обратной совместимости. ArchiveType был добавлен в октябре 2013
				_archiveType = ArchiveTypes.Main;
			}
		}
	}

	/// <summary>
	/// Non-serialized counterpart of FindSpecialEventsOptions without an archive type; the same two
	/// collections are required.
	/// </summary>
	public class SpecialEventsSearchParams
	{
		public SpecialEventsSearchParams(SelectedItemsStrict<Guid> selectedChannels, Guid selectedEventTypeId,
			SelectedItems<EventCategories> selectedCategories, DateTime? startTime, DateTime? finishTime,
			bool isSearchFromBegin, int offset, int limit, string comment, RawQueryOptions queryOptions)
		{
			if (selectedChannels == null)
				throw new ArgumentNullException("selectedChannels");
			if (selectedCategories == null)
				throw new ArgumentNullException("selectedCategories");
			SelectedChannels = selectedChannels;
			SelectedEventTypeId = selectedEventTypeId;
			StartTime = startTime;
			FinishTime = finishTime;
			Comment = comment;
			SelectedCategories = selectedCategories;
			IsSearchFromBegin = isSearchFromBegin;
			Offset = offset;
			Limit = limit;
			QueryOptions = queryOptions;
		}

		/// <summary>
		/// Выбранные для поиска ID каналов.
		/// </summary>
		public readonly SelectedItemsStrict<Guid> SelectedChannels;

		/// <summary>
		/// Выбранный для поиска ID события.
		/// </summary>
		public readonly Guid SelectedEventTypeId;

		/// <summary>
		/// Выбранные для поиска категории событий.
		/// </summary>
		public readonly SelectedItems<EventCategories> SelectedCategories;

		/// <summary>
		/// Искать события начиная с этого времени.
		/// </summary>
		public readonly DateTime? StartTime;

		/// <summary>
		/// Искать события заканчивая этим временем.
		/// </summary>
		public readonly DateTime? FinishTime;
		/// <summary>
		/// true - искать события начиная с самого начала
		/// </summary>
		public readonly bool IsSearchFromBegin;

		/// <summary>
		/// выдежка событий для пагинации
		/// </summary>
		public readonly int Offset;

		/// <summary>
		/// количество собитий для пагинации
		/// </summary>
		public readonly int Limit;

		/// <summary>
		/// строка-комментарий для отображения в списке поиска -
		/// с какими параметрами поиск выполнялся
		/// </summary>
		public readonly string Comment;

		/// <summary>
		/// Опции запросов в БД.
		/// </summary>
		public readonly RawQueryOptions QueryOptions;
	}

	/// <summary>
	/// Non-serialized counterpart of FindUnifiedLogEventsOptions without an archive type; the same
	/// five collections are required.
	/// </summary>
	public class UnifiedLogEventsSearchParams
	{
		public UnifiedLogEventsSearchParams(SelectedItemsStrict<Guid> selectedChannels,
			SelectedItems<EventCategories> selectedCategories, SelectedItemsStrict<Guid> selectedEventTypes,
			DateTime? startTime, DateTime? finishTime,
			SelectedItems<EventInitiatorTypes> selectedInitiatorTypes, SelectedItems<Guid> selectedInitiators,
			bool isSearchFromBegin, int offset, int limit, string comment)
		{
			if (selectedChannels == null)
				throw new ArgumentNullException("selectedChannels");
			if (selectedCategories == null)
				throw new ArgumentNullException("selectedCategories");
			if (selectedInitiatorTypes == null)
				throw new ArgumentNullException("selectedInitiatorTypes");
			if (selectedInitiators == null)
				throw new ArgumentNullException("selectedInitiators");
			if (selectedEventTypes == null)
				throw new ArgumentNullException("selectedEventTypes");
			StartTime = startTime;
			FinishTime = finishTime;
			SelectedChannels = selectedChannels;
			Comment = comment;
			SelectedCategories = selectedCategories;
			SelectedInitiatorTypes = selectedInitiatorTypes;
			SelectedInitiators = selectedInitiators;
			SelectedEventTypes = selectedEventTypes;
			IsSearchFromBegin = isSearchFromBegin;
			Offset = offset;
			Limit = limit;
		}

		/// <summary>
		/// Выбранепные для поиска ID каналов.
		/// </summary>
		public readonly SelectedItemsStrict<Guid> SelectedChannels;

		/// <summary>
		/// Выбранные для поиска категории событий.
		/// </summary>
		public readonly SelectedItems<EventCategories> SelectedCategories; 

		/// <summary>
		/// Искать события начиная с этого времени.
		/// </summary>
		public readonly DateTime? StartTime;

		/// <summary>
		/// Искать события заканчивая этим временем.
		/// </summary>
		public readonly DateTime? FinishTime;

		/// <summary>
		/// Выбранные для поиска типы инициаторов событий.
		/// </summary>
		public readonly SelectedItems<EventInitiatorTypes> SelectedInitiatorTypes;

		/// <summary>
		/// Выбранные для поиска инициаторы событий.
		/// </summary>
		public readonly SelectedItems<Guid> SelectedInitiators;

		public readonly SelectedItemsStrict<Guid> SelectedEventTypes;

		/// <summary>
		/// true - искать события начиная с самого начала
		/// </summary>
		public readonly bool IsSearchFromBegin;

		/// <summary>
		/// выдежка событий для пагинации
		/// </summary>
		public readonly int Offset;

		/// <summary>
		/// количество собитий для пагинации
		/// </summary>
		public readonly int Limit;

		/// <summary>
		/// строка-комментарий для отображения в списке поиска - с какими параметрами поиск выполнялся
		/// </summary>
		public readonly string Comment;
	}

	[Serializable]
	public class FindUnifiedLogEventsResult
	{
		/// <summary>
		/// The parameterless form gives an empty array rather than null, so callers can enumerate
		/// the result directly.
		/// </summary>
		public FindUnifiedLogEventsResult()
		{
			MinArchiveTime = null;
			EventsWithInitiator = new IArchiveEventWithInitiator[] { };
		}

		public FindUnifiedLogEventsResult(DateTime? minArchiveTime, IArchiveEventWithInitiator[] eventsWithInitiator)
		{
			MinArchiveTime = minArchiveTime;
			EventsWithInitiator = eventsWithInitiator;
		}
		#pragma warning disable 0169, 0649
		[OptionalField]
		public readonly DateTime? MinArchiveTime;
		[OptionalField]
		public readonly IArchiveEventWithInitiator[] EventsWithInitiator;
		#pragma warning restore 0169, 0649
	}

	public static class RawQueryOptionsHelper
	{
		/// <summary>
		/// Фильтр по множеству выбранных значений.
		/// </summary>
		public static void AddComparison<T>(RawQueryOptions queryOptions, int columnIndex, 
			ArchiveDbDataComparisonTypes comparisonType, SelectedItems<T> selectedItems){
			// When everything is selected no filter is added, so the query is not narrowed by this
			// column.
			if(selectedItems.All == true){
				return;
			}
			// Items are boxed to object because the query takes untyped values; an empty selection
			// with All false still calls AddComparison with empty lists.
			var items = selectedItems.Items.Cast<object>().ToList();
			var columnIndexes = new List<int>();
			var comparisonTypes = new List<ArchiveDbDataComparisonTypes>();
			var values = new List<object>();
			foreach(var item in items){
				columnIndexes.Add(columnIndex);
				comparisonTypes.Add(comparisonType);
				values.Add(item);
			}
			queryOptions.AddComparison(columnIndexes,comparisonTypes,values);
		}
	}
	

	public class EventTypeInfo
	{
		public Guid Id;
		public string Name;
		public string[] SubClassNames;

		public EventTypeInfo(Guid id, string name, string[] subClassNames)
		{
			Id = id;
			Name = name;
			SubClassNames = subClassNames;
		}
	}
}
