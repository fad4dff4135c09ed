/*
 * Defines the serializable request and result messages for face database operations. Each request
 * derives from the empty FaceCommand base and carries only the ids, groups, records or patterns it
 * acts on. Each result derives from FaceCommandResult and adds its payload to two failure flags.
 * The types hold no logic, and constructors keep the passed references without copying, so a
 * caller that later changes a list it passed in also changes the command.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FaceRecognition.Common;

namespace FaceRecognition.Commands
{
    /// <summary>
    /// Abstract base that holds no data; its constructor is protected, so only derived command
    /// types can be created.
    /// </summary>
    [Serializable]
    public abstract class FaceCommand
    {
        protected FaceCommand()
        { }
    }

    /// <summary>
    /// Base for every result: IsCommandFail and IsModuleLoadingFail report the two failure kinds
    /// separately, and ErrorMessage may be null when no text was given.
    /// </summary>
    [Serializable]
    public class FaceCommandResult
    {
        public readonly bool IsModuleLoadingFail;
        public readonly bool IsCommandFail;
        /// <summary>
        /// OptionalField lets serialized data that has no ErrorMessage still deserialize, leaving
        /// the field null.
        /// </summary>
        [OptionalField]
        public readonly string ErrorMessage;

        /// <summary>
        /// Every argument has a default, so new FaceCommandResult() describes a success with no
        /// message.
        /// </summary>
        public FaceCommandResult(bool isCommandFail = false, bool isModuleLoadingFail = false, string errorMessage = null)
        {
            IsCommandFail = isCommandFail;
            IsModuleLoadingFail = isModuleLoadingFail;
            ErrorMessage = errorMessage;
        }
    }

    /// <summary>
    /// Groups is a public mutable field that refers to the caller's list itself.
    /// </summary>
    [Serializable]
    public class AddGroupsCommand : FaceCommand
    {
        public List<FaceGroup> Groups;

        public AddGroupsCommand(List<FaceGroup> groups)
        {
            Groups = groups;
        }
    }

    [Serializable]
    public class AddPersonCommand : FaceCommand
    {
        public readonly FaceRecord Person;
        public readonly FacePatterns FacePatterns;

        public AddPersonCommand(FaceRecord person, FacePatterns facePatterns)
        {
            Person = person;
            FacePatterns = facePatterns;
        }
    }

    [Serializable]
    public class GetFacePatternsCommand : FaceCommand
    {
        public List<Guid> PersonPersonIds;

        public GetFacePatternsCommand(List<Guid> personIds)
        {
            PersonPersonIds = personIds;
        }
    }

    /// <summary>
    /// The map is keyed by Guid. Like the other typed results below, the constructor passes no
    /// error message, so ErrorMessage stays null.
    /// </summary>
    [Serializable]
    public class GetFacePatternsCommandResult: FaceCommandResult
    {
        public Dictionary<Guid, FacePatterns> FacePatternsMap;
        
        public GetFacePatternsCommandResult(Dictionary<Guid, FacePatterns> facePatternsMap, bool isCommandFail = false, bool isModuleLoadingFail = false)
            : base(isCommandFail, isModuleLoadingFail)
        {
            FacePatternsMap = facePatternsMap;
        }
    }

    /// <summary>
    /// Has no parameters, so the type alone selects the operation; GetPersonsCommand below works
    /// the same way.
    /// </summary>
    [Serializable]
    public class GetGroupsCommand : FaceCommand
    { }

    [Serializable]
    public class GetGroupsCommandResult : FaceCommandResult
    {
        public readonly FaceGroup[] Groups;

        public GetGroupsCommandResult(FaceGroup[] groups, bool isCommandFail = false, bool isModuleLoadingFail = false)
            : base(isCommandFail, isModuleLoadingFail)
        {
            Groups = groups;
        }
    }

    [Serializable]
    public class GetPersonsCommand : FaceCommand
    { }

    [Serializable]
    public class GetPersonsCommandResult : FaceCommandResult
    {
        public readonly FaceRecord[] Persons;

        public GetPersonsCommandResult(FaceRecord[] persons, bool isCommandFail = false, bool isModuleLoadingFail = false)
            : base(isCommandFail, isModuleLoadingFail)
        {
            Persons = persons;
        }
    }

    [Serializable]
    public class GetPortraitsCommand : FaceCommand
    {
        public readonly List<Guid> PersonIds;

        public GetPortraitsCommand(List<Guid> ids)
        {
            PersonIds = ids;
        }
    }

    /// <summary>
    /// Unlike the typed results, it adds no payload but forwards an error message to the base.
    /// </summary>
    [Serializable]
    public class PersonsCommandResult : FaceCommandResult
    {
        public PersonsCommandResult(bool isCommandFail = false, bool isModuleLoadingFail = false, string errorMessage = null)
            : base(isCommandFail, isModuleLoadingFail, errorMessage)
        { }
    }

    [Serializable]
    public class RemoveGroupsCommand : FaceCommand
    {
        public readonly List<Guid> Groups;

        public RemoveGroupsCommand(List<Guid> groups)
        {
            Groups = groups;
        }
    }

    [Serializable]
    public class RemovePersonsCommand : FaceCommand
    {
        public readonly List<Guid> PersonIds;

        public RemovePersonsCommand(List<Guid> ids)
        {
            PersonIds = ids;
        }
    }

    [Serializable]
    public class UpdateGroupsCommand : FaceCommand
    {
        public readonly List<FaceGroup> Groups;

        public UpdateGroupsCommand(List<FaceGroup> groups)
        {
            Groups = groups;
        }
    }

    /// <summary>
    /// Has the same two fields as AddPersonCommand. The readonly fields fix which objects are
    /// referenced, but those objects stay mutable.
    /// </summary>
    [Serializable]
    public class UpdatePersonCommand : FaceCommand
    {
        public readonly FaceRecord Person;
        public readonly FacePatterns FacePatterns;

        public UpdatePersonCommand(FaceRecord person, FacePatterns facePatterns)
        {
            Person = person;
            FacePatterns = facePatterns;
        }
    }
    
    /// <summary>
    /// Maps a Guid to a single compressed image rather than to a full FacePatterns set.
    /// </summary>
    [Serializable]
    public class GetPortraitsCommandResult : FaceCommandResult
    {
        public readonly Dictionary<Guid, ImageCompressed24Bit> Portraits;
        public GetPortraitsCommandResult(Dictionary<Guid, ImageCompressed24Bit> portraits, bool isCommandFail = false, bool isModuleLoadingFail = false) : base(isCommandFail, isModuleLoadingFail)
        {
            Portraits = portraits;
        }
    }
}
