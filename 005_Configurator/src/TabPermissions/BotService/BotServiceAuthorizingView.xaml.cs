/*
 * Enables the password update button only while the text box raising the email change event holds
 * non-empty text.
 */
using System.Windows.Controls;

namespace Configurator.TabPermissions.BotService
{
	/// <summary>
	/// Логика взаимодействия для BotServiceAuthorizingView.xaml
	/// </summary>
	public partial class BotServiceAuthorizingView : UserControl
	{
		public BotServiceAuthorizingView()
		{
			InitializeComponent();
		}

		private void OnEmailChanged(object sender, TextChangedEventArgs e)
		{
			var textBox = sender as TextBox;
			if (textBox != null)
			{
				UpdatePasswordButton.IsEnabled = textBox.Text != string.Empty;
			}
		}
	}
}
