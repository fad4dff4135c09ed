using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Config
{
    /// <summary>A site is the description of itself that the channel trees are built from.</summary>
    public partial class SecObject : ISecObjectDescription
    {
        public List<IChannelDescription> Channels
        {
            get { return channels.Cast<IChannelDescription>().ToList(); }
        }

        public List<ISecObjectDescription> ChildObject
        {
            get { return childObjects.Cast<ISecObjectDescription>().ToList(); }
        }
    }
}
