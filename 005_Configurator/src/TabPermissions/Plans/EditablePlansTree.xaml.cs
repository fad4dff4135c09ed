/*
 * View for the editable plans tree; each time its data context becomes an
 * EditablePlansPermissionTreeVm, it creates a new EditablePlansTreeBuilder over its Tree and the
 * view model's config, attaches it and rebuilds the tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GUISDK;

namespace Configurator.TabPermissions.Plans
{
    public partial class EditablePlansTree : UserControl
    {
        public EditablePlansTree()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var planPermissionsTreeVm = e.NewValue as EditablePlansPermissionTreeVm;
            if (planPermissionsTreeVm == null)
                return;
            var treeBuilder = new EditablePlansTreeBuilder(Tree, planPermissionsTreeVm.Config);
            planPermissionsTreeVm.EditablePlansTreeBuilder = treeBuilder;
            planPermissionsTreeVm.Reinitialize();
        }
    }
}
