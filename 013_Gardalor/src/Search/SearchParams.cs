/*
 * Serializable time range and result count held in public fields; the constructor stores its
 * values unchecked, and the empty constructor leaves DateTime.MinValue and 0.
 */
namespace Gardalor.Search
{
	[System.Serializable]
	public class SearchParams
	{
		public System.DateTime fromTime;

		public System.DateTime toTime;

		public int objectsNum;

		public SearchParams(System.DateTime fromTime, System.DateTime toTime, int objectsNum)
		{
			this.fromTime = fromTime;
			this.toTime = toTime;
			this.objectsNum = objectsNum;
		}

		public SearchParams()
		{
		}
	}
}
