/*
 * An immutable pair of trajectory and contour lists, built by ParseVisuals; the given lists are
 * stored as passed.
 */
using System.Collections.Generic;
using PeopleCounting3D.Common;

internal sealed class VisualData {
	private readonly IReadOnlyList<Trajectory> _trajectories;
	private readonly IReadOnlyList<Contour> _contours;

	public IReadOnlyList<Trajectory> Trajectories => _trajectories;
	public IReadOnlyList<Contour> Contours => _contours;

	public VisualData(IReadOnlyList<Trajectory> trajectories, IReadOnlyList<Contour> contours) {
		_trajectories = trajectories;
		_contours = contours;
	}
}
