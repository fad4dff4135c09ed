/*
 * Pairs a step handle with a pointer to a matrix record.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct LinkedNode
{
    public StepHandle Handle;
    public MatrixRecord* Node;
}
