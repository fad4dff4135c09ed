using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardalor;
using FaceRecognition.Commands;
using FaceRecognition.Common;

namespace FaceRecognition.Client.Common
{
    /// <summary>
    /// Sends the face commands to the face analyst of one channel (the given one, else the first
    /// channel with the analyst) and reads its answer: no answer is a connection failure, a module
    /// that did not load (no licence, no SDK) a licence failure, a failed command a processing failure.
    /// </summary>
    internal class FaceDatabaseRemoteProvider : IFaceDatabaseRemoteProvider
    {
        private readonly Guid _analystId;
        private readonly IPluginClientToolSet _pluginToolSet;
        private readonly Guid _channelIdOrEmpty;

        public FaceDatabaseRemoteProvider(Guid analystId, IPluginClientToolSet pluginToolSet, Guid channelIdOrEmpty)
        {
            _analystId = analystId;
            _pluginToolSet = pluginToolSet;
            _channelIdOrEmpty = channelIdOrEmpty;
        }

        public async Task<List<FaceGroup>> GetGroupsAsync() => (await SendAsync<GetGroupsCommandResult>(new GetGroupsCommand())).Groups.ToList();

        public Task AddGroupsAsync(List<FaceGroup> groups) => SendAsync<FaceCommandResult>(new AddGroupsCommand(groups));

        public Task UpdateGroupsAsync(List<FaceGroup> groups) => SendAsync<FaceCommandResult>(new UpdateGroupsCommand(groups));

        public Task RemoveGroupsAsync(List<Guid> groupIds) => SendAsync<FaceCommandResult>(new RemoveGroupsCommand(groupIds));

        public async Task<List<FaceRecord>> GetRecordsAsync() => (await SendAsync<GetPersonsCommandResult>(new GetPersonsCommand())).Persons.ToList();

        public async Task<Dictionary<Guid, FacePatterns>> GetFacePatternsAsync(List<Guid> recordIds) =>
            (await SendAsync<GetFacePatternsCommandResult>(new GetFacePatternsCommand(recordIds))).FacePatternsMap;

        public Task<PersonsCommandResult> AddRecordAsync(FaceRecord record, FacePatterns patterns) =>
            SendAsync<PersonsCommandResult>(new AddPersonCommand(record, patterns));

        public Task<PersonsCommandResult> UpdateRecordAsync(FaceRecord record, FacePatterns patterns) =>
            SendAsync<PersonsCommandResult>(new UpdatePersonCommand(record, patterns));

        public Task<PersonsCommandResult> RemoveRecordsAsync(List<Guid> recordIds) =>
            SendAsync<PersonsCommandResult>(new RemovePersonsCommand(recordIds));

        private Task<T> SendAsync<T>(FaceCommand command) where T : FaceCommandResult
        {
            return Task.Run(() =>
            {
                var channelId = _channelIdOrEmpty != Guid.Empty
                    ? _channelIdOrEmpty
                    : _pluginToolSet.ConfigReader.GetChannels().Where(c => c.AttachedAnalysts.Contains(_analystId)).Select(c => c.Id).FirstOrDefault();
                if (channelId == Guid.Empty)
                {
                    throw new FaceCommandConnectionException("No channel runs the face analyst " + _analystId);
                }

                var answers = _pluginToolSet.SendChannelsCommand(_analystId, new List<Guid> { channelId }, command);
                object answer = null;
                answers?.TryGetValue(channelId, out answer);
                var result = answer as FaceCommandResult;
                if (result == null)
                {
                    throw new FaceCommandConnectionException("The face analyst of channel " + channelId + " did not answer " + command.GetType().Name);
                }

                if (result.IsModuleLoadingFail)
                {
                    throw new FaceCommandLicenseException(result.ErrorMessage ?? "The face recognition module is not loaded");
                }

                if (result.IsCommandFail || !(result is T))
                {
                    throw new FaceCommandProcessingException(result.ErrorMessage ?? command.GetType().Name + " failed");
                }

                return (T)result;
            });
        }
    }
}
