/*
 * Builds the ASCII command strings the client sends to the device: each starts with "!", a short
 * command code and "#", and any arguments follow, separated by "#". Numbers are written with the
 * invariant culture, so the decimal separator is always a dot whatever the machine's locale. Every
 * method is stateless and only returns a string.
 */
using System.Globalization;
using System.Linq;
using Gardalor;
using PeopleCounting3D.Common;

// Client -> Device
internal sealed class CommandEncoder {
	/// <summary>
	/// The password is sent only as the hash returned by MD5HashWithCheckEmpty, between "!a#" and a
	/// closing "#".
	/// </summary>
	public string EncodeMd5Message(string passwd) {
		return $"!a#{MD5Helper.MD5HashWithCheckEmpty(passwd)}#";
	}

	public string EncodeEventCommand(bool isEnabled) {
		var cmd = isEnabled ? "+" : "-";
		return $"!ev#{cmd}#";
	}

	public string EncodeSettingsCommand(ChannelSpecificSettings settings) {
		var minHumanHeight = settings.MinHumanHeight.ToString(CultureInfo.InvariantCulture);

		// Coordinates always get exactly four decimals, so 0.5 becomes "0.5000".
		var p1x = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", settings.LinePoint1.X);
		var p1y = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", settings.LinePoint1.Y);
		var p2x = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", settings.LinePoint2.X);
		var p2y = string.Format(CultureInfo.InvariantCulture, "{0:0.0000}", settings.LinePoint2.Y);

		var zoneString = "";

		// Without manual zone setup the zone part stays empty and the message ends right after the
		// second point's "#".
		if (settings.UsingManualZoneSetup) {
			var zoneW = settings.Zone.MapWidth;
			var zoneH = settings.Zone.MapHeight;

			var zoneWidthText = zoneW.ToString(CultureInfo.InvariantCulture);
			var zoneHeightText = zoneH.ToString(CultureInfo.InvariantCulture);

			// The two-dimensional map is flattened row by row, with no separator between cells: a
			// 2 by 1 map holding 1 and 0 becomes "2;1;10".
			var cells = new int[zoneW * zoneH];

			for (var row = 0; row < zoneH; ++row) {
				for (var column = 0; column < zoneW; ++column) {
					cells[row * zoneW + column] = settings.Zone.Map[row, column];
				}
			}

			var zoneMap = string.Join("", cells.Select(x => x.ToString()));

			zoneString += $"{zoneWidthText};{zoneHeightText};{zoneMap}";
		}
		
		// Example: height 120 with points (0.1, 0.2) and (0.9, 0.8) and no zone gives
		// "!s#120#0.1000;0.2000#0.9000;0.8000#".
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
