/*
 * Carries help content for a dialog titled with the localized Help string, either as an RTF stream
 * or as a WPF Paragraph; DataSource and DataFormat are always set together, so the view can tell
 * how to read the object.
 */
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using Localization.Strings;
using System.IO;
using System.Windows.Documents;
using GUI = Localization.Strings.GUI;

namespace Configurator.TabCameras.TabConnection
{
	[View(typeof(HelpView))]
	internal class HelpViewModel : ViewModelWithOkCancelOptions
	{
		public object DataSource { get; }
		public RichTextBoxDataFormat DataFormat { get; }

		public HelpViewModel(Stream stream) : base(GUI.ToolPanel.Help)
		{
			DataSource = stream;
			DataFormat = RichTextBoxDataFormat.Rtf;
		}

		public HelpViewModel(Paragraph paragraph) : base(GUI.ToolPanel.Help)
		{
			DataSource = paragraph;
			DataFormat = RichTextBoxDataFormat.Paragraph;
		}
	}
}
