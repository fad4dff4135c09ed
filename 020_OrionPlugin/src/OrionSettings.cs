/*
 * Serializable holder for the four SQL Server connection values kept in
 * PluginSettings.channelSpecificSettings; WindowPluginViewModel.GetOrionSettings builds it, and
 * OrionEventProcessor reads it to build its connection string.
 */
using System;

namespace OrionPlugin
{
    [Serializable]
    public class OrionSettings
    {
        /// <summary>
        /// Each backing field starts as an empty string, so a default instance gives empty
        /// connection values rather than null.
        /// </summary>
        private string _server = "";
        public string Server
        {
            get { return _server; }
            set
            {
                // Assigns only when the new value differs from the stored one; the other three
                // setters apply the same rule.
                if (_server != null && _server != value)
                    _server = value;
            }
        }
        
        private string _dataBase = "";
        public string DataBase
        {
            get { return _dataBase; }
            set
            {
                if (_dataBase != null && _dataBase != value)
                    _dataBase = value;
            }
        }
        
        private string _user = "";
        public string User
        {
            get { return _user; }
            set
            {
                if (_user != null && _user != value)
                    _user = value;
            }
        }
        
        private string _password = "";
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != null && _password != value)
                    _password = value;
            }
        }
        
    }
}
