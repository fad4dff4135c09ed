using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Configurator.TabAutomation.ExternalSystems
{
	public class ExternalSystemsSettings : UserControl, System.Windows.Markup.IComponentConnector
	{
		private bool _contentLoaded;

		public ExternalSystemsSettings()
		{
			InitializeComponent();
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (!_contentLoaded)
			{
				_contentLoaded = true;
				Application.LoadComponent(this, new System.Uri("/LtvGorizontConfigurator;component/src/tabautomation/externalsystems/externalsystemssettings.xaml", System.UriKind.Relative));
			}
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			_contentLoaded = true;
		}
	}
}
