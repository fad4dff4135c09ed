using System;
using System.Collections.Generic;

namespace Gardalor.Archiving.InteractiveSearch
{
    /// <summary>The parameters of an interactive archive search: the channels searched.</summary>
    [Serializable]
    public class InteractiveSearchParams
    {
        public InteractiveSearchParams()
        {
            ChannelParams = new List<InteractiveSearchChannelParams>();
        }

        public List<InteractiveSearchChannelParams> ChannelParams { get; set; }
    }

    /// <summary>One channel of an interactive search.</summary>
    [Serializable]
    public class InteractiveSearchChannelParams
    {
        public Guid Channel { get; set; }
    }
}
