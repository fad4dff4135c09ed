/// <summary>
/// Holds time ranges with a start time, plus raw data read and written as bytes.
/// </summary>
internal interface ISnapshotStore
{
	void SetStartTime(System.DateTime time);

	System.Collections.Generic.List<ITimeRange> GetItems();

	void AddItem(ITimeRange item);

	byte[] GetData();

	void SetData(byte[] data);
}
