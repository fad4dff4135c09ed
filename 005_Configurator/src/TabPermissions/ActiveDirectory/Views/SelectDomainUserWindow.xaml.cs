using Configurator.TabPermissions.ActiveDirectory.ViewModel;

namespace Configurator.TabPermissions.ActiveDirectory.Views
{
    /// <summary>The domain users' search in the user editor; it gives the search the domain account typed in it.</summary>
    public partial class SelectDomainUserWindow : ICredentialsProvider
    {
        public SelectDomainUserWindow()
        {
            InitializeComponent();
        }

        bool ICredentialsProvider.TryGetCredentials(out ICredentials credentials)
        {
            credentials = null;
            if (string.IsNullOrEmpty(DomainUserName.Text))
                return false;
            credentials = new DomainCredentials(DomainUserName.Text, DomainPassword.Password);
            return true;
        }

        private class DomainCredentials : ICredentials
        {
            public DomainCredentials(string fullUserName, string password)
            {
                FullUserName = fullUserName;
                Password = password;
            }

            public string FullUserName { get; }

            public string Password { get; }
        }
    }
}
