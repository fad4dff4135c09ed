/*
 * Holds an archive mark category's name and fixed id for binding; assigning a different Name
 * raises PropertyChanged for it, while an equal value raises nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Configurator.ArchiveMarks
{
	sealed class ArchiveMarkCategoryModel : INotifyPropertyChanged
	{
		String _name;

		public ArchiveMarkCategoryModel(string name, Guid id)
		{
			Name = name;
			Id = id;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public String Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (_name == value)
				{
					return;
				}

				_name = value;
				OnPropertyChanged();
			}
		}

		public Guid Id { get; private set; }

		void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// The local copy keeps an unsubscribe between the null check and the call from
			// breaking the invoke.
			var handler = this.PropertyChanged;
			handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
