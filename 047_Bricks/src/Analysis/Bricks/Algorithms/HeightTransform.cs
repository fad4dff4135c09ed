/*
 * Maps a point whose Time holds a height: its position goes through the floor transform, and its
 * height is rescaled by the ratio of two Y-to-height lines. The lines are built once in the
 * constructor, each from a pair of reference points.
 */
namespace Analysis.Bricks.Algorithms
{
	/// <summary>
	/// Базовый класс системы преобразования высот - 2D точек различных размерностей, соответствующих высотам, в значения высот в 3D
	/// </summary>
	public abstract class HeightTransform : UnitaryTransform<PointTime>
	{

	}

	public class PerspectiveHeightTransform : HeightTransform
	{
		protected I2ITransform _floorTransform;
		protected LinearTransform _yTransform1;
		protected LinearTransform _yTransform2;

		public PerspectiveHeightTransform(I2ITransform floorT, PointTime ho11, PointTime ho12, PointTime ho21, PointTime ho22)
		{
			_floorTransform = floorT;
			// If both reference points of a pair share a Y, the LinearTransform constructor sets
			// Scale to positive infinity.
			_yTransform1 = new LinearTransform(ho11.Position.Y, ho11.Time, ho12.Position.Y, ho12.Time);
			_yTransform2 = new LinearTransform(ho21.Position.Y, ho21.Time, ho22.Position.Y, ho22.Time);
		}

		public override PointTime Transform(PointTime o)
		{
			var pf = (System.Windows.Point)((SpaceTransform<System.Windows.Point, System.Windows.Point>)_floorTransform * o.Position);
			var k1 = (double)((SpaceTransform<double, double>)_yTransform1 * o.Position.Y);
			var k2 = (double)((SpaceTransform<double, double>)_yTransform2 * pf.Y);

			// The height is scaled by the second line's value at the mapped Y over the first
			// line's value at the source Y; e.g. Time 10, k1 = 2 and k2 = 3 give 15.
			double hnew = o.Time * (k2 / k1);

			return new PointTime() { Position = pf, Time = hnew };
		}
	}
}
