using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using PlateRecognition.Common;

// Contracts of the client plug-in's car database (missing from the repository, written from their implementers and
// callers in this part).
namespace PlateRecognition.Client.Common
{
    /// <summary>The car database on the server, reached through the car commands of an analyst's channel.</summary>
    public interface ICarDatabaseRemoteProvider
    {
        Task<List<CarRecord>> GetRecordsAsync();

        Task AddRecordAsync(CarRecord carRecord);

        Task RemoveRecordAsync(CarRecord carRecord);

        Task UpdateRecordAsync(CarRecord carRecord);

        Task<List<CarGroup>> GetGroupsAsync();

        Task AddGroupAsync(CarGroup carGroup);

        Task RemoveGroupAsync(CarGroup carGroup);

        Task UpdateGroupAsync(CarGroup carGroup);
    }

    /// <summary>The car database window of the client: one for all, opened on a plate or a new record.</summary>
    public interface ICarDatabasePresenter
    {
        event Action CarDatabaseModified;

        event Action CarDatabaseClosed;

        void ShowModal(bool isNewRecord, string plateNumber);
    }

    /// <summary>What the client's plate views share: the host's tools, the car database and its window.</summary>
    public interface ICarContext
    {
        IPluginClientToolSet PluginToolSet { get; }

        ICarDatabaseRemoteProvider RemoteProvider { get; }

        ICarDatabasePresenter DatabasePresenter { get; }
    }
}
