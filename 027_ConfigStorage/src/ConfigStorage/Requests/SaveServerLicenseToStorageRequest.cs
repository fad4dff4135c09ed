/*
 * Serializable command carrying a server id and that server's license parameters to save in the
 * storage at the given URL.
 */
using System;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;

namespace ConfigStorage.Requests;

[Serializable]
internal class SaveServerLicenseToStorageRequest : CommandRequest
{
	/// <summary>
	/// Optional fields may be absent from serialized data, and then they keep their default values.
	/// </summary>
	[OptionalField]
	public LicParams License;

	[OptionalField]
	public Guid ServerId;

	public SaveServerLicenseToStorageRequest(string storageUrl, AuthInfo authInfo, Guid serverId, LicParams license)
		: base(storageUrl, Guid.Empty, authInfo)
	{
		License = license;
		ServerId = serverId;
	}
}
