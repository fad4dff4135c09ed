/// <summary>
/// Queues time ranges with an enqueue and a try-style dequeue.
/// </summary>
internal interface IPendingItemQueue
{
	bool TryDequeue(out ITimeRange item);

	void Enqueue(ITimeRange item);
}
