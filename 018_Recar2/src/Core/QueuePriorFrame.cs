/*
 * Buffers frames per ChannelId and caps each channel's list at the size given to the constructor.
 * Enqueue appends a frame and, once a channel holds more than that size, evicts the channel's
 * frame with the earliest Created. Peek reads the oldest frame newer than a given time without
 * removing it. All access locks the dictionary, and Enqueue's nested calls re-enter that same
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Recar2.Core
{
	public class QueuePriorFrame
	{
		public IList<int> Channels
		{
			get { lock (_list) { return _list.Keys.ToArray(); } }
		}

		private readonly IDictionary<int, List<QueueFrameInfo>> _list = new Dictionary<int, List<QueueFrameInfo>>();

		private readonly int _maxSize;

		public QueuePriorFrame(int maxSize)
		{
			_maxSize = maxSize;
		}


		public void Enqueue(QueueFrameInfo item)
		{
			lock (_list)
			{
				if (!_list.ContainsKey(item.ChannelId))
				{
					_list.Add(item.ChannelId, new List<QueueFrameInfo>());
				}

				// Eviction happens after the add and removes one frame per call. With maxSize 5, a
				// sixth frame is added and then the oldest of the six is dropped.
				_list[item.ChannelId].Add(item);
				// не допускаем переполнения
				if (Count(item.ChannelId) > _maxSize)
				{
					Dequeue(item.ChannelId);
				}
			}
		}

		/// <summary>
		/// Scans the whole list for the smallest Created; on equal times the first in list order is
		/// removed. Returns null for an unknown or empty channel.
		/// </summary>
		private QueueFrameInfo Dequeue(int channelId)
		{
			lock (_list)
			{
				if (_list.Count == 0 || !_list.ContainsKey(channelId) || _list[channelId].Count == 0)
				{
					return null;
				}

				QueueFrameInfo temp = _list[channelId][0];

				foreach (var t in _list[channelId])
				{
					if (temp.Created > t.Created)
					{
						temp = t;
					}
				}

				_list[channelId].Remove(temp);

				return temp;
			}
		}

		/// <summary>
		/// Смотрит, актуальные кадры для канала
		/// </summary>
		public QueueFrameInfo Peek(int channelId, DateTime lastPeekedCreated)
		{
			// Returns the frame with the earliest Created strictly after lastPeekedCreated, or
			// null. Passing back the Created of the last returned frame steps through the frames
			// oldest-first.
			lock (_list)
			{
				if (_list.Count == 0 || !_list.ContainsKey(channelId) || _list[channelId].Count == 0)
				{
					return null;
				}

				QueueFrameInfo returnItem = null;

				foreach (var t in _list[channelId].Where(t => t.Created > lastPeekedCreated))
				{
					if (returnItem == null)
					{
						returnItem = t;
						continue;
					}

					if (returnItem.Created > t.Created)
					{
						returnItem = t;
					}
				}

				return returnItem;
			}
		}

		public void Clear(int channelId)
		{
			// Runs under the lock, like the other members.
			lock (_list)
			{
				if (_list.ContainsKey(channelId))
				{
					_list[channelId].Clear();
				}
			}
		}

		/// <summary>
		/// Clears each channel's list and then removes the keys, so Channels is empty afterwards.
		/// </summary>
		public void ClearAll()
		{
            foreach (var channelId in Channels)
			{
				Clear(channelId);
			}

			lock (_list)
			{
				_list.Clear();
			}
		}

		public int Count(int channelId)
		{
			int count = 0;

			lock (_list)
			{
				List<QueueFrameInfo> value;

				if (_list.TryGetValue(channelId, out value))
				{
					count = value.Count;
				}
			}

			return count;
		}
	}
}
