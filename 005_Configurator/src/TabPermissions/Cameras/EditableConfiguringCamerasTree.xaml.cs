/*
 * Hosts the editable camera permissions tree; when the data context becomes an
 * EditableConfiguringCamerasTreeVm, that view model gets this control's single
 * PermissionsTreeBuilder and is reinitialized.
 */
using System.Windows;
using System.Windows.Controls;
using GUISDK;

namespace Configurator.TabPermissions.Cameras
{
    public partial class EditableConfiguringCamerasTree : UserControl
    {
        private readonly PermissionsTreeBuilder _permissionsTreeBuilder;
        
        public EditableConfiguringCamerasTree()
        {
            InitializeComponent();
            // Built after InitializeComponent so that Tree exists; the same builder is then shared
            // by every view model assigned later.
            _permissionsTreeBuilder = new PermissionsTreeBuilder(Tree, true);      
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var editingCamerasTreeVm = e.NewValue as EditableConfiguringCamerasTreeVm;
            if (editingCamerasTreeVm == null)
                return;
            editingCamerasTreeVm.PermissionsTreeBuilder =  _permissionsTreeBuilder;
            editingCamerasTreeVm.Reinitialize();
        }
        
    }
}
