/*
 * Edits one server's replication schedule in an OK/Cancel dialog: the constructor works on a deep
 * clone of the stored schedule, and the clone reaches the shared config only when
 * TryProcessOkAsync runs.
 */
using System;
using System.Threading.Tasks;
using Gardalor.Config;
using GUISDK;
using GUISDK.GuiEngine;

namespace Configurator.TabServers.OneServerInfo
{
	[View(typeof(ReplicationScheduleEditor))]
	internal class ReplicationScheduleEditorVm : ViewModelWithOkCancelOptions
	{
		private readonly CommonConfig _config;
		private readonly Guid _serverId;

		public ReplicationSheduler ReplicationSheduler
		{
			get { return NotifyPropertyGet(() => ReplicationSheduler); }
			set { NotifyPropertySet(() => ReplicationSheduler, value); }
		}

		public ReplicationScheduleEditorVm(CommonConfig config, Guid serverId) : base(Localization.Strings.Configurator.ReplicationShedulEditor.ReplicationSettings)
		{
			_serverId = serverId;
			_config = config;
			ReplicationSheduler = config.GetReplicationSheduler(serverId).DeepClone();
		}

		protected override async Task<bool> TryProcessOkAsync()
		{
			// Assigns the edited clone itself, so the server now holds this same instance.
			_config.GetServer(_serverId).ReplicationSheduler = ReplicationSheduler;
			return await Task.FromResult(true);
		}
	}
}
