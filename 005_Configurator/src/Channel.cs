/*
 * Bindable camera channel model for the configurator tree. It holds the channel name, the main,
 * reserve and replication server bindings with their display names, and the tree's expansion and
 * selection state. Setters of bound values also announce the computed Text, ReservedText,
 * ReplicationText and IsBinded properties that depend on them. SecServerNameChanged can be hooked
 * to a server's PropertyChanged so that renaming the server updates ServerName here.
 */
using System;
using System.ComponentModel;

namespace Configurator
{
	/// <summary>
	/// Класс канала
	/// </summary>
	internal class Channel : INotifyPropertyChanged
	{
		#region members

		/// <summary>
		/// Plain field, so changes to it raise no PropertyChanged.
		/// </summary>
		public Guid Id;
		Guid serverId = Guid.Empty;
		string name;
		bool isSoundOn;
		bool isPTZ;
		bool isFaceDetectorEnabled;
	    bool isInteractiveSearchEnabled;

		#endregion

		#region properties

		/// <summary>
		/// Name - Имя камеры
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				name = value;
				OnPropertyChanged("Name");
				// Text is built from name and serverName, so it is announced whenever either one
				// changes.
				OnPropertyChanged("Text");
			}
		}

		/// <summary>
		/// IsSoundOn, IsPTZ, IsFaceDetectorEnabled and IsInteractiveSearchEnabled raise no
		/// notification; a bound view sees new values only when it reads them again.
		/// </summary>
		public bool IsSoundOn
		{
			get { return isSoundOn; }
			set
			{
				isSoundOn = value;
			}
		}

		public bool IsPTZ
		{
			get { return isPTZ; }
			set
			{
				isPTZ = value;
			}
		}

		public bool IsFaceDetectorEnabled
		{
			get { return isFaceDetectorEnabled; }
			set
			{
				isFaceDetectorEnabled = value;
			}
		}

	    public bool IsInteractiveSearchEnabled
	    {
	        get { return isInteractiveSearchEnabled; }
	        set { isInteractiveSearchEnabled = value; }
	    }

		/// <summary>
		/// Id сервера, привязанного к камере.
		/// </summary>
		public Guid ServerId
		{
			get { return serverId; }
			set
			{
				serverId = value;
				OnPropertyChanged("ServerId");
				// IsBinded depends only on serverId, so it is announced here and nowhere else.
				OnPropertyChanged("IsBinded");
			}
		}

		Guid reservedServerId = Guid.Empty;
		public Guid ReservedServerId
		{
			get { return reservedServerId; }
			set
			{
				reservedServerId = value;
				OnPropertyChanged("ReservedServerId");
			}
		}

		Guid replicationServerId = Guid.Empty;
		public Guid ReplicationServerId
		{
			get { return replicationServerId; }
			set
			{
				replicationServerId = value;
				OnPropertyChanged("ReplicationServerId");
			}
		}

		/// <summary>
		/// Признак, что к камере привязан сервер
		/// </summary>
		public bool IsBinded
		{
			get
			{
				// Guid.Empty means no main server; reserve and replication ids do not count.
				return serverId != Guid.Empty;
			}
		}

		string serverName;
		/// <summary>
		/// ServerName - Имя сервера
		/// </summary>
		public string ServerName
		{
			get { return serverName; }
			set
			{
				serverName = value;
				OnPropertyChanged("ServerName");
				OnPropertyChanged("Text");
			}
		}

		string reservedServerName;
		public string ReservedServerName
		{
			get { return reservedServerName; }
			set
			{
				reservedServerName = value;
				OnPropertyChanged("ReservedServerName");
				OnPropertyChanged("ReservedText");
			}
		}

		string replicationServerName;
		public string ReplicationServerName
		{
			get { return replicationServerName; }
			set
			{
				replicationServerName = value;
				OnPropertyChanged("ReplicationServerName");
				OnPropertyChanged("ReplicationText");
			}
		}

		public void SecServerNameChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Name")
			{
				// Only a "Name" change is copied. The sender must be a SecServer, because the
				// as-cast otherwise gives null and reading Name throws.
				ServerName = (sender as Gardalor.Config.SecServer).Name;
			}
		}

		public string Text
		{
			get
			{
				// For example, name "Cam1" with serverName "Srv" gives "Cam1 [Srv]", and a null
				// serverName gives "Cam1 []".
				return name + " [" + serverName + "]";
			}
		}

		public string ReservedText
		{
			get
			{
				// Unlike Text, a null or empty name yields an empty string, so no empty brackets
				// are shown.
				if (reservedServerName == null || reservedServerName == string.Empty)
				{
					return "";
				}
				else
				{
					return "[" + reservedServerName + "]";
				}
			}
		}

		public string ReplicationText
		{
			get
			{
				if (replicationServerName == null || replicationServerName == string.Empty)
				{
					return "";
				}
				else
				{
					return "[" + replicationServerName + "]";
				}
			}
		}

		bool isExpanded;
		public bool IsExpanded
		{
			get { return isExpanded; }
			set
			{
				isExpanded = value;
				OnPropertyChanged("IsExpanded");
			}
		}

		bool isSelected;
		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		void OnPropertyChanged( string prop )
		{
			if( PropertyChanged != null )
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
		}

		#endregion

		/// <summary>
		/// Returns the bare name, without the server part that Text adds.
		/// </summary>
		public override string ToString()
		{
			return name;
		}
	}
}
