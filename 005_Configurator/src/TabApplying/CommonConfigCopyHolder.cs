/*
 * Holds the config being edited together with a deep copy taken in the background, so the editor
 * can later tell whether anything changed. UpdateCommonConfigAsync swaps in the new config at once
 * and builds the copy on a worker. IsConfigChanged waits for that copy and then compares the two
 * by reflection.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;
using Gardalor.Util;
using Configurator.Utils;
using JetBrains.Annotations;
using Localization;

namespace Configurator.TabApplying
{
	public class CommonConfigCopyHolder : IDisposable
	{
		public CommonConfigCopyHolder()
		{
			this._cancTokenSource = new CancellationTokenSource();
		}

		[CanBeNull]
		public CommonConfig CommonConfigInitialCopy { get; private set; }

		[CanBeNull]
		public CommonConfig CommonConfig { get; private set; }

		public bool IsCopyMaking { get; private set; }

		public void Dispose()
		{
			this._cancTokenSource.Cancel();
			this._cancTokenSource.Dispose();
		}

		public void UpdateCommonConfigAsync(CommonConfig config)
		{
			// A second update while a copy is still being built is dropped entirely, so
			// CommonConfig keeps the previous config.
			if (this.IsCopyMaking)
			{
				Log.Warn("error save new common config, while last copy not maked.");
			}
			else
			{
				this.IsCopyMaking = true;
				Task.Run(delegate
				{
					try
					{
						this.CommonConfigInitialCopy = config.GetDeepCopy();
						this.CommonConfigInitialCopy.UpdateHashStringsOfAllChannels();
					}
					catch (Exception ex)
					{
						Log.Error(ex, "error while update full config copy");
					}
					finally
					{
						this.IsCopyMaking = false;
					}
				}, this._cancTokenSource.Token);
				this.CommonConfig = config;
			}
		}

		public async Task<bool> IsConfigChanged()
		{
			// Polls every 500 ms until the copy is finished; a comparison that throws is logged
			// and reported as unchanged.
			while (this.IsCopyMaking)
			{
				await Task.Delay(500);
			}
			bool changed;
			try
			{
				bool result = await Task<bool>.Run<bool>(() => !EqualityHelper.AreObjectsEqualViaReflection<CommonConfig>(this.CommonConfig, this.CommonConfigInitialCopy, Array.Empty<string>()));
				changed = result;
			}
			catch (Exception ex)
			{
				Log.Error(ex, "error while determine config changed");
				changed = false;
			}
			return changed;
		}

		private readonly CancellationTokenSource _cancTokenSource;
	}
}
