// ReSharper disable once CheckNamespace

using Gardalor.Analysis.TrackerNS;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.Channels.PeopleCounting;
using System;
using System.Linq;
using System.Windows;

/// <summary>
/// Maps people-counter settings between a SecChannel and its REST form. The SecChannel keeps them
/// in two places: an entry in AttachedAnalysts, and serialized ChannelSettings bytes in
/// AnalystsSettings under the same id. The counter is configured through the first alert of those
/// settings.
/// </summary>
internal class PeopleCounterMapper
{
    /// <summary>
    /// One id serves as the attached-analyst entry and as the settings key, so the read and write
    /// paths below keep both collections in step.
    /// </summary>
    private static readonly Guid PeopleCountingAnalystId = new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C");

    /// <summary>
    /// When the analyst is not attached, returns a disabled object with fixed values: objects 0.3
    /// by 0.3, and a horizontal line at y 0.5 from x 0.05 to 0.95. Otherwise it reports the stored
    /// alert with Enabled true.
    /// </summary>
    public RestPeopleCounterSettings ToRestPeopleCounterSettings(SecChannel secChannel)
    {
        if (!secChannel.AttachedAnalysts.Contains(PeopleCountingAnalystId))
        {
            return new RestPeopleCounterSettings
            {
                Enabled = false,
                CountingMethod = RestPeopleCounterCountingMethod.SinglePeople,
                ObjWidth = 0.3f,
                ObjHeight = 0.3f,
                LineBeginX = 0.05,
                LineBeginY = 0.5,
                LineEndX = 0.95,
                LineEndY = 0.5,
                CountingInversedDirection = false
            };
        }

        // FirstOrDefault yields null when there is no entry or its bytes are null, and ?? then
        // supplies fresh settings. The repaired settings are only read here and never written back
        // to the channel.
        var peopleCounterSettingsOrDefault = secChannel.AnalystsSettings
                .Where(pair => pair.Key == PeopleCountingAnalystId && pair.Value != null)
                .Select(pair => SettingsSerializer.Deserialize<ChannelSettings>(pair.Value))
                .FirstOrDefault()
            ?? new ChannelSettings();

        // Guarantees that Alerts[0] exists, so the index below cannot fail on a null or empty
        // list.
        RepairAlertSettings(peopleCounterSettingsOrDefault);

        var peopleCounterSettingsOrDefault2Record = peopleCounterSettingsOrDefault.Alerts[0];

        // Despite the name, this returns the stored alert's values, not defaults.
        return CreateDefaultRestPeopleCounterSettings(peopleCounterSettingsOrDefault2Record);
    }
    
    /// <summary>
    /// Only an explicit false disables the counter; null compares unequal to false, so a request
    /// without Enabled is treated as a partial update.
    /// </summary>
    public void ModifySecChannel(SecChannel secChannel, RestPeopleCounterSettings settings)
    {
        if (settings.Enabled == false)
        {
            secChannel.AnalystsSettings.Remove(PeopleCountingAnalystId);
            secChannel.AttachedAnalysts.Remove(PeopleCountingAnalystId);

            return;
        }

        var peopleCounterSettings = secChannel.AnalystsSettings
                .Where(pair => pair.Key == PeopleCountingAnalystId && pair.Value != null)
                .Select(pair => SettingsSerializer.Deserialize<ChannelSettings>(pair.Value))
                .FirstOrDefault();

        // When nothing is stored, a request whose Enabled is null changes nothing. Only Enabled
        // true starts from new settings.
        if (peopleCounterSettings == null)
        {
            if (!(settings.Enabled ?? false))
            {
                return;
            }

            peopleCounterSettings = new ChannelSettings();
        }

        // These changes go straight onto secChannel, unlike the alert values below, which are
        // edited on a deserialized copy.
        if (!secChannel.AttachedAnalysts.Contains(PeopleCountingAnalystId))
        {
            secChannel.AttachedAnalysts.Add(PeopleCountingAnalystId);
        }
        if (!secChannel.IsMotionDetectorEnabled)
        {
            secChannel.IsMotionDetectorEnabled = true;
        }      
        
        RepairAlertSettings(peopleCounterSettings);

        var alertSettings = peopleCounterSettings.Alerts[0];

        // Each field is applied only when supplied, and its range is 0 to 1 inclusive, so 1.2
        // throws. The value lands in the copy before the check, but a throw ends the method before
        // serialization, so the stored bytes keep their previous contents.
        if (settings.ObjWidth.HasValue)
        {
            alertSettings.ObjWidth_PC = settings.ObjWidth.Value;

            if (settings.ObjWidth < 0 || settings.ObjWidth > 1)
                throw new RestParsingException($"value of {nameof(settings.ObjWidth)} ({settings.ObjWidth}) should be from 0 to 1");
        }

        if (settings.ObjHeight.HasValue)
        {
            alertSettings.ObjHeight_PC = settings.ObjHeight.Value;

            if (settings.ObjHeight < 0 || settings.ObjHeight > 1)
                throw new RestParsingException($"value of {nameof(settings.ObjHeight)} ({settings.ObjHeight}) should be from 0 to 1");
        }

        // A point is replaced only when both coordinates are given; a lone X or Y is ignored.
        // Indexes 0 and 1 are begin and end, the same as in
        // CreateDefaultRestPeopleCounterSettings.
        if (settings.LineBeginX.HasValue && settings.LineBeginY.HasValue)
        {
            alertSettings.Points[0] = (new Point(settings.LineBeginX.Value, settings.LineBeginY.Value));

            if (settings.LineBeginX < 0 || settings.LineBeginX > 1)
                throw new RestParsingException($"value of {nameof(settings.LineBeginX)} ({settings.LineBeginX}) should be from 0 to 1");
            if (settings.LineBeginY < 0 || settings.LineBeginY > 1)
                throw new RestParsingException($"value of {nameof(settings.LineBeginY)} ({settings.LineBeginY}) should be from 0 to 1");
        }
        if (settings.LineEndX.HasValue && settings.LineEndY.HasValue)
        {
            alertSettings.Points[1] = (new Point(settings.LineEndX.Value, settings.LineEndY.Value));

            if (settings.LineEndX < 0 || settings.LineEndX > 1)
                throw new RestParsingException($"value of {nameof(settings.LineEndX)} ({settings.LineEndX}) should be from 0 to 1");
            if (settings.LineEndY < 0 || settings.LineEndY > 1)
                throw new RestParsingException($"value of {nameof(settings.LineEndY)} ({settings.LineEndY}) should be from 0 to 1");
        }    
        
        // The comparison uses the final points, so it can include a stored one. Example: a
        // supplied begin of (0.5, 0.5) against a stored end of (0.5, 0.5) throws.
        if ((settings.LineBeginX.HasValue || settings.LineEndX.HasValue) && alertSettings.Points[0].Equals(alertSettings.Points[1]))
        {
            throw new RestParsingException($"line parameters is incorrect, because begin and end of line are equals");
        }

        if (settings.CountingMethod.HasValue)
        {
            // Any value other than SinglePeople maps to EntryAndExitSigns.
            alertSettings.PCMethod = (settings.CountingMethod == RestPeopleCounterCountingMethod.SinglePeople ? PeopleCountingMethod.SinglePeopleInChannel : PeopleCountingMethod.EntryAndExitSigns);
        }
        
        if (settings.CountingInversedDirection.HasValue)
        {
            alertSettings.Direction = (settings.CountingInversedDirection == true ? Direction.Inverse : Direction.Direct);
        }

        // The whole settings object is serialized and replaces the analyst's entry.
        var bytes = SettingsSerializer.Serialize(peopleCounterSettings);
        secChannel.AnalystsSettings[PeopleCountingAnalystId] = bytes;
    }
    
    /// <summary>
    /// Always reports Enabled true. The reverse method mapping sends anything other than
    /// SinglePeopleInChannel to MultiplePeople.
    /// </summary>
    private static RestPeopleCounterSettings CreateDefaultRestPeopleCounterSettings(AlertSettings alertSettings)
    {
        var peopleSettings = new RestPeopleCounterSettings
        {
            Enabled = true,
            ObjWidth = (float)alertSettings.ObjWidth_PC,
            ObjHeight = (float)alertSettings.ObjHeight_PC,
            LineBeginX = alertSettings.Points[0].X,
            LineBeginY = alertSettings.Points[0].Y,
            LineEndX = alertSettings.Points[1].X,
            LineEndY = alertSettings.Points[1].Y,
            CountingMethod = (alertSettings.PCMethod == PeopleCountingMethod.SinglePeopleInChannel ? RestPeopleCounterCountingMethod.SinglePeople : RestPeopleCounterCountingMethod.MultiplePeople),
            CountingInversedDirection = alertSettings.Direction == Direction.Inverse
        };
        return peopleSettings;
    }
    
    /// <summary>
    /// Keeps Alerts only when it holds exactly one entry. A null list, an empty one, or one with
    /// two or more entries is replaced in place by a single new PeopleCounter alert, which discards
    /// the existing alerts.
    /// </summary>
    private static void RepairAlertSettings(ChannelSettings peopleCounterSettingsOrDefault)
    {
        if (peopleCounterSettingsOrDefault.Alerts != null && peopleCounterSettingsOrDefault.Alerts.Count == 1)
        {
            return;
        }
        peopleCounterSettingsOrDefault.Alerts = new System.Collections.Generic.List<AlertSettings> { new AlertSettings(AlertType.PeopleCounter) };
    }
}
