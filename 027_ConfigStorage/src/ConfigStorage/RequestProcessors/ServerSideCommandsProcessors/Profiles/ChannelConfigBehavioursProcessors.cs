/*
 * Serializable reply shapes for profiles. A Profile has an id, name, grid type and a list of
 * cells, each placing a camera id at a grid position, while MapInfo carries only an id and a name.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

namespace ConfigStorage.RequestProcessors.ServerSideCommandsProcessors.Profiles
{
	[Serializable]
	public class ProfileCell
	{
		public int Position { get; set; }
		public Guid CameraId { get; set; }
	}

	[Serializable]
	public class MapInfo
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
	}

	[Serializable]
	public class Profile
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public GridTypes GridType { get; set; }
		public List<ProfileCell> Cells { get; set; }
	}
}
