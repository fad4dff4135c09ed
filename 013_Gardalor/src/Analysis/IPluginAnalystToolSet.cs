/*
 * Bundles the services an analyst plugin uses: config reading, archive event reading, and image
 * resizing and creation.
 */
using Gardalor.Archiving;
using Gardalor.Events;
using Gardalor.Services;

namespace Gardalor.Analysis
{
    public interface IPluginAnalystToolSet
    {
        IPluginsConfigReader ConfigReader { get; }
        IArchiveEventsReader ArchiveEventsReader  { get; }
        IImageResizer ImageResizer { get; }
        IImageCreator ImageCreator { get; }
    }
}
