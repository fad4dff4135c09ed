namespace CommonTools.Indexator
{
	public enum CamerasPositions
	{
		StreetHorizontal,
		StreetVertical,
		BigRoomHorizontal,
		SmallRoomHorizontal,
		RoomVertical
	}
}
