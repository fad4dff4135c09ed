/*
 * Class attribute naming a panoramic mode, which derived classes inherit. The localized subclass
 * passes its string straight through to the same Name property.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [AttributeUsage(AttributeTargets.Class,
        AllowMultiple = false,
        Inherited = true)]
    public class PanoramicModeNameAttribute : Attribute
    {
        public string Name { get; set; }

        public PanoramicModeNameAttribute(string name)
        {
            Name = name;
        }
    }

    public class PanoramicModeLocalizedNameAttribute : PanoramicModeNameAttribute
    {
        public PanoramicModeLocalizedNameAttribute(string name) : base(name) { }
    }
}
