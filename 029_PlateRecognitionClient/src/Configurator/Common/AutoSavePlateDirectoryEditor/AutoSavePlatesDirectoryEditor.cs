using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Gardalor.GUI;
using GUISDK.Helpers;

// The editor of where a channel saves plate images and how much they may take (missing from the repository, written
// from its callers in the two settings editors).
namespace PlateRecognition.Client.Configurator.Common.AutoSavePlateDirectoryEditor
{
    public class AutoSavePlatesDirectoryEditorVm : BaseViewModel
    {
        public AutoSavePlatesDirectoryEditorVm(string autoSaveFullPath, int maxAutoSaveFolderSize)
        {
            AutoSaveFullPath = autoSaveFullPath;
            MaxAutoSaveFolderSize = maxAutoSaveFolderSize;
            BrowseCommand = new RelayCommand(o =>
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = AutoSaveFullPath ?? string.Empty })
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        AutoSaveFullPath = dialog.SelectedPath;
            });
        }

        public string AutoSaveFullPath
        {
            get => NotifyPropertyGet(() => AutoSaveFullPath);
            set => NotifyPropertySet(() => AutoSaveFullPath, value);
        }

        /// <summary>Megabytes the saved images may take.</summary>
        public int MaxAutoSaveFolderSize
        {
            get => NotifyPropertyGet(() => MaxAutoSaveFolderSize);
            set => NotifyPropertySet(() => MaxAutoSaveFolderSize, value);
        }

        public ICommand BrowseCommand { get; }
    }

    /// <summary>The dialog over an AutoSavePlatesDirectoryEditorVm; OK closes with true.</summary>
    public class AutoSavePlatesDirectoryEditorView : Window
    {
        public AutoSavePlatesDirectoryEditorView()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
            var path = new TextBox { Width = 360 };
            path.SetBinding(TextBox.TextProperty, new Binding(nameof(AutoSavePlatesDirectoryEditorVm.AutoSaveFullPath)));
            var browse = new Button { Content = "...", Width = 30, Margin = new Thickness(4, 0, 0, 0) };
            browse.SetBinding(Button.CommandProperty, new Binding(nameof(AutoSavePlatesDirectoryEditorVm.BrowseCommand)));
            var size = new TextBox { Width = 80, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
            size.SetBinding(TextBox.TextProperty, new Binding(nameof(AutoSavePlatesDirectoryEditorVm.MaxAutoSaveFolderSize)));
            var ok = new Button { Content = "OK", Width = 80, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            ok.Click += (s, e) => DialogResult = true;
            var line = new StackPanel { Orientation = Orientation.Horizontal };
            line.Children.Add(path);
            line.Children.Add(browse);
            var root = new StackPanel { Margin = new Thickness(8) };
            root.Children.Add(line);
            root.Children.Add(size);
            root.Children.Add(ok);
            Content = root;
        }
    }
}
