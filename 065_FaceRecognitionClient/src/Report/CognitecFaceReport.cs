/*
 * Registers a face search report with the host report framework and binds it to one plugin through
 * the attributes and PluginId. The framework takes its settings and presentation controls from the
 * two getters. IsInvalidInputParams inverts the settings control's IsSearchReady and passes its
 * exception out. CreateReportState takes the search options from that same control, and
 * BuildReportInBackgroundThread hands them to the presentation control's StartSearch.
 */
using System;
using Gardalor.GUI.Reports;
using GUISDK.Reports;
using Localization.Strings;

namespace FaceRecognition.Client.Report
{
	//тут для ТК reportSettings.localizedName ="AutoVPRSPlugin.Reports.PlateNumberListReport"; explicit value (name) не подходит, то есть если эта надпись будет в одном месте - то все смотрят именно её
	[ReportLocalizedName("FaceRecognitionPlugin.Reports.TitleCognitec")]
	[ReportAttachToPlugin("a202c213-5e53-4ba0-93a3-a761274bcba8")]
	internal class CognitecFaceReport : BasePluginReport<FaceReportSearchOptions>
	{
		private FaceReportSettings _faceReportSettings;
		private FaceReportPresentation _faceReportPresentation;
		private Gardalor.IPluginClientToolSet _pluginToolSet;

		public override Guid PluginId
		{
			// Same id as in ReportAttachToPlugin; a new Guid is parsed on every read.
			get { return new Guid("a202c213-5e53-4ba0-93a3-a761274bcba8"); }
		}

		public override string ButtonReportText
		{
			get { return Localization.Strings.AutoVPRSPlugin.Reports.CarReportButton; }
		}

		public override object GetSettingsControl()
		{
			return _faceReportSettings;
		}

		public override object GetPresentationControl()
		{
			return _faceReportPresentation;
		}

		public override bool IsAutoBuildReportAtStartup
		{
			get { return true; }
		}

		public override bool IsReportContentScrollDisabled
		{
			get { return true; }
		}

		protected override bool IsInvalidInputParams(out ReportBuildingException exception)
		{
			return !_faceReportSettings.IsSearchReady(out exception);
		}

		protected override FaceReportSearchOptions CreateReportState()
		{
			return _faceReportSettings.GetSearchOptions();
		}

		protected override void BuildReportInBackgroundThread(FaceReportSearchOptions pluginFaceReportState, IReportBuildingContext reportBuildingContext)
		{
			_faceReportPresentation.StartSearch(pluginFaceReportState);
		}
	}
}
