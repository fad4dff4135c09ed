/*
 * View model behind the settings dialog shown by OrionEventProcessor.SetSettings. The constructor
 * copies an OrionSettings into four bindable properties, which raise PropertyChanged only when a
 * value actually changes, and GetOrionSettings copies them back into a new OrionSettings after the
 * dialog returns. Each of the three commands expects the dialog window as its parameter: save and
 * close set DialogResult to true or false and close it, and the test command tries to open a
 * connection with the current values under a wait dialog and reports the result in a message box.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Threading;
using GUISDK.Controls;
using Gardalor.GUI;

namespace OrionPlugin
{
    class WindowPluginViewModel : INotifyPropertyChanged
    {
        private string _server;
        private string _dataBase;
        private string _user;
        private string _password;
        
        private readonly ICommand _testCommand; //Команда для установки подключения к БД 
        private readonly ICommand _saveSettingsCommand; //Команда для сохранения настроек
        private readonly ICommand _closeWindowCommand; //Команда для закрытия окна 

        public ICommand TestCommand
        {
            get{return _testCommand;}
        }
        public ICommand SaveSettingsCommand
        {
            get { return _saveSettingsCommand;}
        }

        public ICommand CloseWindowCommand
        {
            get { return _closeWindowCommand; }
        }
        public string Server
        {
            get { return _server; }
            set
            {
                if (_server != value)
                {
                    _server = value;
                    OnPropertyChanged("Server");
                }
            }
        }
        public string DataBase
        {
            get { return _dataBase; }
            set
            {
                if (_dataBase != value)
                {
                    _dataBase = value;
                    OnPropertyChanged("DataBase");
                }
            }
        }
        public string User
        {
            get { return _user; }
            set
            {
                if (_user != value)
                {
                    _user = value;
                    OnPropertyChanged("User");
                }
            }
        }
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no view bound yet, as during the constructor, nothing is raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        public WindowPluginViewModel(OrionSettings settings)
        {
            Server = settings.Server;
            DataBase = settings.DataBase;
            User = settings.User;
            Password = settings.Password;
        
            // All three commands are always enabled, since each can-execute predicate returns
            // true.
            _saveSettingsCommand = new RelayCommand(SaveSettings, o => true);
            _closeWindowCommand = new RelayCommand(CloseSettings, o => true);
            _testCommand = new RelayCommand(TestConnecting, o => true);
        }

        /// <summary>
        /// Returns a new instance on each call, so the view model keeps no link to the settings
        /// stored in PluginSettings.
        /// </summary>
        public OrionSettings GetOrionSettings()
        {
            OrionSettings settings= new OrionSettings();
            settings.DataBase = DataBase;
            settings.User = User;
            settings.Password = Password;
            settings.Server = Server;
            return settings;
        }
        
        /// <summary>
        /// Any parameter other than the window, null included, leaves the window open; DialogResult
        /// true is what makes SetSettings keep the edited values.
        /// </summary>
        private void SaveSettings(object sender)
        {
            {
                var window = sender as WindowPluginView;
                if (window != null)
                {
                    window.DialogResult = true;
                    window.Close();
                }
            }
        }
        
        /// <summary>
        /// DialogResult false makes SetSettings return the settings unchanged.
        /// </summary>
        private void CloseSettings(object sender)
        {
            {
                var window = sender as WindowPluginView;
                if (window != null)
                {
                    window.DialogResult = false;
                    window.Close();
                }
            }
        }
        
        private void TestConnecting(object sender)
        {
            // Server, database and user must be non-empty; an empty password is allowed and passed
            // as it is.
            if (!string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(DataBase) && !string.IsNullOrEmpty(User))
            {
                // Built the same way as in OrionEventProcessor.GenerateOrionEvents, so the test
                // uses the same kind of connection string the worker will.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = Server;
                builder.InitialCatalog = DataBase;
                builder.UserID = User;
                builder.Password = Password;

                try
                {
                    using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
                    {
                        try
                        {
                            CynobexLogMgr.LogDebug(
                                $"Тестирование подключения к Бд Орион login: {Server}, bd: {DataBase}, user: {User}");
                            // Without the window as parameter no connection is attempted and no
                            // message is shown.
                            var window = sender as WindowPluginView;
                            if (window != null)
                            {
                                // Open runs inside the wait dialog's delegate so a progress dialog
                                // is shown during the attempt; the delegate returns null as its
                                // result.
                                using (var waitDialog = new WaitDialog(window, Localization.Strings.OrionPlugin.TryConnect,
                                    delegate(IWaitDialogProgress host)
                                    {
                                        conn?.Open();
                                        return null;
                                    }))
                                    waitDialog.Run();

                                // Success is judged by the connection state after the dialog
                                // finishes, and the connection is closed at once because it only
                                // served as a test.
                                if (conn.State == ConnectionState.Open)
                                {
                                    conn.Close();
                                    McMessageBox.ShowInfo(GUIcommon.FindActiveWindow(),
                                        Localization.Strings.OrionPlugin.SuccessConnect);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // The warning includes the exception text after the failure message.
                            conn.Close();
                            McMessageBox.Show(GUIcommon.FindActiveWindow(), Localization.Strings.OrionPlugin.FailedConnect + e,
                                Localization.Strings.Common.Action.ErrorLabel, McMessageBoxButton.Ok, MessageBoxType.Warning);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors outside the inner try, such as one while constructing the
                    // SqlConnection from the string, are only logged and not shown.
                    CynobexLogMgr.LogError("Ошибка при создании подключения к БД Орион " + e);
                }
            }
            else
            {
                // Missing fields are reported with a warning and no connection is tried.
                McMessageBox.Show(GUIcommon.FindActiveWindow(), Localization.Strings.OrionPlugin.NullFileds,
                    Localization.Strings.Common.Action.ErrorLabel, McMessageBoxButton.Ok, MessageBoxType.Warning);
            }
        }
    }
}
