using System;

namespace Analysis.Bricks.Algorithms
{
	/// <summary>
	/// Базовый класс системы преобразования 2D точек различных размерностей в точки 2D плоскости
	/// </summary>
	public abstract class I2ITransform : UnitaryTransform<System.Windows.Point>
	{

	}

	/// <summary>
	/// Класс преобразования 2D точек с помощью 3x3 матрицы, с последующим делением на z-координату
	/// </summary>
	public class ProjectiveTransform : I2ITransform
	{
		protected Homography _pMatrix;

		// Непосредственное преобразование
		public override System.Windows.Point Transform(System.Windows.Point p)
		{
			return Homography.Transform(_pMatrix, p);
		}

		// Назначение матрицы из массива 9 произвольных компонент
		public void AssignMatrix(double[] data)
		{
			// Elements are read in row-major order.
			if (data.Length != 9)
				throw new ArgumentException("Uncompatible data for 3x3 matrix");

			_pMatrix = new Homography(data[0], data[1], data[2], data[3], data[4], data[5], data[6], data[7], data[8]);
		}
	}

	/// <summary>
	/// Класс аппроксимационного преобразования 2D точек
	/// </summary>
	public abstract class ApproximationTransform : I2ITransform
	{
		protected int _order; // порядок аппроксимации
		protected double[] _cx; // коэффициенты полинома X координаты
		protected double[] _cy; // коэффициенты полинома Y координаты
		// Задание - вычисление базиса Basis
		public abstract System.Windows.Point[] Basis(System.Windows.Point p);
		// Непосредственное преобразование
		public override System.Windows.Point Transform(System.Windows.Point p)
		{
			var basis = Basis(p);
			double x = 0;
			double y = 0;
			// Each coordinate is a weighted sum of the first _order basis values, with separate
			// coefficients for X and Y.
			for (int i = 0; i < _order; i++)
			{
				x += _cx[i] * basis[i].X;
				y += _cy[i] * basis[i].Y;
			}
			return new System.Windows.Point(x, y);
		}

		// Порядок аппроксимации
		public int Order => _order;

		// Назначение коэффициентов аппроксимации
		public void AssignCoefficients(double[] xc, double[] yc)
		{
			if (xc.Length != _order || yc.Length != _order)
				throw new ArgumentException("Uncompatible coefficient arrays");
			Array.Copy(xc, _cx, _order);
			Array.Copy(yc, _cy, _order);
		}

		public ApproximationTransform(int order)
		{
			// Order must be at least 3.
			if (order < 3)
				throw new ArgumentException("Order of I2I approximation");
			_order = order;
			_cx = new double[_order];
			_cy = new double[_order];
		}
	}

	/// <summary>
	/// Класс полиномиального преобразования 2D точек произвольного порядка
	/// </summary>
	public class PolynomialTransform : ApproximationTransform
	{
		public override System.Windows.Point[] Basis(System.Windows.Point p)
		{
			// Basis terms are ordered by total degree: 1, x, y, x², xy, y², ... and cut off at
			// _order terms; order 6 gives a full quadratic. Both coordinates of each term carry
			// the same value.
			var basis = new System.Windows.Point[_order];
			basis[0] = new System.Windows.Point(1, 1);
			double x = p.X;
			double y = p.Y;
			int n = 1;
			int k = 0;
			while (n < _order)
			{
				++k;
				for (int i = 0; i <= k; i++)
				{
					double b = Math.Pow(x, k - i) * Math.Pow(y, i);
					basis[n] = new System.Windows.Point(b, b);
					n++;
					if (n >= _order) break;
				}
			}
			return basis;
		}

		public PolynomialTransform(int order) : base(order)
		{
		}
	}
}
