/*
 * Serves heat map requests by forwarding every call unchanged to one HeatMapBuilder, built from
 * the archive events reader and plugin config reader given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Gardalor;
using Gardalor.Archiving;

public class HeatMapProvider : IHeatMapProvider
{
    private readonly HeatMapBuilder _builder;

    public HeatMapProvider(IArchiveEventsReader eventsReader, IPluginsConfigReader configReader)
    {
        _builder = new HeatMapBuilder(eventsReader, configReader);
    }

    public void Dispose()
    {
        // Disposing the provider also disposes the builder it created and owns.
        _builder.Dispose();
    }

    public Bitmap GetHeatMap(Guid id)
    {
        return _builder.GetHeatMap(id);
    }

    public Bitmap GetHeatMap(ref Guid id)
    {
        // The caller's variable is passed by reference, so any change the builder makes to id
        // reaches the caller.
        return _builder.GetHeatMap(ref id);
    }

    public Bitmap GetHeatMapImage(Guid id)
    {
        return _builder.GetHeatMapImage(id);
    }

    public Dictionary<Guid, bool> GetGenerationStatus()
    {
        return _builder.GetGenerationStatus();
    }

    public void Refresh(RefreshRequest request)
    {
        _builder.Refresh(request);
    }
}
