/*
 * Mutable camera settings holder; pan and tilt default to step 0.01 and scale 1, position to
 * BigRoomHorizontal, zoom to 0.5.
 */
using System;
using System.Windows;
using CommonTools.Indexator;

public class CameraSettings
{
	public Guid Id;

	public bool IsVisible;

	public bool IsLocked;

	public PositionSource Mode;

	public double Distance;

	public float PanStep = 0.01f;

	public float PanScale = 1f;

	public float TiltStep = 0.01f;

	public float TiltScale = 1f;

	public CamerasPositions Position = CamerasPositions.BigRoomHorizontal;

	public double Zoom = 0.5;
}
