/*
 * Contract for an analyzer set up from raw bytes, size, stride, object store and area, then
 * scoring objects.
 */
using System.Drawing;

public interface IMotionAnalyzer
{
	void Initialize(byte[] data, int width, int height, int stride, IObjectStore store, Rectangle area);
	double GetScore(int x, int y, ObjectRef obj);
	bool Matches(byte[] data, ObjectRef obj);
	void Reset(ObjectRef obj);
} 
