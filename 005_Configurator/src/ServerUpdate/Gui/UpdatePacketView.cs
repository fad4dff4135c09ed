using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Configurator.ServerUpdate.Gui
{
    /// <summary>
    /// View для показа элемента обновления ПО
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal partial class UpdatePacketView : Button
    {
        #region Dependency properties

        /// <summary>
        /// The names passed to Register must match the CLR property names, because the XAML binds
        /// to them by name through ElementName=This.
        /// </summary>
        private static readonly DependencyProperty UpdateUploadStateProperty =
            DependencyProperty.Register("UpdateUploadState", typeof (UpdateUploadStates), typeof (UpdatePacketView),
                new PropertyMetadata(UpdateUploadStates.NotStarted));

        private static readonly DependencyProperty UploadedUpdateVersionProperty =
            DependencyProperty.Register("UploadedUpdateVersion", typeof (string), typeof (UpdatePacketView),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// This property is registered as an int with a default of 0, and the XAML progress bar
        /// binds to it over a range of 0 to 100.
        /// </summary>
        private static readonly DependencyProperty UpdateUploadProgressProperty =
            DependencyProperty.Register("UpdateUploadProgress", typeof (int), typeof (UpdatePacketView),
                new PropertyMetadata(0));

        #endregion

        // ReSharper disable once MemberCanBePrivate.Global - нельзя, используется в теле xaml
        public string UploadedUpdateVersion
        {
            get { return (string) GetValue(UploadedUpdateVersionProperty); }
            set { SetValue(UploadedUpdateVersionProperty, value); }
        }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global - используется для AttachedProperty
        public string UpdateUploadProgress
        {
            // The wrapper reads and writes the value as a string, while the dependency property
            // holds an int.
            get { return GetValue(UpdateUploadProgressProperty).ToString(); }
            set { SetValue(UpdateUploadProgressProperty, int.Parse(value)); }
        }

        // ReSharper disable once MemberCanBePrivate.Global - нельзя, используется в теле xaml
        // ReSharper disable once UnusedAutoPropertyAccessor.Global - нельзя, используется в теле xaml
        public UpdateUploadStates UpdateUploadState
        {
            // The default is NotStarted until the state is set.
            get { return (UpdateUploadStates) GetValue(UpdateUploadStateProperty); }
            set { SetValue(UpdateUploadStateProperty, value); }
        }

        // ReSharper disable once UnusedMember.Global - вызывается в XAML
        public UpdatePacketView()
        {
            InitializeComponent();
        }
    }
}
