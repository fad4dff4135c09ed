/*
 * Describes one licensed feature for moving channels between servers. A predicate says whether a
 * channel uses the feature, a function gives a server's allowance from its license parameters, and
 * a shared per-server usage dictionary is read and updated in place. The should and forbidden
 * checks decide whether a swap or move relieves an over-limit server or would overload the target,
 * and the counter methods record the chosen step.
 */
using System.Collections.Generic;
using Gardalor.Config;

namespace Configurator.TabApplying
{
	internal class LicenseRule
	{
		public LicenseRule(FunctionEnabledDelegate isFunctionOnChannelEnabled, FunctionEnabledCountDelegate getAllowedFeatureCount, Dictionary<SecServer, int> licenseCount, string errorMessage, LicenseCounter licenseCounter = null)
		{
			this.IsFunctionOnChannelEnabled = isFunctionOnChannelEnabled;
			this.GetAllowedFeatureCount = getAllowedFeatureCount;
			this.UsedLicenseCount = licenseCount;
			this.ErrorMessage = errorMessage;
			this.TotalSystemLicenseCounter = licenseCounter;
		}

		public LicenseCounter TotalSystemLicenseCounter { get; }

		public bool IsChangeForbidden(SecChannel srcChannel, SecChannel dstChannel, SecServer dstSrv)
		{
			// Example: with the destination server at 3 used of 3 allowed, swapping an enabled
			// source channel for a disabled one is forbidden.
			return this.IsFunctionOnChannelEnabled(srcChannel) && !this.IsFunctionOnChannelEnabled(dstChannel) && this.UsedLicenseCount[dstSrv] >= this.GetAllowedFeatureCount(dstSrv.LicParams);
		}

		public bool ShouldChange(SecChannel srcChannel, SecChannel dstChannel, SecServer srcSrv)
		{
			return this.UsedLicenseCount[srcSrv] > this.GetAllowedFeatureCount(srcSrv.LicParams) && this.IsFunctionOnChannelEnabled(srcChannel) && !this.IsFunctionOnChannelEnabled(dstChannel);
		}

		internal void ChangeCounters(SecChannel srcCh, SecChannel dstCh, SecServer srcSrv, SecServer dstSrv)
		{
			// Example: with the source channel enabled, the destination channel disabled, the
			// source server at 5 and the destination at 2, the counts become 4 and 3; if both
			// channels are enabled they stay the same. Every server passed in must already be a
			// key of the dictionary, or the indexer throws.
			this.UsedLicenseCount[srcSrv] = this.UsedLicenseCount[srcSrv] - (this.IsFunctionOnChannelEnabled(srcCh) ? 1 : 0) + (this.IsFunctionOnChannelEnabled(dstCh) ? 1 : 0);
			this.UsedLicenseCount[dstSrv] = this.UsedLicenseCount[dstSrv] - (this.IsFunctionOnChannelEnabled(dstCh) ? 1 : 0) + (this.IsFunctionOnChannelEnabled(srcCh) ? 1 : 0);
		}

		internal bool IsMoveForbidden(SecChannel srcCh, SecServer dstSrv)
		{
			return this.IsFunctionOnChannelEnabled(srcCh) && this.UsedLicenseCount[dstSrv] >= this.GetAllowedFeatureCount(dstSrv.LicParams);
		}

		internal bool ShouldMove(SecChannel srcCh, SecServer srcSrv)
		{
			return this.IsFunctionOnChannelEnabled(srcCh) && this.UsedLicenseCount[srcSrv] > this.GetAllowedFeatureCount(srcSrv.LicParams);
		}

		internal void MoveCounters(SecChannel chSrc, SecServer srcSrv, SecServer dstSrv)
		{
			this.UsedLicenseCount[srcSrv] = this.UsedLicenseCount[srcSrv] - (this.IsFunctionOnChannelEnabled(chSrc) ? 1 : 0);
			this.UsedLicenseCount[dstSrv] = this.UsedLicenseCount[dstSrv] + (this.IsFunctionOnChannelEnabled(chSrc) ? 1 : 0);
		}

		public readonly FunctionEnabledDelegate IsFunctionOnChannelEnabled;

		public readonly FunctionEnabledCountDelegate GetAllowedFeatureCount;

		public readonly Dictionary<SecServer, int> UsedLicenseCount;

		public readonly string ErrorMessage;
	}
}
