/// <summary>
/// Pairs an object id and class id with that object's region.
/// </summary>
public struct ObjectRecord
	{
		public int Id;

		public int ClassId;

		public ObjectRegion Region;
	}
