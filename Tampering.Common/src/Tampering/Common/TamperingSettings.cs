using System;

namespace Tampering.Common
{
    /// <summary>
    /// Channel settings of the tampering analyst: the kinds of tampering that are looked for.
    /// </summary>
    [Serializable]
    public class TamperingSettings
    {
        public TamperingType Enum { get; set; }
    }
}
