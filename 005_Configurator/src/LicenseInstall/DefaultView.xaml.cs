/*
 * Generic WPF step view that exposes a header, a description and a loading-indicator flag as
 * dependency properties, so whatever sets or binds them controls what the view shows. All three
 * keep their registered defaults until assigned.
 */
using System.Windows;
using System.Windows.Controls;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Логика взаимодействия для DefaultView.xaml
    /// </summary>
    public partial class DefaultView : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// Header and Description default to null until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof (string), typeof (DefaultView),
                new PropertyMetadata(default(string)));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof (string), typeof (DefaultView),
                new PropertyMetadata(default(string)));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty DisableShowLoadingIndicatorProperty =
            DependencyProperty.Register("DisableShowLoadingIndicator", typeof (bool), typeof (DefaultView),
                new PropertyMetadata(default(bool)));

        #endregion

        #region Public properties

        public string Header
        {
            get { return (string) GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public string Description
        {
            get { return (string) GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public bool DisableShowLoadingIndicator
        {
            get { return (bool) GetValue(DisableShowLoadingIndicatorProperty); }
            set { SetValue(DisableShowLoadingIndicatorProperty, value); }
        }

        #endregion

        #region Constructors

        public DefaultView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
