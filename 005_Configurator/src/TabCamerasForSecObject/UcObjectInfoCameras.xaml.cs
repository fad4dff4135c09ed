/*
 * Hosts the ObjectInfo user control and a small bindable item holding a name and a count.
 */
using System.Windows;
using System.Windows.Controls;
using GUISDK.Helpers;

namespace Configurator.TabCamerasForSecObject
{
    /// <summary>
    /// Interaction logic for UcObjectInfoCameras.xaml
    /// </summary>
    public partial class ObjectInfo : UserControl
    {
        public ObjectInfo()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Both properties raise change notifications through the BaseViewModel helpers, so a bound
    /// view updates when Name or Count is set.
    /// </summary>
    internal class ObjectInfoItemViewModel : BaseViewModel
    {
        public string Name
        {
            get { return NotifyPropertyGet(() => Name); }
            set { NotifyPropertySet(() => Name, value); }
        }

        public int Count
        {
            get { return NotifyPropertyGet(() => Count); }
            set { NotifyPropertySet(() => Count, value); }
        }
    }
}
