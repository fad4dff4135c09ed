/*
 * Turns the fields of device messages, already split into string chunks, into counters, visuals,
 * settings, layouts and single numbers. The ParseVisuals, ParseTrajectories and ParseContours
 * methods read ";"-separated number lists through the ParsePoints cursor in ParseHelpers. The
 * layout payload is Base64 text holding zlib data, which is inflated before parsing. Malformed
 * input raises ArgumentException or the exceptions that Parse and the Base64 decoding throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PeopleCounting3D.Common;
using zlib;

internal sealed class MessageParser {
	public bool ParseAcknowledgement(IReadOnlyList<string> auth) {
		// If both "+" and "-" are present, "+" wins; if neither is, the message is rejected.
		var success = auth.Contains("+");
		if (!success && !auth.Contains("-")) {
			throw new ArgumentException("Authentification message does not contain a valid response");
		}

		return success;
	}

	public OccupancyUpdate ParseCounters(IReadOnlyList<string> chunks) {
		if (chunks.Count < 2) {
			throw new ArgumentException("Counters string was too short");
		}

		// The first chunk is the in count and the second the out count; any further chunks are
		// ignored.
		var inCountValid = long.TryParse(chunks[0], out var inCount);
		var outCountValid = long.TryParse(chunks[1], out var outCount);
		if (!inCountValid || !outCountValid) {
			throw new ArgumentException("Count figures were invalid");
		}

		return new OccupancyUpdate(inCount, outCount);
	}

	public VisualData ParseVisuals(
		IReadOnlyList<string> chunks) {
		if (chunks.Count < 4) {
			throw new ArgumentException("Visuals string was too short");
		}

		// The chunks come as count and data pairs: trajectory count, trajectory list, contour
		// count, contour list.
		var numTrajectories = int.Parse(chunks[0]);
		var trajectories = ParseTrajectories(numTrajectories, chunks[1]);

		var numContours = int.Parse(chunks[2]);
		var contours = ParseContours(numContours, chunks[3]);
		return new VisualData(trajectories, contours);
	}

	public ChannelSpecificSettings ParseSettings(IReadOnlyList<string> chunks) {
		if (chunks.Count < 4) {
			throw new ArgumentException("Settings string was too short");
		}

		var minHumanHeight = short.Parse(chunks[0]);

		// ParseRelativePoint already throws for coordinates outside 0 to 1.
		var p1 = chunks[1].ParseRelativePoint();
		var p2 = chunks[2].ParseRelativePoint();
		if (p1.X < 0 || p2.X < 0) {
			throw new ArgumentException("Line points data was invalid");
		}

		// The zone is left null, so the returned settings never carry a zone map.
		return new ChannelSpecificSettings(minHumanHeight, p1, p2, null);
	}

	public IReadOnlyList<Trajectory> ParseTrajectories(int trajectoryQty,
		string trajectoryString) {
		var trajectories = new List<Trajectory>();
		if (trajectoryQty <= 0) {
			return trajectories;
		}

		// Each trajectory reads as "id;n;x1;y1;...;xn;yn". For example "7;2;0.1;0.2;0.3;0.4" with
		// a count of 1 yields id 7 with two points.
		var trajectoryStrings = trajectoryString.Split(';');
		if (trajectoryStrings.Length < 2) {
			return trajectories;
		}

		// cc is a shared cursor into the fields; ParsePoints moves it past each point list, so the
		// next trajectory starts where the last one ended.
		var cc = 0;

		for (var i = 0; i < trajectoryQty; ++i) {
			var id = int.Parse(trajectoryStrings[cc++]);
			var coords = trajectoryStrings.ParsePoints(ref cc);
			var trajectory = new Trajectory(id, coords);

			trajectories.Add(trajectory);
		}

		return trajectories;
	}

	public IReadOnlyList<Contour> ParseContours(int contourQty,
		string contourString) {
		var contours = new List<Contour>();

		// Each contour is "n;x1;y1;...", with no id. A count of zero or less skips the loop and
		// gives an empty list.
		var contourStrings = contourString.Split(';');
		if (contourStrings.Length < 2) {
			return contours;
		}

		var cc = 0;

		for (var i = 0; i < contourQty; ++i) {
			var points = contourStrings.ParsePoints(ref cc);
			var contour = new Contour(points);

			contours.Add(contour);
		}

		return contours;
	}

	public ChannelLayout ParseLayout(IReadOnlyList<string> chunks) {
		// The first chunk holds "width;height"; the second holds Base64 zlib data that inflates to
		// space-separated short values.
		var whChunks = chunks[0].Split(';');

		var frameWidth = int.Parse(whChunks[0]);
		var frameHeight = int.Parse(whChunks[1]);

		var bytes = Convert.FromBase64String(chunks[1]);
		var uncompressedBytes = Decompress(bytes);
		// TrimEnd strips trailing whitespace so the split yields no empty last token for
		// short.Parse to fail on.
		var counts = Encoding.UTF8.GetString(uncompressedBytes).TrimEnd().Split(' ').Select(short.Parse)
			.ToArray();

		var viewerData = new ChannelLayout(frameWidth, frameHeight, counts);
		return viewerData;
	}

	public short ParseShort(IReadOnlyList<string> chunks) {
		return short.Parse(chunks[0]);
	}

	private static byte[] Decompress(byte[] data) {
		byte[] result;
		using (Stream inBuffer = new MemoryStream(data)) {
			var outBuffer = new MemoryStream();
			var inflaterStream = new ZInputStream(inBuffer);
			var buffer = new byte[2000];
			int len;
			// Reads in 2000-byte blocks until read returns zero or less, appending each block to
			// the output.
			while ((len = inflaterStream.read(buffer, 0, 2000)) > 0)
				outBuffer.Write(buffer, 0, len);
			outBuffer.Flush();
			result = outBuffer.ToArray();
		}

		return result;
	}
}
