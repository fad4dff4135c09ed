using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Configurator.TabAutomation.TabSchedule
{
	public class ScheduledTaskSettingsView : UserControl, System.Windows.Markup.IComponentConnector
	{
		internal System.Windows.Controls.Grid TaskDescription;
		internal System.Windows.Controls.Button Button1;
		private bool _contentLoaded;

		public ScheduledTaskSettingsView()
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
				Application.LoadComponent(this, new System.Uri("/LtvGorizontConfigurator;component/src/tabautomation/tabschedule/scheduledtasksettingsview.xaml", System.UriKind.Relative));
				Configurator.Common.CarriedViewConnections.Connect(this, "TaskDescription", "Button1");
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				this.TaskDescription = ((System.Windows.Controls.Grid)(target));
				return;
			case 2:
				this.Button1 = ((System.Windows.Controls.Button)(target));
				return;
			}
			this._contentLoaded = true;
		}
	}
}
