/*
 * Serializable request for a storage's date-time label, addressed only by URL and auth info.
 */
using System;
using Gardalor;
using Gardalor.ClientServer;

namespace ConfigStorage.Requests;

[Serializable]
internal class GetStorageDateTimeLabelRequest : SingleObjectRequest
{
	public GetStorageDateTimeLabelRequest(string storageUrl, AuthInfo authInfo)
		: base(storageUrl, Guid.Empty, authInfo)
	{
	}
}
