/*
 * Service contract listing channel ids and giving each id's name, number and URL, plus id
 * creation, name checks, readiness and the server's address and name.
 */
using System;
using System.Collections.Generic;
using Gardalor;

public interface IChannelDirectory : IService
{
	IEnumerable<Guid> GetChannelIds();
	string GetChannelName(Guid channelId);
	int GetChannelNumber(Guid channelId);
	Guid NewChannelId();
	bool HasChannelName(string name);
	bool IsReady();
	string GetLocalAddress();
	string GetServerName();
	string GetChannelUrl(Guid channelId);
}
