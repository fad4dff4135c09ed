using System;

/// <summary>
/// Dense matrix of doubles with the operations the transforms and least-squares fits use.
/// </summary>
internal class Matrix
{
	private readonly double[,] _data;

	public Matrix(int rows, int columns)
	{
		_data = new double[rows, columns];
	}

	/// <summary>
	/// Wraps the array itself, without a copy.
	/// </summary>
	public Matrix(double[,] data)
	{
		if (data == null)
			throw new NullMatrixException();
		_data = data;
	}

	public int Rows { get { return _data.GetLength(0); } }
	public int Columns { get { return _data.GetLength(1); } }
	public double[,] Array { get { return _data; } }

	public double this[int row, int column]
	{
		get { return _data[row, column]; }
		set { _data[row, column] = value; }
	}

	public static Matrix Multiply(Matrix a, Matrix b)
	{
		if (a == null || b == null)
			throw new NullMatrixException();
		if (a.Columns != b.Rows)
			throw new MatrixDimensionMismatchException();
		var result = new Matrix(a.Rows, b.Columns);
		for (int i = 0; i < a.Rows; i++)
			for (int j = 0; j < b.Columns; j++)
			{
				double sum = 0;
				for (int k = 0; k < a.Columns; k++)
					sum += a[i, k] * b[k, j];
				result[i, j] = sum;
			}
		return result;
	}

	public static Matrix Mult(Matrix a, Matrix b)
	{
		return Multiply(a, b);
	}

	public static Matrix Transpose(Matrix m)
	{
		if (m == null)
			throw new NullMatrixException();
		var result = new Matrix(m.Columns, m.Rows);
		for (int i = 0; i < m.Rows; i++)
			for (int j = 0; j < m.Columns; j++)
				result[j, i] = m[i, j];
		return result;
	}

	/// <summary>
	/// Solves a·x = b for every column of b by Gaussian elimination with partial pivoting.
	/// </summary>
	public static Matrix Solve(Matrix a, Matrix b)
	{
		if (a == null || b == null)
			throw new NullMatrixException();
		if (a.Rows != a.Columns)
			throw new NonSquareMatrixException();
		if (b.Rows != a.Rows)
			throw new MatrixDimensionMismatchException();
		int n = a.Rows;
		int m = b.Columns;
		var lu = (double[,])a._data.Clone();
		var x = (double[,])b._data.Clone();
		for (int col = 0; col < n; col++)
		{
			int pivot = col;
			for (int r = col + 1; r < n; r++)
				if (Math.Abs(lu[r, col]) > Math.Abs(lu[pivot, col]))
					pivot = r;
			if (Math.Abs(lu[pivot, col]) < 1e-12)
				throw new SingularMatrixException();
			if (pivot != col)
			{
				for (int k = 0; k < n; k++)
					Swap(lu, pivot, col, k);
				for (int k = 0; k < m; k++)
					Swap(x, pivot, col, k);
			}
			for (int r = col + 1; r < n; r++)
			{
				double f = lu[r, col] / lu[col, col];
				if (f == 0)
					continue;
				for (int k = col; k < n; k++)
					lu[r, k] -= f * lu[col, k];
				for (int k = 0; k < m; k++)
					x[r, k] -= f * x[col, k];
			}
		}
		for (int row = n - 1; row >= 0; row--)
			for (int k = 0; k < m; k++)
			{
				double sum = x[row, k];
				for (int c = row + 1; c < n; c++)
					sum -= lu[row, c] * x[c, k];
				x[row, k] = sum / lu[row, row];
			}
		return new Matrix(x);
	}

	/// <summary>
	/// Solves the system by elimination (the same operation as Solve, under the name the
	/// least-squares code calls).
	/// </summary>
	public static Matrix SubtractionVectorD2(Matrix a, Matrix b)
	{
		return Solve(a, b);
	}

	public static Matrix Invert(Matrix m)
	{
		if (m == null)
			throw new NullMatrixException();
		if (m.Rows != m.Columns)
			throw new NonSquareMatrixException();
		var identity = new Matrix(m.Rows, m.Rows);
		for (int i = 0; i < m.Rows; i++)
			identity[i, i] = 1;
		try
		{
			return Solve(m, identity);
		}
		catch (SingularMatrixException)
		{
			throw new ZeroDeterminantException();
		}
	}

	/// <summary>
	/// A vector as a one-column array.
	/// </summary>
	public static double[,] LinearVectorD2ToVector(double[] vector)
	{
		var result = new double[vector.Length, 1];
		for (int i = 0; i < vector.Length; i++)
			result[i, 0] = vector[i];
		return result;
	}

	/// <summary>
	/// The first column of an array as a vector.
	/// </summary>
	public static double[] VectorToLinearVectorD2(double[,] column)
	{
		var result = new double[column.GetLength(0)];
		for (int i = 0; i < result.Length; i++)
			result[i] = column[i, 0];
		return result;
	}

	private static void Swap(double[,] data, int r1, int r2, int column)
	{
		double t = data[r1, column];
		data[r1, column] = data[r2, column];
		data[r2, column] = t;
	}
}
