/*
 * Holds one server's id, display name, URL and monitoring flag; the name, URL and flag are stored
 * through the base class's NotifyPropertyGet/NotifyPropertySet helpers, while ServerId is a plain
 * auto-property.
 */
namespace Configurator
{
	using System;
	using GUISDK.Helpers;

	internal class ServerForMonitoring : BaseViewModel
	{
		public Guid ServerId { get; set; }
		
		public String ServerName
		{
			get { return NotifyPropertyGet(() => this.ServerName); }
			set { NotifyPropertySet(() => this.ServerName, value); }
		}

		public String ServerUrl
		{
			get { return NotifyPropertyGet(() => this.ServerUrl); }
			set { NotifyPropertySet(() => this.ServerUrl, value); }
		}

		public Boolean UsedForMonitoring
		{
			get { return NotifyPropertyGet(() => this.UsedForMonitoring); }
			set { NotifyPropertySet(() => this.UsedForMonitoring, value); }
		}
	}
}
