/*
 * Serializable command request asking to activate the storage given by StorageId, passing an empty
 * object id to the base.
 */
using System;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.ClientServer;

namespace ConfigStorage.Requests;

[Serializable]
internal class ActivateStorageRequest(string storageUrl, AuthInfo authInfo, Guid storageId) : CommandRequest(storageUrl, Guid.Empty, authInfo)
{
    [OptionalField]
    public Guid StorageId = storageId;
}
