/*
 * Contract for a buffer that is filled from raw pixels and an item collection within bounds, and
 * that scores, matches and removes cluster items.
 */
using System.Drawing;
public interface IImageBuffer
{
	void FillRegion(byte[] pixels, int width, int height, int stride, IItemCollection items, Rectangle bounds);

	double ComputeScore(int x, int y, ClusterItem item);

	bool IsMatch(byte[] pixels, ClusterItem item);

	void Remove(ClusterItem item);
}
