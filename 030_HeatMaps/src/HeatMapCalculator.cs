/*
 * Builds one motion-activity heat map per channel from archived dump events and normalizes the
 * maps for the report. The constructor runs InitializeActivityMaps. For each channel id it writes
 * that id into reportParams.ChannelId, pages the dumps through GetDataFromCachedReader, sums them
 * with ComputeMeanMatrixFromPictures and tracks the largest cell of all channels in _maxOfMaxes. A
 * second pass then scales each map by that shared maximum or by its own dump count. Maps are read
 * back per channel, and channels whose map ended up null report false from GetChannelAvailability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor;
using HeatMaps.Logic;
using Localization;
using GUISDK.Reports;
using Gardalor.GUI;
using Gardalor.Util;
using Strings = Localization.Strings;

public class HeatMapCalculator : IMotionActivityProvider
{
    private const double ACCURACY = 0.001;
    /// <summary>
    /// Largest cell value over all channels; it stays -1 when no channel had data, and
    /// NormalizeByMaximum reads -1 as "use the map's own maximum".
    /// </summary>
    private double _maxOfMaxes = -1;
    /// <summary>
    /// A value is null when the channel had no usable dumps or its maximum fell below ACCURACY.
    /// </summary>
    private readonly Dictionary<Guid, MotionActivity<Double>> _activityMaps = new Dictionary<Guid, MotionActivity<Double>>();
    /// <summary>
    /// Event type filter for the archive query: the GUID of the dump event class.
    /// </summary>
    public static readonly Guid HeatMapDumpEventTypeId = typeof(HeatMaps.Logic.HeatMapDbDumpEvent).GUID;

    public HeatMapCalculator(IArchiveEventsReader cachedReader, HeatMapParameters reportParams, NormMode mode)
    {
        // InitializeActivityMaps overwrites reportParams.ChannelId once per channel, so the
        // caller's value is saved and restored afterwards.
        Guid savedChannelId = reportParams.ChannelId;
        InitializeActivityMaps(cachedReader, reportParams, mode);
        reportParams.ChannelId = savedChannelId;   
    }

    public MotionActivity<Double> GetMotionActivityByQuery(HeatMapParameters reportParams)
    {
        // The dictionary indexer throws KeyNotFoundException for a channel not in ChannelIds; a
        // known channel may still map to null.
        return _activityMaps[reportParams.ChannelId];
    }

    #region Picture analysation
    private void InitializeActivityMaps(IArchiveEventsReader cachedReader, HeatMapParameters reportParams, NormMode mode)
    {
        foreach (var channelId in reportParams.ChannelIds)
        {
            // GetDataFromCachedReader queries only the channel in reportParams.ChannelId, so it is
            // set before each read.
            reportParams.ChannelId = channelId;
            var data = GetDataFromCachedReader(cachedReader, reportParams, mode);
            var activityMap = ComputeMeanMatrixFromPictures(data);
            _activityMaps.Add(channelId, activityMap);

            double maxOfChannel = GetMaxValue(activityMap);
            if (_maxOfMaxes < maxOfChannel)
            {
                _maxOfMaxes = maxOfChannel;
            }
        }
       
        // Normalization waits for the first loop because Coord mode needs the maximum over every
        // channel, e.g. channel maxima 8 and 4 become 1 and 0.5. Modes other than Coord and Time
        // leave the summed maps unchanged.
        foreach (var channelId in reportParams.ChannelIds)
        {
            var activityMap = _activityMaps[channelId];
            switch (mode)
            {
                case NormMode.Coord:
                    _activityMaps[channelId] = NormalizeByMaximum(activityMap, _maxOfMaxes);
                    break;
                case NormMode.Time:
                    _activityMaps[channelId] = NormalizeTime(activityMap);
                    break;
            }
        }
    }

    private List<MotionActivity<byte>> GetDataFromCachedReader(IArchiveEventsReader cachedReader, HeatMapParameters reportParams, NormMode mode)
    {
        var result = new List<MotionActivity<byte>>();
        try
        {
            var eventTimeBegin = (DateTime?) reportParams.FromTime;
            var eventTimeEnd = (DateTime?) reportParams.ToTime;
            const int quantityInOnePackage = 600;

            List<Guid> channelIds = new List<Guid>() {reportParams.ChannelId};
            RawQueryOptions rawQueryOptions = reportParams.BuildQueryOptions();

            bool isError = false;
            // isError only ends the paging loop: it is set when the reader returns nothing or a
            // page shorter than 600 events, which is also the normal last page.
            while (!isError)
            {
                var findResultby = cachedReader.FindSpecialEvents(
                    new SpecialEventsSearchParams(channelIds.ToSelectedItemsStrict(),
                        HeatMapDumpEventTypeId,
                        SelectedItems<EventCategories>.CreateAll(),
                        eventTimeBegin,
                        eventTimeEnd,
                        true, 0, quantityInOnePackage, null, rawQueryOptions));
                if (findResultby != null)
                {
                    if (findResultby.Events != null)
                    {
                        foreach (var record in findResultby.Events)
                        {
                            HeatMapDbDumpEvent heatMapDbDumpEvent = (HeatMapDbDumpEvent)record.RawEvent;
                            if (heatMapDbDumpEvent.SerializedAggregator != null)
                            {
                                MotionActivity<byte> motionActivityTmp = new MotionActivity<byte>()
                                {
                                    Field = heatMapDbDumpEvent.SerializedAggregator,
                                    Height = heatMapDbDumpEvent.Height,
                                    Width = heatMapDbDumpEvent.Width
                                };
                                // Time normalization needs each dump's period from Comment, so a
                                // missing one aborts the report.
                                if (mode == NormMode.Time && heatMapDbDumpEvent.Comment == null)
                                {
                                    throw new ReportBuildingException(Strings.Plugins.HeatMaps.WrongNormMode);
                                }
                                // Convert.ToInt32 of null gives 0, which
                                // ComputeMeanMatrixFromPictures then treats as a period of 1.
                                motionActivityTmp.Period = System.Convert.ToInt32(heatMapDbDumpEvent.Comment);
                                result.Add(motionActivityTmp);
                            }
                        }
                        isError = findResultby.Events.Count() != quantityInOnePackage;
                        if(!isError)
                        { 
                            // The next page starts 1 ms after the last event of a full page, so
                            // that event is not read twice.
                            eventTimeBegin = findResultby.Events.Last().RawEvent.EventTime + TimeSpan.FromMilliseconds(1);
                        }
                    }
                    else
                    {
                        isError = true;
                    }
                }
                else
                {
                    isError = true;
                }
            }
        }
        catch (ReportBuildingException)
        {
            // Report errors reach the caller; any other exception is logged and the dumps gathered
            // so far are returned.
            throw;
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "");
        }
        return result;
    }

    /// <summary>
    /// Returns a per-cell sum of each dump divided by its period, with Period set to the number of
    /// dumps used; NormalizeTime later divides by that count. Example: cell values 10 and 20 with
    /// periods 5 and 10 give 2 + 2 = 4 and Period 2, which NormalizeTime turns into 2. No dumps
    /// gives null.
    /// </summary>
    private MotionActivity<Double> ComputeMeanMatrixFromPictures(List<MotionActivity<byte>> motionActivities)
    {
        if (motionActivities.Count == 0)
        {
            return null;
        }

        int width = motionActivities[0].Width;
        int height = motionActivities[0].Height;
        Double[] field = new Double[width * height];
        int package = 0;

        foreach (var element in motionActivities)
        {
            //Data are corrupted?
            if (element != null && element.Width == width && element.Height == height)
            {
                int _period = element.Period;
                // A zero period, as from a missing Comment, counts as 1 so the division is
                // defined.
                if (_period == 0)
                {
                    _period = 1;
                }
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        field[y * width + x] += (Double) element.Field[y * width + x] / _period;
                    }
                }
                package++;
            }
        }

        var result = new MotionActivity<Double>()
        {
            Field = field,
            Height = height,
            Width = width,
            Period = package
        };

        return result;
    }
    #endregion

    #region Normalization
    public static double GetMaxValue(MotionActivity<Double> activityMap)
    {
        if (activityMap == null)
        {
            return -1;
        }

        return activityMap.Field.Max();
    }

    public static MotionActivity<Double> NormalizeByMaximum(MotionActivity<Double> activityMap, Double maximumFactor)
    {
        if (activityMap == null)
        {
            return null;
        }

        int width = activityMap.Width;
        int height = activityMap.Height;

        // Passing -1 (within ACCURACY) selects the map's own maximum instead of a shared one.
        maximumFactor = Math.Abs(maximumFactor + 1) < ACCURACY ? activityMap.Field.Max() : maximumFactor;

        // A maximum near zero means an empty map; null is returned so the channel reports as
        // unavailable.
        if (maximumFactor < ACCURACY)
        {
            return null;
        }

        // The map is scaled in place and the same instance returned; with its own maximum the
        // largest cell becomes 1.
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                activityMap.Field[y * width + x] = activityMap.Field[y * width + x] / maximumFactor;
            }
        }

        return activityMap;
    }

    public static MotionActivity<Double> NormalizeTime(MotionActivity<Double> activityMap)
    {
        if (activityMap == null)
        {
            return null;
        }

        int width = activityMap.Width;
        int height = activityMap.Height;
        // Period holds the count of summed dumps, so this turns the sum into a per-dump mean.
        Double non_zero = 1.0/activityMap.Period;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                activityMap.Field[y * width + x] = activityMap.Field[y * width + x] * non_zero;
            }
        }

        return activityMap;
    }
    #endregion

    #region Accessors
    public Dictionary<Guid, bool> GetChannelAvailability()
    {
        return _activityMaps.ToDictionary(
            motionActivity => motionActivity.Key, 
            motionActivity => motionActivity.Value != null);
    }
    #endregion
}
