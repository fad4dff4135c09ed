namespace CommonTools.Indexator
{
	public enum CamerasPositions
	{
		StreetHorizontal,
		StreetVertical,
		BigRoomHorizontal,
		SmallRoomHorizontal,
		RoomVertical,
		// The two positions that the configurator offers for a camera (a room, the default, and the street).
		Room = BigRoomHorizontal,
		Street = StreetHorizontal
	}
}
