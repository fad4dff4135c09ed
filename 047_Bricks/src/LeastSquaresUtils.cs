/*
 * Forms least-squares normal equations from x, with one row per observation, and the observation
 * vector y, and returns the left and right sides as a LinearSystem. SolveLeastSquaresVector passes
 * that pair to Matrix.SubtractionVectorD2 and flattens the result into a one-dimensional array.
 */
using System;
// ReSharper disable InconsistentNaming

public static class NumericalMethods
{
    public static LinearSystem CreateLinear(double[,] x, double[] y)
    {
        // The row count of x must match the length of y; otherwise an ArgumentException is thrown.
        int n = x.GetLength(0);
        int ny = y.Length;

        // Проверяем размерности
        if (n != ny) throw new ArgumentException("Uncompatible matrix and vector dimensions for LS transform");

        // Вычисляем коэффициенты линейного преобразования
        // для x
        var w11m = new Matrix(x);

        var vm1 = new Matrix(Matrix.LinearVectorD2ToVector(y));
        // The transpose is kept before w11m is overwritten because it is needed again for the
        // right side.
        Matrix w11mTransposed = Matrix.Transpose(w11m);
        w11m = Matrix.Mult(w11mTransposed, w11m);
        // 1. правая часть w*z
        vm1 = Matrix.Mult(w11mTransposed, vm1);

        return new LinearSystem(w11m.Array, vm1.Array);
    }

    public static double[] SolveLeastSquaresVector(double[,] x, double[] y)
    {
        LinearSystem transform = CreateLinear(x, y);
        var error =
            Matrix.SubtractionVectorD2(new Matrix(transform.Coefficients), new Matrix(transform.Constants));
        return Matrix.VectorToLinearVectorD2(error.Array);
    }
}
