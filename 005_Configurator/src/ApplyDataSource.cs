/*
 * Two carriers for per-server apply progress: ApplyDataSource is a bindable row whose status
 * changes notify the view, and ApplyChange pairs a server id with new status text.
 */
using System;
using System.ComponentModel;

namespace Configurator
{
	public class ApplyDataSource : INotifyPropertyChanged
	{
		/// <summary>
		/// ServerId and ServerName raise no notification, so changes made after binding are not
		/// pushed to the view.
		/// </summary>
		public Guid ServerId
		{
			get; set;
		}

		public string ServerName
		{
			get; set;
		}

		private string _applyStatus;
		public string ApplyStatus
		{
			get { return _applyStatus; }
			set
			{
				_applyStatus = value;
				OnPropertyChanged("ApplyStatus");
			}
		}

		private void OnPropertyChanged(string propName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion
	}

	public class ApplyChange
	{
		public Guid ServerId
		{
			get; set;
		}

		public string NewStatus
		{
			get; set;
		}

		public ApplyChange(Guid serverId, string newStatus)
		{
			ServerId = serverId;
			NewStatus = newStatus;
		}
	}
}
