/// <summary>
/// Adjusts a count of consumers up or down by a given amount.
/// </summary>
public interface IConsumerCounter
{
	void AddConsumers(int cnt);

	void DelConsumers(int cnt);
}
