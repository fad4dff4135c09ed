using System;

public class PolynomialFitter
{
	private int _order;

	/// <summary>
	/// Returns x⁰ … x^(order-1), so order is the coefficient count rather than the polynomial
	/// degree; it uses the order set by the last FitPolynomial call.
	/// </summary>
	public double[] ComputePowers(double x)
	{
		var result = new double[_order];
		for (int i = 0; i < _order; ++i)
		{
			result[i] = Math.Pow(x, i);
		}
		return result;
	}

	/// <summary>
	/// Least-squares fit of b ≈ Σ c_j·x^j; returns order coefficients with the lowest power first.
	/// </summary>
	public double[] FitPolynomial(double[] x, double[] b, int order)
	{
		// order-е приближение конечного результата
		_order = order;

		// Для начала вычисление матрицы A
		var xArray = new double[x.Length, order];
		for (int i = 0; i < x.Length; i++)
		{
			var listArr = ComputePowers(x[i]);
			for (int j = 0; j < order; j++)
			{
				xArray[i, j] = listArr[j];
			}
		}

		// Теперь будем искать c
		return NumericalMethods.SolveLeastSquaresVector(xArray, b);
	}
}
