/*
 * Declares internal exception types for matrix and vector operations, all derived from
 * ApplicationException. MatrixException takes its message from the caller, and the rest carry a
 * fixed text.
 */
using System;

internal class MatrixException : ApplicationException
{
    public MatrixException(string s) : base(s)
    {
    }
}

internal class NullMatrixException : ApplicationException
{
    public NullMatrixException()
        : base("To do this operation, matrix can not be null")
    {
    }
}

internal class MatrixDimensionMismatchException : ApplicationException
{
    public MatrixDimensionMismatchException()
        : base("Dimension of the two matrices not suitable for this operation !")
    {
    }
}

internal class NonSquareMatrixException : ApplicationException
{
    public NonSquareMatrixException()
        : base("To do this operation, matrix must be a square matrix !")
    {
    }
}

/// <summary>
/// Its message concerns inversion with a zero determinant, while SingularMatrixException below
/// carries a general singular-matrix text.
/// </summary>
internal class ZeroDeterminantException : ApplicationException
{
    public ZeroDeterminantException()
        : base("Determinent of matrix equals zero, inverse can't be found !")
    {
    }
}

internal class InvalidVectorDimensionException : ApplicationException
{
    /// <summary>
    /// Its message requires a matrix of dimension [3, 1], that is, a three-element column vector.
    /// </summary>
    public InvalidVectorDimensionException()
        : base("Dimension of matrix must be [3 , 1] to do this operation !")
    {
    }
}

internal class SingularMatrixException : ApplicationException
{
    public SingularMatrixException()
        : base("Matrix is singular this operation cannot continue !")
    {
    }
}
