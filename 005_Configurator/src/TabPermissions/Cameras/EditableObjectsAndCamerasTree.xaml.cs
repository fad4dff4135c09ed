/*
 * Hosts the editable camera tree. One PermissionsTreeBuilder wraps the Tree control, and when the
 * DataContext becomes an EditableSurveillanceCamerasTreeVm, that view model receives the builder
 * and builds its tree.
 */
namespace Configurator.TabPermissions.Cameras
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class EditableSurveillanceCamerasTree : UserControl
    {
        private readonly PermissionsTreeBuilder _permissionsTreeBuilder;

        public EditableSurveillanceCamerasTree()
        {
            InitializeComponent();
            _permissionsTreeBuilder = new PermissionsTreeBuilder(Tree);
        }

        private void EditableObjectsAndCamerasTree_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext, including null, is ignored.
            var viewModel = e.NewValue as EditableSurveillanceCamerasTreeVm;
            if (viewModel == null)
                return;

            viewModel.PermissionsTreeBuilder = _permissionsTreeBuilder;
            viewModel.Reinitialize();
        }
    }
}
