/*
 * Holds four integers in a class whose fields keep declaration order when marshaled; the
 * parameterless constructor sets all four to zero.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public class IntQuad
{
    public int FirstValue;
    public int SecondValue;
    public int ThirdValue;
    public int FourthValue;
    public IntQuad()
    {
        FirstValue = 0;
        SecondValue = 0;
        ThirdValue = 0;
        FourthValue = 0;
    }

    public IntQuad(int i, int j, int k, int t)
    {
        FirstValue = i;
        SecondValue = j;
        ThirdValue = k;
        FourthValue = t;
    }
}
