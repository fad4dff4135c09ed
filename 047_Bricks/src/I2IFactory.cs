using Analysis.Bricks.Algorithms;
using System;

public static class TransformEstimator
{
	// Создание I2I преобразования по исходному и целевому массивам 2D точек
	public static I2ITransform EstimateTransform(System.Windows.Point[] source, System.Windows.Point[] target, int order)
	{
		int n = source.Length;
		int m = target.Length;
		if (n != m)
			throw new ArgumentException("Uncompatible point arrays for I2I transformation calculation");

		// Создание требуемого I2I-преобразования по дополнительным параметрам - начальному и конечному порядкам 
		I2ITransform result = CreateTransform(n, order);

		if (result is ApproximationTransform)
		{
			// Аппроксимационное преобразование - для него надо вычислить коэффициенты
			var approx = result as ApproximationTransform;
			CalcApproxCoefficients(source, target, order, n, approx);
		}
		else if (result is ProjectiveTransform)
		{
			// Преобразование через матрицу 3x3, применяемое к точкам с последующим делением на третью компоненту
			var persp = result as ProjectiveTransform; // Матрица 3x3 - размер определен
			CalcPerspectiveTransform(source, target, persp);
		}

		return result;
	}

	private static void CalcApproxCoefficients(System.Windows.Point[] source, System.Windows.Point[] target, int order, int n, ApproximationTransform approx)
	{
		// One least-squares system per output coordinate, with rows as points and columns as basis
		// terms; there should be at least order points.
		var A = new double[n, order];
		var B = new double[n, order];
		var target_x = new double[n];
		var target_y = new double[n];

		for (int k = 0; k < n; k++)
		{
			var b = approx.Basis(source[k]);
			for (int i = 0; i < order; i++)
			{
				A[k, i] = b[i].X;
				B[k, i] = b[i].Y;
			}
			target_x[k] = target[k].X;
			target_y[k] = target[k].Y;
		}

		var cx = NumericalMethods.SolveLeastSquaresVector(A, target_x);
		var cy = NumericalMethods.SolveLeastSquaresVector(B, target_y);

		approx.AssignCoefficients(cx, cy);
	}

	/// <summary>
	/// Builds the matrix that maps the four source points to the four target points as C = B·A⁻¹,
	/// where each matrix maps the unit basis to its points. Uses the first four points only.
	/// </summary>
	private static void CalcPerspectiveTransform(System.Windows.Point[] source_array, System.Windows.Point[] result_array, ProjectiveTransform projective)
	{
		var a = CalcMatrix(source_array);
		var b = CalcMatrix(result_array);
		var a_1 = Matrix.Invert(a);
		var c = Matrix.Multiply(b, a_1);

		// Теперь нужно получить 9 компонентов выходной матрицы
		var tdata = new double[9];
		int l = 0;
		for (int i = 0; i < 3; i++)
		{
			for (int k = 0; k < 3; k++)
			{
				tdata[l] = c[i, k];
				l++;
			}
		}

		// Присвоим исходному объекту матрицу трансформации
		projective.AssignMatrix(tdata);
	}

	/// <summary>
	/// Solves for scales λ so that λ1·p1 + λ2·p2 + λ3·p3 = p4 in homogeneous coordinates, then
	/// scales the columns of [p1 p2 p3] by λ. Any three collinear points make the system singular.
	/// </summary>
	private static Matrix CalcMatrix(System.Windows.Point[] sources)
	{
		var X1 = new double[3, 3];
		var Y1 = new double[3, 1];

		for (int i = 0; i < 3; i++)
		{
			X1[0, i] = sources[i].X;
			X1[1, i] = sources[i].Y;
			X1[2, i] = 1;
		}

		Y1[0, 0] = sources[3].X;
		Y1[1, 0] = sources[3].Y;
		Y1[2, 0] = 1.0;

		var system = new LinearSystem(X1, Y1);

		var a3x1 = Matrix.Solve(new Matrix(system.Coefficients), new Matrix(system.Constants));

		var a = new Matrix(3, 3);
		for (int i = 0; i < 3; i++)
		{
			a[i, i] = a3x1[i, 0];
		}
		return Matrix.Multiply(new Matrix(X1), a);
	}

	public static I2ITransform CreateTransform(int n, int order)
	{
		// Особый случай - размерность исходного массива и порядка аппроксимации задают перспективное преобразование
		if (n == 4 && order == 1)
			return new ProjectiveTransform();
		// Вообще преобразования
		if (n >= 3)
			return new PolynomialTransform(order);
		// Ошибка
		throw new ArgumentException("Could not get appropriate I2I transform");
	}
}

public class LinearSystem
{
	public readonly double[,] Coefficients;
	public readonly double[,] Constants;

	public LinearSystem(double[,] coefficients, double[,] constants)
	{
		Coefficients = coefficients;
		Constants = constants;
	}
}
