/*
 * Contract for the reading side of a typed data queue: take one item or all items, with overloads
 * that take a timeout or return a wait handle, plus notification through a SynchronizationContext.
 */
using System.Collections.Generic;
using System.Threading;

namespace CommonTools.DataQueue
{
	public interface IQueueReader<T>
	{
		T Dequeue();

		T Dequeue(int millisecondTimeout);

		T Dequeue(out WaitHandle waitHandle);

		List<T> DequeueAll();

		List<T> DequeueAll(int millisecondTimeout);

		List<T> DequeueAll(out WaitHandle waitHandle);

		void SetNotifyData(SynchronizationContext context, SendOrPostCallback handler, bool onlyWhenEmpty);

		WaitHandle GetWaitHandle();

		bool HasData { get; }

		string GroupName { get; set; }

		bool IsClientServerQueue { get; set; }

		void Dispose();
	}
}
