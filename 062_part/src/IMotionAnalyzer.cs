/*
 * Motion analyzer contract: update from a byte buffer and object list, score, test motion, clear
 * objects.
 */
using System.Drawing;

public interface IMotionAnalyzer
	{
		void Update(byte[] p0, int p1, int p2, int p3, IObjectList p4, Rectangle p5);

		double GetScore(int p0, int p1, ObjectHandle p2);

		bool IsMoving(byte[] p0, ObjectHandle p1);

		void Clear(ObjectHandle p0);
	}
