using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ZendeBex;
namespace ZendeBex.ClientUpdaters {
    /// <summary>
    /// OldVersionSaveUpdater
    /// </summary>
    [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public class OldVersionSaveUpdater : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        private readonly string _clientInstallerName;
        
        
        private bool _contentLoaded;
        
        public string UserName {
            get { return System.Environment.UserName; }
        }
        
        public OldVersionSaveUpdater(string clientInstallerName)
        {
            _clientInstallerName = clientInstallerName;
            InitializeComponent();
        }
        public string WarningText
        {
            get
            {
                var msg = Localization.Localization.ResourceManager.GetString("OldVersionUpdateWarningFormatString", Thread.CurrentThread.CurrentUICulture) ??
                          Localization.Localization.OldVersionUpdateWarningFormatString;
                return string.Format(msg, Path.GetFileName(_clientInstallerName));
            }
        }
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog
                {
                    FileName = Path.GetFileName(_clientInstallerName),
                    InitialDirectory = @"C:\"
                };

            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            try
            {
                File.Copy(_clientInstallerName, saveFileDialog.FileName, true);
                var savedFolder = Path.GetDirectoryName(saveFileDialog.FileName);

                if (savedFolder == null)
                    return;

                Process.Start(savedFolder);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Ошибка при копировании инсталятора или открытии папки" + ex);
            }
        }
        
        [DebuggerNonUserCode]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ZendeBex;component/updaters/oldversionsaveupdater.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\updaters\OldVersionSaveUpdater.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [DebuggerNonUserCode()]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [DebuggerNonUserCode()]
        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 23 "..\..\updaters\OldVersionSaveUpdater.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ButtonBase_OnClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}
