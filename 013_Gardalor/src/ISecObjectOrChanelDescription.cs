/*
 * Guid and name common to security objects and channels.
 */
using System;

namespace Gardalor
{
    public interface ISecObjectOrChanelDescription
    {
        Guid Id { get; }
        string Name { get; }
    }
}
