using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor.RealTimeFrameProviding;

namespace QueueCounter.Common.Events
{
    /// <summary>The count of a zone as text ("zone index:count;"), at most every ten seconds.</summary>
    [Serializable]
    [EventSource("35FC4843-AE5F-4954-8C38-B899224ED576")]
    [Guid("BCE81836-208F-451A-80E6-19CABC75A362")]
    public class QueueCountEvent : RawEvent
    {
        public QueueCountEvent(string comment)
        {
            Comment = comment;
        }
    }

    /// <summary>A zone holds more people than it allows (the alarm).</summary>
    [Serializable]
    [EventSource("35FC4843-AE5F-4954-8C38-B899224ED576")]
    [Guid("A06FDDFA-4944-424E-B6FA-85E98F7C2E3B")]
    public class QueueCountAlertEvent : RawEvent
    {
        public QueueCountAlertEvent(string comment)
        {
            Comment = comment;
        }

        public string ZoneName { get; set; }
    }

    /// <summary>A zone's outline and count, for the live overlay.</summary>
    [Serializable]
    [Guid("B7F4B651-6D9C-4AE7-AC03-809AA3F68FFF")]
    public class VisualizationEvent : RawEvent
    {
        public VisualizationEvent(ZoneInfo zone)
        {
            Zone = zone;
        }

        public ZoneInfo Zone { get; }
    }

    /// <summary>As VisualizationEvent, with the box of each person found (fractions of the zone's crop).</summary>
    [Serializable]
    [Guid("E45228DB-B116-4088-9D7B-0C490CB25C58")]
    public class DebugVisualizationEvent : VisualizationEvent
    {
        public DebugVisualizationEvent(List<Rect> boxes, ZoneInfo zone) : base(zone)
        {
            Boxes = boxes;
        }

        public List<Rect> Boxes { get; }
    }

    /// <summary>The counter's module (its neural network) is not installed on the server.</summary>
    [Serializable]
    [Guid("96CC6C4B-2477-4A68-B075-1C5863AF3787")]
    public class ModuleNotInstalledEvent : RawEvent
    {
    }

    /// <summary>The neural-network engine could not be started (no readable model, or it failed to load).</summary>
    [Serializable]
    [Guid("2EF6B2F5-671F-4CEB-BD9E-0EFB619DB006")]
    public class NnEngineNotInitializedEvent : RawEvent
    {
    }
}
