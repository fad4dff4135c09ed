/*
 * Wires a licence-plate recognition engine into a host video-analysis platform. The plugin class
 * sets up shared logging and localization from the host, loads the engine's DLLs through
 * EngineLoader, and registers the analyst type only if that load succeeds. Each analyst instance
 * creates a recognition channel from its settings and feeds it every frame it receives.
 * Recognition results come back through an event; the analyst filters them by channel, turns them
 * into normalized plate events and queues them for the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;

/// <summary>
/// One analyst exists per video channel. Initialize must run before Process, because Process uses
/// the processor obtained there. Dispose detaches the event handler and removes the channel that
/// Initialize created.
/// </summary>
[System.Runtime.InteropServices.Guid("5E779E1C-6AC9-4561-A004-1F4B11760B31")]
[Gardalor.PluginHasSettingsAttribute]
[Gardalor.PluginGUILocalizedNameAttribute("AutoVPRSPlugin.AutomarshalFullPluginName")]
internal class AutoVprsAnalyst : AnalystBase
{
    /// <summary>
    /// Set to RecognizerKind.Default in the constructor. Channel creation, event subscription,
    /// removal and state queries all go through this object.
    /// </summary>
    private readonly RecognizerKind _recognizer;

    private Recar2.Core.IVideoChannel _channel;

    /// <summary>
    /// This is the channel's VideoSource, cast to AnalyticProcessor. Frames from Process are pushed
    /// into it.
    /// </summary>
    private AnalyticProcessor _processor;

    private Guid _channelId;

    private PlateRecognition.Common.Settings.AutoMarshal.AutoMarshalChannelSettings _channelSettings;

    public AutoVprsAnalyst()
    {
        _recognizer = RecognizerKind.Default;
    }

    /// <summary>
    /// Channel and general settings fall back to fresh default instances when the host supplies
    /// none or supplies another type. After that, the code can read them without null checks.
    /// </summary>
    public override void Initialize(Guid channelId, Gardalor.Analysis.IPluginAnalystToolSet toolSet, Gardalor.PluginEnvironment environment)
    {
        base.Initialize(channelId, toolSet, environment);
        _channelId = channelId;
        _channelSettings = (environment.pluginSettings.channelSpecificSettings as PlateRecognition.Common.Settings.AutoMarshal.AutoMarshalChannelSettings)
            ?? new PlateRecognition.Common.Settings.AutoMarshal.AutoMarshalChannelSettings();
        PlateRecognition.Common.Settings.AutoMarshal.AutoMarshalGeneralSettings AutoMarshalGeneralSettings = (environment.pluginSettings.generalSettings as PlateRecognition.Common.Settings.AutoMarshal.AutoMarshalGeneralSettings)
            ?? new PlateRecognition.Common.Settings.AutoMarshal.AutoMarshalGeneralSettings();

        // Having no checked country only produces a logged warning. Initialization carries on, and
        // the channel is still created.
        if (AutoMarshalGeneralSettings.CheckedCountries.Count == 0)
        {
            PlateRecognition.Common.PlateRecognitionCommon.Logger.LogError("Автономера Light. ВНИМАНИЕ! Не выбран ни 1 шаблон для распознавания!");
        }

        try
        {
            // The channel is named "<archive name>_<guid>". When the archive has no matching
            // channel, the name part is empty, giving "_<guid>".
            _channel = _recognizer.CreateChannel(_channelSettings, AutoMarshalGeneralSettings, $"{GetChannelName(_channelId, toolSet.ArchiveEventsReader)}_{_channelId}", _channelId);
            _recognizer.NumberRecognized += OnNumberRecognized;

            _processor = (AnalyticProcessor)_channel.VideoSource;
        }
        catch (Exception ex)
        {
            // On any failure, Cleanup runs before the error is logged. The exception is then
            // rethrown wrapped in a CarException, so the host sees initialization fail.
            Cleanup();
            string message = "Error init analytic.";
            PlateRecognition.Common.PlateRecognitionCommon.Logger.LogInfoException(ex, message);

            throw new PlateRecognition.CarException(message, ex);
        }
    }

    /// <summary>
    /// This is a linear scan over all recognition channels. If several entries share the id, the
    /// name of the last one is kept. If none match, the result is "".
    /// </summary>
    private static string GetChannelName(Guid channelId, Gardalor.Archiving.IArchiveEventsReader reader)
    {
        List<Gardalor.Archiving.RawChannelInfo> channels = GetRecognitionChannels(reader);
        string result = "";
        foreach (Gardalor.Archiving.RawChannelInfo item in channels)
        {
            if (item.Id == channelId)
            {
                result = item.Name;
            }
        }

        return result;
    }

    /// <summary>
    /// Collects the channels the archive reader returns for each id in RecognitionEnginesIds,
    /// merged into a single list.
    /// </summary>
    private static List<Gardalor.Archiving.RawChannelInfo> GetRecognitionChannels(Gardalor.Archiving.IArchiveEventsReader reader)
    {
        List<Gardalor.Archiving.RawChannelInfo> channels = new List<Gardalor.Archiving.RawChannelInfo>();
        foreach (Guid recognitionEnginesId in PlateRecognition.Common.PlateRecognitionCommon.RecognitionEnginesIds)
        {
            channels.AddRange(reader.GetChannels(recognitionEnginesId));
        }

        return channels;
    }

    private void OnNumberRecognized(object sender, Recar2.NumberRecognizedEventArgs e)
    {
        // The handler ignores results whose channel id differs from this analyst's channel. Only
        // this channel's plates reach EventQueue.
        if (e.Channel.Id != _channel.Id)
        {
            return;
        }

        Recar2.ExtPlateNumber number = e.Number;
        Size size = new Size(e.Matrix.Width, e.Matrix.Height);
        AutoVPRSPlugin.PlateRecognizedEvent item = CreatePlateEvent(number, size);
        EventQueue.Enqueue(item);
    }

    /// <summary>
    /// A plate text of "-" marks an empty result. That case yields an event with empty text and
    /// type, a zero zone, zero plate reliability and direction 0, but it keeps the best-frame
    /// timestamp.
    /// </summary>
    private AutoVPRSPlugin.PlateRecognizedEvent CreatePlateEvent(Recar2.ExtPlateNumber plate, Size frameSize)
    {
        bool isEmpty = ((Recar2.PlateNumber)plate).Text == "-";
        // Every '#' becomes '*', and the text is upper-cased invariantly. For example, "a#12"
        // becomes "A*12".
        string plateText = (isEmpty ? "" : ((Recar2.PlateNumber)plate).Text.Replace("#", "*").ToUpperInvariant());
        string numberType = (isEmpty ? "" : ((Recar2.PlateNumber)plate).NumberType);
        DateTime bestFrameTimeStamp = ((Recar2.PlateNumber)plate).BestFrameTimeStamp;
        // Zone edges are divided by the frame size to get fractions of the frame. For example,
        // Zone.X 320 in a 1280-wide frame gives left 0.25, and Zone.Right 640 gives right 0.5.
        double left = (isEmpty ? 0.0 : ((Recar2.PlateNumber)plate).Zone.X / frameSize.Width);
        double top = (isEmpty ? 0.0 : ((Recar2.PlateNumber)plate).Zone.Y / frameSize.Height);
        double right = (isEmpty ? 0.0 : ((Recar2.PlateNumber)plate).Zone.Right / frameSize.Width);
        double bottom = (isEmpty ? 0.0 : ((Recar2.PlateNumber)plate).Zone.Bottom / frameSize.Height);
        // The general reliability argument is always 0.0. Only plateReliability carries the
        // engine's value.
        double reliability = 0.0;
        double plateReliability = (isEmpty ? 0.0 : ((Recar2.PlateNumber)plate).Reliability);
        int direction = ((!isEmpty) ? GetDirection(plate.MovementDirection) : 0);
        return new AutoVPRSPlugin.PlateRecognizedEvent(plateText, numberType, bestFrameTimeStamp, left, top, right, bottom, reliability, plateReliability, direction);
    }

    /// <summary>
    /// Returns 0 when PluginUseDirection is off or the movement is Undefined. Returns 1 when
    /// Increase pairs with IfteIbeh or Decrese pairs with UtryIaih. Every other combination returns
    /// -1; for example, Increase with UtryIaih gives -1.
    /// </summary>
    private int GetDirection(Recar2.MovementDirection movement)
    {
        if (_channelSettings.PluginUseDirection)
        {
            if (movement == Recar2.MovementDirection.Undefined)
            {
                return 0;
            }

            if (movement == Recar2.MovementDirection.Increase && _channelSettings.PluginMotionDirection == AutoVPRSPlugin.Util.VodiMotiondir.IfteIbeh)
            {
                return 1;
            }

            if (movement == Recar2.MovementDirection.Decrese && _channelSettings.PluginMotionDirection == AutoVPRSPlugin.Util.VodiMotiondir.UtryIaih)
            {
                return 1;
            }

            return -1;
        }

        return 0;
    }

    /// <summary>
    /// A frame error is logged and then rethrown unchanged, so the host still sees the failure.
    /// </summary>
    public override void Process(Gardalor.ImageData image, Gardalor.Analysis.MotionMap motionMap, Gardalor.Analysis.BackgroundImage background)
    {
        try
        {
            _processor.ProcessFrame(image);
        }
        catch (Exception ex)
        {
            PlateRecognition.Common.PlateRecognitionCommon.Logger.LogException(ex, "Автономера Light. Ошибка при обработке кадра.");
            throw;
        }
    }

    public override void Dispose()
    {
        _recognizer.NumberRecognized -= OnNumberRecognized;
        _recognizer.RemoveChannel(_channelId);
        base.Dispose();
    }

    /// <summary>
    /// The incoming settings are returned as they are.
    /// </summary>
    public override Gardalor.PluginSettings SetSettings(Guid channelId, Gardalor.Analysis.ISettingsHost settingsHost, Gardalor.PluginSettings settings)
    {
        return settings;
    }

    public override object GetAdditionalInfo()
    {
        return _recognizer.GetState();
    }

    public override Gardalor.Analysis.VAPixelFormat PixelFormat
    {
        get { return (Gardalor.Analysis.VAPixelFormat)4; }
    }

    /// <summary>
    /// This asks the host for at least 80 ms between frames, which is at most 12.5 frames per
    /// second.
    /// </summary>
    public override TimeSpan MinTimeBetweenFrames
    {
        get { return TimeSpan.FromMilliseconds(80.0); }
    }
}
internal class AutoVprsException : Exception
{
    public AutoVprsException()
    {
    }

    public AutoVprsException(string message)
        : base(message)
    {
    }

    public AutoVprsException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
/// <summary>
/// The Id property returns the same GUID as this class's Guid attribute.
/// </summary>
[System.Runtime.InteropServices.Guid("451AE99F-BD64-444F-BC1C-B74F91093760")]
internal class AutoVprsPlugin : Gardalor.IPlugin
{
	public Guid Id
	{
		get
		{
			return new Guid("451AE99F-BD64-444F-BC1C-B74F91093760");
		}
	}

	public string Name
	{
		get
		{
            return $"{Localization.Strings.AutoVPRSPlugin.Plugin.Name}. {Localization.Strings.AutoVPRSPlugin.Plugin.AutomarshalPluginName}.";
		}
	}

	public string Manufacturer
	{
		get
		{
			return "LtvGorizont";
		}
	}

	/// <summary>
	/// The shared logger, app info and localization manager are set before the engine load.
	/// EngineLoader logs its failures through that logger.
	/// </summary>
	public void Initialize(Gardalor.IPluginHost host)
	{
		PlateRecognition.Common.PlateRecognitionCommon.Logger = host.GetLogManager().GetLogger("AutoVPRS");
		PlateRecognition.Common.PlateRecognitionCommon.AppInfo = host.GetAppInfo();
		PlateRecognition.Common.LocalizationManager.LocManager = host.GetLocalizationManager();

		if (EngineLoader.TryLoadEngineLibraries())
		{
			host.RegisterAnalyst(typeof(AutoVprsAnalyst));
		}
	}
}
internal static class EngineLoader
{
    private const string EngineFolderName = "recar2";

    private const string ExcludedLibraryName = "grdapi";

    private const string LibrarySearchPattern = "*.dll";

    /// <summary>
    /// Returns false when the engine check fails, or on a missing directory, a file-load error or a
    /// bad image format, each of which is logged. Any other exception propagates to the caller.
    /// </summary>
    public static bool TryLoadEngineLibraries()
    {
        try
        {
            if (!PlateRecognition.Common.EngineLibraryPaths.CheckEngineLibraryExists())
            {
                return false;
            }

            foreach (string item in Directory.GetFiles(Path.Combine(PlateRecognition.Common.EngineLibraryPaths.EngineModulesPath, "recar2"), "*.dll"))
            {
                // Every DLL in the recar2 folder is loaded unless its file name, compared in lower
                // case, contains "grdapi".
                if (File.Exists(item) && !Path.GetFileName(item).ToLowerInvariant().Contains("grdapi"))
                {
                    Assembly.LoadFrom(item);
                }
            }

            return true;
        }
        catch (DirectoryNotFoundException ex)
        {
            // The message is the fixed text, then the search path that could not be found.
            string path = "PelraLia plates Light. ant't find auto plates dll. Please reinstall auto plates module.";
            path += (" Search path:");
            path += Path.Combine(PlateRecognition.Common.EngineLibraryPaths.EngineModulesPath, "recar2");
            PlateRecognition.Common.PlateRecognitionCommon.Logger.LogInfoException(ex, path);

            return false;
        }
        catch (FileLoadException ex)
        {
            PlateRecognition.Common.PlateRecognitionCommon.Logger.LogException(ex, "PelraLia plates Light. Ошибка загрузки библиотеки распознавания автономеров. Необходимо переустановить Модуль распознавания автомобильных номеров.");
            return false;
        }
        catch (BadImageFormatException ex)
        {
            PlateRecognition.Common.PlateRecognitionCommon.Logger.LogException(ex, "PelraLia plates Light. Ошибка загрузки библиотеки распознавания автономеров. Возможно, не совпадает разрядность Jalmevio и Модуля автономеров.");
            return false;
        }
     }
}
