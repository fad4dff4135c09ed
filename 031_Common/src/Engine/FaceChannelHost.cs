using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Action_;
using FaceRecognition;
using FaceRecognition.Commands;
using FaceRecognition.Common;
using FaceRecognition.Settings;

/// <summary>
/// Serves the face commands on the channel's face database. Each command gets its own result type
/// back: failed when the command could not be done, failed loading when the face module did not
/// start (no licence, no SDK, no database) or was shut down.
/// </summary>
internal class FaceChannelHost : IFaceChannel
{
    private ChannelTracker _tracker;
    private volatile bool _isShutdown;

    public void Initialize(ChannelSettings settings, IIndexSerializer serializer, IFaceStorage storage,
        GenerateEventDelegate generateEvent, ChannelTracker tracker)
    {
        _tracker = tracker;
    }

    public void Shutdown()
    {
        _isShutdown = true;
    }

    public Task<FaceCommandResult> HandleCommandAsync(FaceCommand command, IFaceRecognizer recognizer)
    {
        return Task.Run(() =>
        {
            if (_isShutdown || _tracker == null)
            {
                return Fail(command, true, "The face recognition module is not loaded.");
            }

            try
            {
                return Handle(command, recognizer);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "Face command " + command.GetType().Name);
                return Fail(command, false, ex.Message);
            }
        });
    }

    private FaceCommandResult Handle(FaceCommand command, IFaceRecognizer recognizer)
    {
        switch (command)
        {
            case GetGroupsCommand _:
                return new GetGroupsCommandResult(_tracker.GetGroups().ToArray());
            case AddGroupsCommand add:
                _tracker.AddGroups(add.Groups);
                return new FaceCommandResult();
            case UpdateGroupsCommand update:
                _tracker.UpdateGroups(update.Groups);
                return new FaceCommandResult();
            case RemoveGroupsCommand remove:
                _tracker.RemoveGroups(remove.Groups);
                return new FaceCommandResult();
            case GetPersonsCommand _:
                return new GetPersonsCommandResult(_tracker.GetRecords().ToArray());
            case AddPersonCommand add:
                _tracker.SavePerson(add.Person, WithIndexes(add.FacePatterns, recognizer), true);
                return new PersonsCommandResult();
            case UpdatePersonCommand update:
                _tracker.SavePerson(update.Person, WithIndexes(update.FacePatterns, recognizer), false);
                return new PersonsCommandResult();
            case RemovePersonsCommand remove:
                _tracker.RemovePersons(remove.PersonIds);
                return new PersonsCommandResult();
            case GetFacePatternsCommand patterns:
                return new GetFacePatternsCommandResult(_tracker.GetPatterns(patterns.PersonPersonIds));
            case GetPortraitsCommand portraits:
                return new GetPortraitsCommandResult(_tracker.GetPortraits(portraits.PersonIds));
            default:
                return Fail(command, false, "Unknown face command " + command.GetType().Name);
        }
    }

    /// <summary>
    /// The photos as given, each photo sent without an index with the index of the one face that the
    /// recognizer finds on it.
    /// </summary>
    private static FacePatterns WithIndexes(FacePatterns patterns, IFaceRecognizer recognizer)
    {
        if (patterns == null)
        {
            return null;
        }

        var result = new FacePatterns { PortraitIndex = patterns.PortraitIndex };
        foreach (var pattern in patterns.Array)
        {
            var index = pattern.BinaryIndex;
            if (index.Bytes == null || index.Bytes.Length == 0)
            {
                if (recognizer == null)
                {
                    throw new FaceException("The face recognizer is not ready: a photo can't be indexed.");
                }

                List<FoundFace> faces;
                using (var bitmap = new Bitmap(new MemoryStream(pattern.CompressedPhoto.Data)))
                {
                    var image = ImageStampService.ToSizedImageData(bitmap, DateTime.UtcNow);
                    faces = recognizer.Search(image.Timestamp, image.Data, image.Width, image.Height, image.Stride);
                }

                if (faces.Count != 1)
                {
                    throw new FaceException($"A photo must show one face, it shows {faces.Count}.");
                }

                index = new FaceCompressedIndex(faces[0].Index);
            }

            result.Array.Add(new FacePattern(pattern.CompressedPhoto, pattern.CompressedFrame, index));
        }

        return result;
    }

    private static FaceCommandResult Fail(FaceCommand command, bool isModuleLoadingFail, string message)
    {
        bool isCommandFail = !isModuleLoadingFail;
        switch (command)
        {
            case GetGroupsCommand _:
                return new GetGroupsCommandResult(null, isCommandFail, isModuleLoadingFail);
            case GetPersonsCommand _:
                return new GetPersonsCommandResult(null, isCommandFail, isModuleLoadingFail);
            case GetFacePatternsCommand _:
                return new GetFacePatternsCommandResult(null, isCommandFail, isModuleLoadingFail);
            case GetPortraitsCommand _:
                return new GetPortraitsCommandResult(null, isCommandFail, isModuleLoadingFail);
            case AddPersonCommand _:
            case UpdatePersonCommand _:
            case RemovePersonsCommand _:
                return new PersonsCommandResult(isCommandFail, isModuleLoadingFail, message);
            default:
                return new FaceCommandResult(isCommandFail, isModuleLoadingFail, message);
        }
    }
}
