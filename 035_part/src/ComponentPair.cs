/*
 * Holds a FirstComponent followed by a SecondComponent, in declaration order.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct ComponentPair
{
    public FirstComponent First;
    public SecondComponent Second;
}
