using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices;
using System.Linq;
using System.Windows.Input;
using Gardalor.ActiveDirectory;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.TabPermissions.ActiveDirectory.Search;
using GUISDK.Helpers;

namespace Configurator.TabPermissions.ActiveDirectory.ViewModel
{
    /// <summary>
    /// Finds users in the domain of the account that the credentials provider gives ("domain\user") by their name, and
    /// gives the ones the administrator selected as users of the configuration.
    /// </summary>
    internal class SelectDomainObjectsViewModel : BaseViewModel
    {
        private readonly ICredentialsProvider _credentialsProvider;

        public SelectDomainObjectsViewModel(ICredentialsProvider credentialsProvider)
        {
            _credentialsProvider = credentialsProvider;
            FoundObjects = new ObservableCollection<FoundDomainObject>();
            SearchCommand = new RelayCommand(o => Search());
        }

        public ObservableCollection<FoundDomainObject> FoundObjects { get; }

        public ICommand SearchCommand { get; }

        public string NameFilter
        {
            get { return NotifyPropertyGet(() => NameFilter); }
            set { NotifyPropertySet(() => NameFilter, value); }
        }

        public IEnumerable<User> GetSelectedObjects()
        {
            return FoundObjects.Where(o => o.IsSelected).Select(o => o.SearchObject.GetUser()).ToList();
        }

        private void Search()
        {
            FoundObjects.Clear();
            ICredentials credentials;
            if (!_credentialsProvider.TryGetCredentials(out credentials))
                return;
            var domain = credentials.FullUserName.Split('\\').First();
            var searchParams = new SearchObjectParams { SearchGroups = false, NameFilter = NameFilter };
            try
            {
                using (var entry = new DirectoryEntry("LDAP://" + domain, credentials.FullUserName, credentials.Password))
                {
                    foreach (var found in DirectorySearchBase.CreateDirectorySearch(searchParams, entry).LisObjects())
                        FoundObjects.Add(new FoundDomainObject(found));
                }
            }
            catch (Exception ex)
            {
                ex.LogException("Domain users' search");
            }
        }
    }

    /// <summary>A user found in the domain, and whether the administrator selected it.</summary>
    internal class FoundDomainObject : BaseViewModel
    {
        public FoundDomainObject(ActiveDirectorySearchObject searchObject)
        {
            SearchObject = searchObject;
        }

        public ActiveDirectorySearchObject SearchObject { get; }

        public string Name => SearchObject.ListName;

        public bool IsSelected
        {
            get { return NotifyPropertyGet(() => IsSelected); }
            set { NotifyPropertySet(() => IsSelected, value); }
        }
    }
}
