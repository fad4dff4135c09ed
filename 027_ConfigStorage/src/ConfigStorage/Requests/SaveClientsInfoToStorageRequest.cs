/*
 * Serializable command carrying a server id and JSON client info to save in the storage at the
 * given URL.
 */
using System;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.ClientServer;

namespace ConfigStorage.Requests;

[Serializable]
internal class SaveClientsInfoToStorageRequest(string storageUrl, AuthInfo authInfo, Guid serverId, string jsonInfo)
	: CommandRequest(storageUrl, Guid.Empty, authInfo)
{
	[OptionalField]
	public string JsonInfo = jsonInfo;

	[OptionalField]
	public Guid ServerId = serverId;
}
