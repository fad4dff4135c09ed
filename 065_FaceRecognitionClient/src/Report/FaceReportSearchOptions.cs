/*
 * Holds, in read-only fields, the raw query options and unified log search parameters that
 * FaceReportPresentation.StartSearch uses to configure a search and its sort order.
 */
using Gardalor.Archiving;

namespace FaceRecognition.Client.Report
{
	internal class FaceReportSearchOptions
	{
		public readonly RawQueryOptions RawQueryOptions;
		public readonly UnifiedLogEventsSearchParams UnifiedLogEventsSearchParams;

		public FaceReportSearchOptions(RawQueryOptions rawQueryOptions, UnifiedLogEventsSearchParams unifiedLogEventsSearchParams)
		{
			RawQueryOptions = rawQueryOptions;
			UnifiedLogEventsSearchParams = unifiedLogEventsSearchParams;
		}
	}
}
