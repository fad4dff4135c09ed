/*
 * Tells whether an analytic is active on a configured channel. The face detector flag stands for
 * the ONVIF service id, and all other analytics are looked up in the channel's attached list.
 */
using System;
using System.Linq;

using Gardalor.Config;
using Gardalor.IpDevices;

static class AnalyticExtensions
{
	/// <summary>
	/// Возвращает является ли переданная в параметре канала аналитика, запущенной на этом канале.
	/// </summary>
	/// <param name="channel">Канал, из конфигурации, на котором ишем аналитику</param>
	/// <param name="analyticId">Идентификатор автомата packet-аналитики</param>
	public static Boolean IsAnalyticOnChannelEnabled(this SecChannel channel, Guid analyticId) {
		// The face detector has no entry in AttachedAnalysts, so its flag is checked separately
		// against OnvifServiceId.
		if (channel.IsFaceDetectorEnabled && analyticId == OnvifConstants.OnvifServiceId)
			return true;
		return channel.AttachedAnalysts.Contains(analyticId);
	}
}
