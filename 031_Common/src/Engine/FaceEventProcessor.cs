using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.Action_;
using FaceRecognition;
using FaceRecognition.Common;
using FaceRecognition.Events;
using FaceRecognition.Settings;

/// <summary>
/// Looks each found face up in the face database, off the frame thread, and raises a
/// FaceDetectedNotifyEvent for it: the person's names and groups when the likeness reaches the
/// channel's threshold, else an unknown face. A face seen again within RepeatInterval (the same
/// person, or an unknown face as alike as the threshold) raises no second event; a person of an
/// intercepting group raises an alarm.
/// </summary>
internal class FaceEventProcessor : IDisposable
{
    public static readonly TimeSpan RepeatInterval = TimeSpan.FromSeconds(10);

    private readonly IFaceStorage _storage;
    private readonly IIndexSerializer _serializer;
    private readonly ChannelSettings _settings;
    private readonly BlockingCollection<FoundFace> _faces = new BlockingCollection<FoundFace>();
    private readonly List<FaceDetectedNotifyEvent> _recent = new List<FaceDetectedNotifyEvent>();
    private readonly Task _worker;

    public event GenerateEventDelegate EventFired;

    public FaceEventProcessor(IFaceStorage storage, IIndexSerializer serializer, ChannelTracker tracker, FaceSettings settings)
    {
        _storage = storage;
        _serializer = serializer;
        _settings = settings.ChannelSettings;
        _worker = Task.Factory.StartNew(Run, TaskCreationOptions.LongRunning);
    }

    public void AddFace(FoundFace face)
    {
        _faces.Add(face);
    }

    /// <summary>Drops the faces not looked up yet.</summary>
    public void ThrowAwayUnhandledFaces()
    {
        while (_faces.TryTake(out _))
        {
        }
    }

    public void Dispose()
    {
        _faces.CompleteAdding();
        _worker.Wait(TimeSpan.FromSeconds(5));
    }

    private void Run()
    {
        foreach (var face in _faces.GetConsumingEnumerable())
        {
            try
            {
                Handle(face);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "Face event");
            }
        }
    }

    private void Handle(FoundFace face)
    {
        var person = _storage.Identify(face.Index, _settings.Threshold, out _);
        _recent.RemoveAll(e => face.Timestamp - e.EventTime >= RepeatInterval);
        var seen = _recent.FirstOrDefault(e => person != null
            ? e.IsIdentified && e.FaceId == person.Id
            : !e.IsIdentified && _serializer.Compare(face.Index, e.BinaryIndex) >= _settings.Threshold);
        if (seen != null)
        {
            return;
        }

        var faceEvent = new FaceDetectedNotifyEvent(face.Timestamp, person?.Id ?? Guid.Empty, person != null, person?.LastName,
            person?.FirstName, person?.Patronymic, string.Join(", ", person?.Groups.Select(g => g.Name) ?? new string[0]),
            face.Location, face.Index);
        if (person != null)
        {
            faceEvent.AdditionalInfo = person.AdditionalInfo;
        }

        _recent.Add(faceEvent);
        EventFired?.Invoke(faceEvent, person != null && person.Groups.Any(g => g.Intercept));
    }
}
