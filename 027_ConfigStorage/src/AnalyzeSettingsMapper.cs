/*
 * Converts a channel's analysis configuration to and from its REST form. Export reads flags and
 * values off the SecChannel. It hands the motion-detector part to the injected
 * MotionDetectorMapper and the interactive-search part to a private helper. Import is a partial
 * update: a null REST field leaves the channel untouched. Non-null fields are applied in a fixed
 * order, and later steps can override earlier ones, because turning on the face detector or the
 * indexator forces the motion detector back on.
 */
using System;
using ConfigStorage.Rest.Objects.Channels;

class AnalyzeSettingsMapper
{
    /// <summary>
    /// Called for the motion-detector sub-settings in both directions.
    /// </summary>
    private readonly MotionDetectorMapper _chStorage;

    #region Constructors

    public AnalyzeSettingsMapper(MotionDetectorMapper chStorage)
    {
        _chStorage = chStorage;
    }   
   
    #endregion

    #region Export
    
    /// <summary>
    /// Every field is filled at this level. The two nested objects come from the mapper and from
    /// the private helper.
    /// </summary>
    public RestAnalyzeSettings ToRestAnalyzeSettings(Gardalor.Config.SecChannel secChannel)
    {   
        return new RestAnalyzeSettings
                   {
                       MotionDetectorEnabled = secChannel.IsMotionDetectorEnabled,
                       MotionDetectorSettings = _chStorage.ToRestMotionDetectorSettings(secChannel),
                       AnalyzeStreamType = secChannel.AnalyseStreamType,
                       
                       FaceDetectorEnabled = secChannel.IsFaceDetectorEnabled,
                       FaceDetectorMode = secChannel.FaceDetectorMode,
                      
                       InteractiveSearchEnabled = secChannel.IsInteractiveSearchEnabled,
                       InteractiveSearchSettings = CreateRestInteractiveSearchSettings(secChannel)
                   };
    }

    #endregion

    #region Import

    /// <summary>
    /// Order matters here. Take a request with MotionDetectorEnabled false and FaceDetectorEnabled
    /// true. The motion block first clears the face detector, the indexator and the analyst entry.
    /// The face block then turns the face detector on and the motion detector back on. Both end up
    /// on, while the analyst entry stays removed.
    /// </summary>
    public void ModifySecChannel(Gardalor.Config.SecChannel secChannel, RestAnalyzeSettings restAnalyzeSettings)
    {
        if (restAnalyzeSettings.MotionDetectorEnabled != null)
        {
            secChannel.IsMotionDetectorEnabled = restAnalyzeSettings.MotionDetectorEnabled.Value;

            // Turning motion detection off also turns off the face detector and the indexator. It
            // removes the analyst with the id below from both per-channel collections.
            if (!secChannel.IsMotionDetectorEnabled)
            {
                secChannel.IsFaceDetectorEnabled = false;
                secChannel.IsIndexatorEnabled = false;

                var idFdAnalyst = new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C");
                secChannel.AnalystsSettings.Remove(idFdAnalyst);
                secChannel.AttachedAnalysts.Remove(idFdAnalyst);
            }
        }

        if (restAnalyzeSettings.MotionDetectorSettings != null)
            _chStorage.ModifySecChannel(secChannel, restAnalyzeSettings.MotionDetectorSettings);

        if (restAnalyzeSettings.AnalyzeStreamType != null)
            secChannel.AnalyseStreamType = restAnalyzeSettings.AnalyzeStreamType.Value;
       
        if (restAnalyzeSettings.FaceDetectorEnabled != null)
        {
            secChannel.IsFaceDetectorEnabled = restAnalyzeSettings.FaceDetectorEnabled.Value;

            // Face detection forces motion detection on, the reverse of the cascade above.
            if (secChannel.IsFaceDetectorEnabled)
            {
                secChannel.IsMotionDetectorEnabled = true;
            }
        }
        
        if (restAnalyzeSettings.FaceDetectorMode != null)
        {
            secChannel.FaceDetectorMode = restAnalyzeSettings.FaceDetectorMode.Value;
        }

        if (restAnalyzeSettings.InteractiveSearchEnabled != null)
            secChannel.IsInteractiveSearchEnabled = restAnalyzeSettings.InteractiveSearchEnabled.Value;

        // Applied last, so an IndexatorEnabled of true here turns motion detection back on even if
        // this request turned it off.
        if (restAnalyzeSettings.InteractiveSearchSettings != null)
            ModifySecChannel(secChannel, restAnalyzeSettings.InteractiveSearchSettings);
    }

    #endregion

    /// <summary>
    /// The REST proportions flag maps to the channel's MixtureDistributionEnable.
    /// </summary>
    private RestInteractiveSearchSettings CreateRestInteractiveSearchSettings(Gardalor.Config.SecChannel secChannel)
    {
        return new RestInteractiveSearchSettings
                   {
                       IndexatorEnabled = secChannel.IsIndexatorEnabled,
                       IndexatorProportionsEnabled = secChannel.MixtureDistributionEnable,
                       IndexatorMinObjWidth = secChannel.MinIxObjWidth,
                       IndexatorMinObjHeight = secChannel.MinIxObjHeight,
                       IndexatorMaxObjWidth = secChannel.MaxIxObjWidth,
                       IndexatorMaxObjHeight = secChannel.MaxIxObjHeight
                   };
    }

    /// <summary>
    /// Each of the four size bounds must lie between 0 and 1 inclusive, or a RestParsingException
    /// is thrown. Fields are checked and assigned one at a time, so values assigned before a
    /// failing field stay on the channel.
    /// </summary>
    public void ModifySecChannel(
        Gardalor.Config.SecChannel secChannel,
        RestInteractiveSearchSettings settings)
    {
        if (settings.IndexatorEnabled != null)
        {
            secChannel.IsIndexatorEnabled = settings.IndexatorEnabled.Value;

            // Same forcing rule as the face detector: an active indexator turns motion detection
            // on.
            if (secChannel.IsIndexatorEnabled)
            {
                secChannel.IsMotionDetectorEnabled = true;
            }
        }
        if (settings.IndexatorProportionsEnabled != null)
            secChannel.MixtureDistributionEnable = settings.IndexatorProportionsEnabled.Value;

        float? proportProp;

        proportProp = settings.IndexatorMaxObjWidth;
        if (proportProp != null)
        {
            // Example: 1.0 is accepted, while 1.01 or -0.1 throws with indexatorMaxObjWidth named
            // in the message.
            if (proportProp.Value < 0f || proportProp.Value > 1f)
                throw new Gardalor.ClientServer.Rest.Exceptions.RestParsingException(String.Format("value of {0} should be in interval from 0 to 1", "indexatorMaxObjWidth"));
            secChannel.MaxIxObjWidth = proportProp.Value;
        }

        proportProp = settings.IndexatorMaxObjHeight;
        if (proportProp != null)
        {
            if (proportProp.Value < 0f || proportProp.Value > 1f)
                throw new Gardalor.ClientServer.Rest.Exceptions.RestParsingException(String.Format("value of {0} should be in interval from 0 to 1", "indexatorMaxObjHeight"));
            secChannel.MaxIxObjHeight = proportProp.Value;
        }

        proportProp = settings.IndexatorMinObjWidth;
        if (proportProp != null)
        {
            if (proportProp.Value < 0f || proportProp.Value > 1f)
                throw new Gardalor.ClientServer.Rest.Exceptions.RestParsingException(String.Format("value of {0} should be in interval from 0 to 1", "indexatorMinObjWidth"));
            secChannel.MinIxObjWidth = proportProp.Value;
        }

        proportProp = settings.IndexatorMinObjHeight;
        if (proportProp != null)
        {
            if (proportProp.Value < 0f || proportProp.Value > 1f)
                throw new Gardalor.ClientServer.Rest.Exceptions.RestParsingException(String.Format("value of {0} should be in interval from 0 to 1", "indexatorMinObjHeight"));
            secChannel.MinIxObjHeight = proportProp.Value;
        }
    }
}
