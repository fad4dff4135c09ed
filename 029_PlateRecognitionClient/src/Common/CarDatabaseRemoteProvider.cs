/*
 * Sends car-record and car-group commands to a single analyst channel and returns their typed
 * results. Create picks the channel and analyst from the configuration. Every public method builds
 * a command object and passes it to ReceiveAsync. ReceiveAsync runs the blocking send on a
 * separate task, then checks the per-channel reply and turns each kind of failure into an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardalor;
using PlateRecognition.Commands;
using PlateRecognition.Common;

namespace PlateRecognition.Client.Common
{
    class CarDatabaseRemoteProvider : ICarDatabaseRemoteProvider
    {
        /// <summary>
        /// The only channel that commands are sent to, and the key looked up in the reply map.
        /// </summary>
        private readonly Guid _channelId;
        private readonly Guid _analystId;
        private readonly IPluginClientToolSet _pluginToolSet;

        /// <summary>
        /// A given channel uses the Calvara analyst if it appears among the Calvara channels,
        /// otherwise the AutoMarshal analyst, even when it is in neither list. With an empty id,
        /// the first Calvara channel wins, then the first AutoMarshal channel. If both lists are
        /// empty, First throws InvalidOperationException.
        /// </summary>
        public static CarDatabaseRemoteProvider Create(IPluginClientToolSet pluginToolSet, Guid channelIdOrEmpty)
        {
            var calvaraChannels = CarUtils.GetPluginChannels(pluginToolSet.ConfigReader.RootSecObjectDescription, CarUtils.AnalystCalvaraId);
            var autoMarshalChannels = CarUtils.GetPluginChannels(pluginToolSet.ConfigReader.RootSecObjectDescription, CarUtils.AnalystAutoMarshalId);
            
            return channelIdOrEmpty != Guid.Empty
                ? calvaraChannels.Contains(channelIdOrEmpty)
                    ? new CarDatabaseRemoteProvider(channelIdOrEmpty, CarUtils.AnalystCalvaraId, pluginToolSet)
                    : new CarDatabaseRemoteProvider(channelIdOrEmpty, CarUtils.AnalystAutoMarshalId, pluginToolSet)
                : calvaraChannels.Any()
                    ? new CarDatabaseRemoteProvider(calvaraChannels.First(), CarUtils.AnalystCalvaraId, pluginToolSet)
                    : new CarDatabaseRemoteProvider(autoMarshalChannels.First(), CarUtils.AnalystAutoMarshalId, pluginToolSet);
        }

        public CarDatabaseRemoteProvider(Guid channelId, Guid analystId, IPluginClientToolSet pluginToolSet)
        {
            _channelId = channelId;
            _analystId = analystId;
            _pluginToolSet = pluginToolSet;
        }

        public async Task<List<CarRecord>> GetRecordsAsync()
        {
            var command = new GetRecordsComand();
            var result = await ReceiveAsync<GetRecordsComandResult>(command);
            return result.Records.ToList();
        }

        /// <summary>
        /// The result is not read here. Failures still reach the caller as exceptions thrown by
        /// ReceiveAsync, which holds for all add, remove and update methods.
        /// </summary>
        public async Task AddRecordAsync(CarRecord carRecord)
        {
            var command = new AddRecordCommand(carRecord);
            var result = await ReceiveAsync<CarCommandResult>(command);
        }

        public async Task RemoveRecordAsync(CarRecord carRecord)
        {
            var command = new RemoveRecordCommand(carRecord);
            var result = await ReceiveAsync<CarCommandResult>(command);
        }

        public async Task UpdateRecordAsync(CarRecord carRecord)
        {
            var command = new UpdateRecordCommand(carRecord);
            var result = await ReceiveAsync<CarCommandResult>(command);
        }

        public async Task<List<CarGroup>> GetGroupsAsync()
        {
            var command = new GetGroupsCommand();
            var result = await ReceiveAsync<GetGroupsCommandResult>(command);
            return result.Groups.ToList();
        }

        public async Task AddGroupAsync(CarGroup carGroup)
        {
            var command = new AddGroupCommand(carGroup);
            var result = await ReceiveAsync<CarCommandResult>(command);
        }

        public async Task RemoveGroupAsync(CarGroup carGroup)
        {
            var command = new RemoveGroupCommand(carGroup);
            var result = await ReceiveAsync<CarCommandResult>(command);
        }

        public async Task UpdateGroupAsync(CarGroup carGroup)
        {
            var command = new UpdateGroupCommand(carGroup);
            var result = await ReceiveAsync<CarCommandResult>(command);
        }

        /// <summary>
        /// The reply is cast to T, so a result of another type throws InvalidCastException before
        /// the failure flags are checked.
        /// </summary>
        private async Task<T> ReceiveAsync<T>(object commandObject) where T: CarCommandResult
        {
            Dictionary<Guid, object> resMap = null;
            // SendChannelsCommand is synchronous. Running it on a long-running task keeps the
            // awaiting caller unblocked while it waits for the reply.
            var sendTask = new Task(() =>
            {
                resMap = _pluginToolSet.SendChannelsCommand(_analystId, new List<Guid> { _channelId }, commandObject);
            }, TaskCreationOptions.LongRunning);
            sendTask.Start();
            await sendTask;

            if (resMap == null || !resMap.ContainsKey(_channelId))
            {
                // The suffixes " 1" and " 2" tell apart a missing channel entry and a null entry
                // for the same command type.
                throw new CarCommandLicenseException(commandObject.GetType() + " 1");
            }

            var commandResult = (T)resMap[_channelId];
            if (commandResult == null)
                throw new CarCommandLicenseException(commandObject.GetType() + " 2");

            // A module-loading failure is checked before a command failure, so a reply with both
            // flags set throws the license exception.
            if (commandResult.IsModuleLoadingFail)
            {
                throw new CarCommandLicenseException($"{commandResult.GetType()}");
            }
            if (commandResult.IsCommandFail)
            {
                throw new CarCommandProcessingException($"{commandResult.GetType()}");
            }
            return commandResult;
        }
    }
}
