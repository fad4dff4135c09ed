/*
 * Hosts the read-only camera tree. When the DataContext becomes a ReadOnlyCamerasTreeVm, the view
 * model receives this control's PermissionsTreeBuilder and rebuilds for its last selected group
 * id, so a reattached view model shows its earlier group.
 */
namespace Configurator.TabPermissions.Cameras
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class ReadOnlyCamerasTree : UserControl
    {
        private readonly PermissionsTreeBuilder _permissionsTreeBuilder;

        public ReadOnlyCamerasTree()
        {
            InitializeComponent();
            _permissionsTreeBuilder = new PermissionsTreeBuilder(Tree);
        }

        private void ReadOnlyObjectsAndCamerasTree_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as ReadOnlyCamerasTreeVm;
            if (viewModel == null)
                return;

            viewModel.PermissionsTreeBuilder = _permissionsTreeBuilder;
            viewModel.ReBuildTree(viewModel.LastSelectedGroupId);
        }
    }
}
