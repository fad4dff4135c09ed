/*
 * Bindable description of a browser node, holding an IsNodeMcmFile flag that defaults to false and
 * a text description that defaults to an empty string.
 */
using System.Windows;

namespace CalviRa
{
	public class McmFileBrowserItem : DependencyObject
	{
		/// <summary>
		/// Both values are registered as dependency properties, so WPF bindings and styles can read
		/// and change them.
		/// </summary>
		public static readonly DependencyProperty IsNodeMcmFileProperty = DependencyProperty.Register(
				"IsNodeMcmFile", typeof(bool), typeof(McmFileBrowserItem), new PropertyMetadata(false));

		public bool IsNodeMcmFile
		{
			get { return (bool)GetValue(IsNodeMcmFileProperty); }
			set { SetValue(IsNodeMcmFileProperty, value); }
		}

		public static readonly DependencyProperty TextDescriptionProperty = DependencyProperty.Register(
				"TextDescription", typeof(string), typeof(McmFileBrowserItem), new PropertyMetadata(""));

		public string TextDescription
		{
			get { return (string)GetValue(TextDescriptionProperty); }
			set { SetValue(TextDescriptionProperty, value); }
		}
	}
}
