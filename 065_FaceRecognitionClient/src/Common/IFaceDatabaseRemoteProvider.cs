using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FaceRecognition.Commands;
using FaceRecognition.Common;

namespace FaceRecognition.Client.Common
{
    /// <summary>
    /// The face database of a face analyst, reached through the face commands that the analyst
    /// serves on the server.
    /// </summary>
    internal interface IFaceDatabaseRemoteProvider
    {
        Task<List<FaceGroup>> GetGroupsAsync();

        Task AddGroupsAsync(List<FaceGroup> groups);

        Task UpdateGroupsAsync(List<FaceGroup> groups);

        Task RemoveGroupsAsync(List<Guid> groupIds);

        Task<List<FaceRecord>> GetRecordsAsync();

        Task<Dictionary<Guid, FacePatterns>> GetFacePatternsAsync(List<Guid> recordIds);

        Task<PersonsCommandResult> AddRecordAsync(FaceRecord record, FacePatterns patterns);

        Task<PersonsCommandResult> UpdateRecordAsync(FaceRecord record, FacePatterns patterns);

        Task<PersonsCommandResult> RemoveRecordsAsync(List<Guid> recordIds);
    }
}
