/*
 * Wraps a native cluster record by copying its Pixels pointer and Origin; Origin serves as the
 * center, and Pixels is dereferenced into a SafeContour.
 */
namespace Analysis.Bricks
{
	public class SafeCluster : SafeData<PointerPoint>
	{
		internal unsafe SafeCluster(PointerPoint cluster)
		{
			Target = new PointerPoint()
			{
				Pixels = cluster.Pixels,
				Origin = cluster.Origin,
			};
		}

		public FloatPoint ClusterCenter
		{
			get { return Target.Origin; }
		}

		public unsafe SafeContour ClusterContour
		{
			get { return new SafeContour(*Target.Pixels); }
		}
	}
}
