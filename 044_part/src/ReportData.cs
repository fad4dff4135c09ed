/*
 * Holds a report's aggregated samples and raw time slots, both created empty, and totals their
 * enter and exit counts separately.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Localization;

internal sealed class ReportData
{
	private readonly List<TimeSlotCounts> _rawSamples;
	private readonly List<CountSample> _samples;

	public List<TimeSlotCounts> RawSamples => _rawSamples;

	public List<CountSample> Samples => _samples;

	public ReportData()
	{
		_rawSamples = new List<TimeSlotCounts>();
		_samples = new List<CountSample>();
	}

	/// <summary>
	/// Totals cover aggregated Samples only and accumulate in a long; raw slots are summed by the
	/// GetRaw methods.
	/// </summary>
	public long GetTotalEnterCount()
	{
		long total = 0;

		if (Samples != null)
		{
			for (int i = 0; i < Samples.Count; i++)
			{
				total += Samples[i].EnterCount;
			}
		}

		return total;
	}

	public long GetTotalExitCount()
	{
		long total = 0;

		if (Samples != null)
		{
			for (int i = 0; i < Samples.Count; i++)
			{
				total += Samples[i].ExitCount;
			}
		}

		return total;
	}

	public long GetRawTotalEnterCount()
	{
		// An empty raw list sums to 0.
		long sum = RawSamples?.Sum(t => t.InCount) ?? 0;
		return sum;
	}

	public long GetRawTotalExitCount()
	{
		long sum = RawSamples?.Sum(t => t.OutCount) ?? 0;
		return sum;
	}
}
