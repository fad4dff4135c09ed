/*
 * Read-only bundle for a started connection: server and storage ids, user credentials, the common
 * config and its copy holder. The properties are get-only, so they are set once, here.
 */
using System;
using Gardalor.Config;
using Configurator.TabApplying;

namespace Configurator
{
	internal class StartedConnectionParams
	{
		/// <summary>
		/// Stores each argument as given, with no null or empty-Guid checks.
		/// </summary>
		public StartedConnectionParams(Guid serverId, IUserCredentials credentials, CommonConfig config, CommonConfigCopyHolder commonConfigCopyHolder, Guid storageId)
		{
			ServerId = serverId;
			Credentials = credentials;
			Config = config;
			CommonConfigCopyHolder = commonConfigCopyHolder;
			StorageId = storageId;
		}

		public CommonConfigCopyHolder CommonConfigCopyHolder { get; }

		public Guid ServerId { get; }

		public Guid StorageId { get; }

		public CommonConfig Config { get; }

		public IUserCredentials Credentials { get; }
	}
}
