/*
 * Report settings that only carry the face id a report must show, fixed at construction.
 */
using System;

namespace FaceRecognition.Client.Report
{
	class FacePluginReportSettings : Gardalor.GUI.Reports.IPluginReportSettings
	{
		public FacePluginReportSettings(Guid requiredFaceId)
		{
			RequiredFaceId = requiredFaceId;
		}

		public Guid RequiredFaceId { get; }
	}
}
