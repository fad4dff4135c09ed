/*
 * Tracks abandoned objects across video frames and raises alert and delete events for them.
 * Initialize reads the per-channel settings, or the defaults, derives the minimum frame interval
 * from them, and creates the detector and the image resizer, so it must run before Process. Each
 * Process call first drops tracked objects that have outlived twice the alarm time. It then
 * detects objects on a downscaled copy of the frame and reconciles them with the tracked list,
 * which persists between frames.
 */
using System;
using AbandonedObject.Common;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Analysis;
using Gardalor.Analysis.AbandonedObjectDetector;
using Gardalor.Services;
using System.Collections.Generic;
using System.Runtime.InteropServices;


[PluginDescriptor]
[Guid("EDF48EE0-55B0-75C0-93A0-98E739AA6124")]
[PluginGUILocalizedName("Plugins.AbandonedObjectDetector.PluginName")]
public class AbandonedObjectDetector : VideoAnalyst
{
    AbandonedObjectSettings _videoSettings;
    ObjectDetector _processor;
    readonly DelayCalculator _info;
    TimeSpan PreviousFrameTime { get; set; }
    readonly List<TrackedAbandonedObject> _objectList= new List<TrackedAbandonedObject>();
    IImageResizer _imgResizer;
    public AbandonedObjectDetector()
    {
        _info = new AnalysisParamsFactory();
    }

    /// <summary>
    /// The host reads this as the minimum gap between frames; it is the value computed from the
    /// settings in Initialize.
    /// </summary>
    public override TimeSpan MinTimeBetweenFrames => PreviousFrameTime;

    public override void Initialize(Guid tag, IPluginAnalystToolSet analystTools, PluginEnvironment environment)
    {
        var settingsobj = environment.pluginSettings.channelSpecificSettings as AbandonedObjectSettings ?? AbandonedObjectSettings.DefaultSettings();
        _videoSettings = settingsobj;
        PreviousFrameTime = _info.CalculateDeltaTimeMs(_videoSettings);
        _processor = new ObjectDetector(_videoSettings);
        _imgResizer = analystTools.ImageResizer;
    }

    public override void Process( ImageData currentImage,MotionMap mmap,BackgroundImage backgroundImage)
    {
        DeleteOldObjects(currentImage.Timestamp);

        // Detection always runs on a 320x240 copy, while event times still come from the original
        // frame's timestamp.
        var newImage = _imgResizer.ScaleImage(currentImage, new System.Drawing.Size(320, 240), ScaleQuality.Low);

        var objects = _processor.FindObject(newImage);

        ProgressObjects(objects, currentImage.Timestamp);
    }
    public override PluginSettings SetSettings(Guid tag, ISettingsHost host, PluginSettings pluginSettings)
    {
        return pluginSettings;// не используется
    }

    public override void Dispose()
    {
        // не используется
    }

    void ProgressObjects(IEnumerable<TrackedAbandonedObject> objs, DateTime dateTime)
    {
        foreach (var detected in objs)
        {
            var isAddToObjectList = true;

            for (int i = 0; i < _objectList.Count; i++)
            {
                var oldObj = _objectList[i];
                var oldRectArr = oldObj.Position;
                var newRectArr = detected.Position;
                // A new region that strictly encloses a tracked one replaces it: the old entry is
                // removed with a delete event, and the loop stops at once, so removing at index i
                // cannot skip an element. Example: a tracked 10,10,20x20 region inside a new
                // 5,5,40x40 region is replaced, but an identical region is not.
                if (newRectArr.Contains(oldRectArr) && !newRectArr.Equals(oldRectArr))
                {
                    var abandonedObjectDeleteEvent = new AbandonedObjectDeleteEvent(_objectList[i].Id) { EventTime = dateTime };
                    _objectList.RemoveAt(i);
                    GenerateEvent(abandonedObjectDeleteEvent,false);
                    break;
                }
                // проверка пересекаются ли границы объекта с границами тревожных объектов
                // если нет, можно тревожное уведомление отправлять
                if (newRectArr.IntersectsWith(oldRectArr))
                {
                    // Any overlap with a tracked object suppresses the new alert, and a flag
                    // cleared by an earlier entry stays false even if a later entry is replaced.
                    isAddToObjectList = false;
                }
            }
            if (isAddToObjectList)
            {
                var alert = new AbandonedObjectAlertEvent(detected.PositionData, Guid.Empty)
                {
                    EventTime = dateTime
                };
                _objectList.Add(detected);
                GenerateEvent(alert, true);
            }
        }
    }
    void DeleteOldObjects(DateTime dateTime)
    {
        // Expiry emits no delete event. Example: with AlarmTimeSec 30, an object that appeared 61
        // seconds before the frame timestamp exceeds the 60-second limit and is removed.
        _objectList.RemoveAll(item =>
        {
            var timeExist = (dateTime - item.PositionData.AppearanceTime).TotalSeconds;

            // 2* нужно для того чтобы была возможность вставить объект около границы
            var alarmTimeSeconds = _videoSettings.AlarmTimeSec * 2d;

            return timeExist > alarmTimeSeconds;
        });
    }
}
