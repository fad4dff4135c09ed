/*
 * A security object holds channels and nested child objects, forming a tree.
 */
using System.Collections.Generic;

namespace Gardalor
{
    public interface ISecObjectDescription : ISecObjectOrChanelDescription
    {
        List<IChannelDescription> Channels { get; }
        List<ISecObjectDescription> ChildObject { get; }
    }
}
