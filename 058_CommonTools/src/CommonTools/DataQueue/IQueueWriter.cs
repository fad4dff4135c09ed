/*
 * Writing side of a typed data queue: adds items and reports disposal.
 */
namespace CommonTools.DataQueue
{
	public interface IQueueWriter<T>
	{
		void Enqueue(T data);

		bool IsDisposed { get; }
	}
}
