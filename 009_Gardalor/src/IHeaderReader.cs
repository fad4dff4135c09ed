/*
 * Declares reading of a header's length and a record handle's flags.
 */
using Gardalor;

internal interface IHeaderReader
{
    uint ReadLength();
    ushort ReadFlags(RecordHandle handle);
}
