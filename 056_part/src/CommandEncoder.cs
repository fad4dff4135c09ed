using System.Globalization;
using System.Linq;
using Gardalor;
using PeopleCounting3D.Common;

// Client -> Device
internal sealed class CommandEncoder {
	public string EncodeMd5Message(string passwd) {
		return $"!a#{MD5Helper.MD5HashWithCheckEmpty(passwd)}#";
	}

	public string EncodeEventCommand(bool isEnabled) {
		var cmd = isEnabled ? "+" : "-";
		return $"!ev#{cmd}#";
	}

	public string EncodeSettingsCommand(ChannelSpecificSettings settings) {
		var minHumanHeight = settings.MinHumanHeight.ToString(CultureInfo.InvariantCulture);

		var p1x = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", settings.LinePoint1.X);
		var p1y = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", settings.LinePoint1.Y);
		var p2x = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", settings.LinePoint2.X);
		var p2y = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", settings.LinePoint2.Y);

		var zoneString = "";

		if (settings.UsingManualZoneSetup) {
			var zoneW = settings.Zone.MapWidth;
			var zoneH = settings.Zone.MapHeight;

			var zoneW2 = zoneW.ToString(CultureInfo.InvariantCulture);
			var zoneH2 = zoneH.ToString(CultureInfo.InvariantCulture);

			var array = new int[zoneW * zoneH];

			for (var e1 = 0; e1 < zoneH; ++e1) {
				for (var e2 = 0; e2 < zoneW; ++e2) {
					array[e1 * zoneW + e2] = settings.Zone.Map[e1, e2];
				}
			}

			var zoneMap = string.Join("", array.Select(x => x.ToString()));

			zoneString += $"{zoneW2};{zoneH2};{zoneMap}";
		}
		
		return $"!s#{minHumanHeight}#{p1x};{p1y}#{p2x};{p2y}#{zoneString}";
	}

	public string EncodeEditEventCommand(bool isEnabled) {
		var cmd = isEnabled ? "+" : "-";
		return $"!ed#{cmd}#";
	}

	public string EncodeEraseCounters() {
		return "!e#";
	}

	public string EncodeHeartbeatCommand() {
		return "!h#";
	}

	public string EncodeCloseCommand() {
		return "!c#";
	}
}
